using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    partial class Panel_SFTP
    {
        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            FtpUploadMode = new ComboBox();
            FtpPort = new TextBox();
            label3 = new Label();
            FtpServer = new TextBox();
            Labelbroker = new Label();
            CheckBox1 = new CheckBox();
            FtpPass = new MaskedTextBox();
            Label10 = new Label();
            FtpUser = new TextBox();
            label4 = new Label();
            label5 = new Label();
            FtpProtocol = new ComboBox();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.label6 = new Label();
            this.FTPtestup = new Button();
            this.tabPage2 = new TabPage();
            this.includedbg = new CheckBox();
            this.FtpServerEnable = new CheckBox();
            this.FtpServerPort = new TextBox();
            this.FtpServerUser = new TextBox();
            this.FtpServerPass = new TextBox();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(15, 10);
            label1.Name = "label1";
            label1.Size = new Size(147, 20);
            label1.TabIndex = 52;
            label1.Text = "sFTP / FTP settings";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(5, 14);
            label2.Name = "label2";
            label2.Size = new Size(70, 13);
            label2.TabIndex = 54;
            label2.Text = "Upload mode";
            // 
            // FtpUploadMode
            // 
            FtpUploadMode.FormattingEnabled = true;
            FtpUploadMode.Items.AddRange(new object[] { "off", "log" });
            FtpUploadMode.Location = new Point(85, 9);
            FtpUploadMode.Name = "FtpUploadMode";
            FtpUploadMode.Size = new Size(70, 21);
            FtpUploadMode.TabIndex = 53;
            FtpUploadMode.Text = "off";
            // 
            // FtpPort
            // 
            FtpPort.Location = new Point(85, 73);
            FtpPort.Name = "FtpPort";
            FtpPort.Size = new Size(59, 20);
            FtpPort.TabIndex = 61;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(5, 76);
            label3.Name = "label3";
            label3.Size = new Size(49, 13);
            label3.TabIndex = 62;
            label3.Text = "FTP Port";
            // 
            // FtpServer
            // 
            FtpServer.Location = new Point(85, 42);
            FtpServer.Name = "FtpServer";
            FtpServer.Size = new Size(307, 20);
            FtpServer.TabIndex = 59;
            // 
            // Labelbroker
            // 
            Labelbroker.AutoSize = true;
            Labelbroker.Location = new Point(5, 42);
            Labelbroker.Name = "Labelbroker";
            Labelbroker.Size = new Size(61, 13);
            Labelbroker.TabIndex = 60;
            Labelbroker.Text = "FTP Server";
            // 
            // CheckBox1
            // 
            CheckBox1.AutoSize = true;
            CheckBox1.Location = new Point(294, 137);
            CheckBox1.Name = "CheckBox1";
            CheckBox1.Size = new Size(77, 17);
            CheckBox1.TabIndex = 133;
            CheckBox1.Text = "Show Text";
            CheckBox1.UseVisualStyleBackColor = true;
            CheckBox1.CheckedChanged += CheckBox1_CheckedChanged;
            // 
            // FtpPass
            // 
            FtpPass.Location = new Point(85, 135);
            FtpPass.Name = "FtpPass";
            FtpPass.PasswordChar = '*';
            FtpPass.Size = new Size(203, 20);
            FtpPass.TabIndex = 132;
            // 
            // Label10
            // 
            Label10.AutoSize = true;
            Label10.ForeColor = SystemColors.ControlText;
            Label10.Location = new Point(5, 138);
            Label10.Name = "Label10";
            Label10.Size = new Size(54, 13);
            Label10.TabIndex = 131;
            Label10.Text = "Passcode";
            // 
            // FtpUser
            // 
            FtpUser.Location = new Point(85, 105);
            FtpUser.Name = "FtpUser";
            FtpUser.Size = new Size(310, 20);
            FtpUser.TabIndex = 134;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(5, 105);
            label4.Name = "label4";
            label4.Size = new Size(50, 13);
            label4.TabIndex = 135;
            label4.Text = "FTP user";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(5, 171);
            label5.Name = "label5";
            label5.Size = new Size(48, 13);
            label5.TabIndex = 137;
            label5.Text = "Protocoll";
            // 
            // FtpProtocol
            // 
            FtpProtocol.FormattingEnabled = true;
            FtpProtocol.Items.AddRange(new object[] { "ftp", "sftp" });
            FtpProtocol.Location = new Point(85, 166);
            FtpProtocol.Name = "FtpProtocol";
            FtpProtocol.Size = new Size(70, 21);
            FtpProtocol.TabIndex = 136;
            FtpProtocol.Text = "sftp";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new Point(15, 40);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(413, 271);
            this.tabControl1.TabIndex = 138;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.includedbg);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.FTPtestup);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.FtpUploadMode);
            this.tabPage1.Controls.Add(this.FtpProtocol);
            this.tabPage1.Controls.Add(this.Labelbroker);
            this.tabPage1.Controls.Add(this.FtpUser);
            this.tabPage1.Controls.Add(this.FtpServer);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.CheckBox1);
            this.tabPage1.Controls.Add(this.FtpPort);
            this.tabPage1.Controls.Add(this.FtpPass);
            this.tabPage1.Controls.Add(this.Label10);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(405, 245);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Client settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(7, 210);
            this.label6.Name = "label6";
            this.label6.Size = new Size(38, 13);
            this.label6.TabIndex = 139;
            this.label6.Text = "Check";
            // 
            // FTPtestup
            // 
            this.FTPtestup.Location = new Point(85, 205);
            this.FTPtestup.Name = "FTPtestup";
            this.FTPtestup.Size = new Size(75, 23);
            this.FTPtestup.TabIndex = 138;
            this.FTPtestup.Text = "Test Upload";
            this.FTPtestup.UseVisualStyleBackColor = true;
            this.FTPtestup.Click += this.FTPtestup_Click;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.FtpServerEnable);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.FtpServerPort);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.FtpServerUser);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.FtpServerPass);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(405, 245);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Server settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // FtpServerEnable
            // 
            this.FtpServerEnable.AutoSize = true;
            this.FtpServerEnable.Location = new Point(8, 12);
            this.FtpServerEnable.Name = "FtpServerEnable";
            this.FtpServerEnable.Size = new Size(112, 17);
            this.FtpServerEnable.TabIndex = 0;
            this.FtpServerEnable.Text = "Enable FTP server";
            this.FtpServerEnable.UseVisualStyleBackColor = true;
            this.FtpServerEnable.CheckedChanged += this.FtpServerEnable_CheckedChanged;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(5, 45);
            this.label7.Name = "label7";
            this.label7.Size = new Size(26, 13);
            this.label7.TabIndex = 1;
            this.label7.Text = "Port";
            // 
            // FtpServerPort
            // 
            this.FtpServerPort.Location = new Point(85, 42);
            this.FtpServerPort.Name = "FtpServerPort";
            this.FtpServerPort.Size = new Size(59, 20);
            this.FtpServerPort.TabIndex = 2;
            this.FtpServerPort.Text = "21";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(5, 76);
            this.label8.Name = "label8";
            this.label8.Size = new Size(29, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "User";
            // 
            // FtpServerUser
            // 
            this.FtpServerUser.Location = new Point(85, 73);
            this.FtpServerUser.Name = "FtpServerUser";
            this.FtpServerUser.Size = new Size(310, 20);
            this.FtpServerUser.TabIndex = 4;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(5, 108);
            this.label9.Name = "label9";
            this.label9.Size = new Size(54, 13);
            this.label9.TabIndex = 5;
            this.label9.Text = "Passcode";
            // 
            // FtpServerPass
            // 
            this.FtpServerPass.Location = new Point(85, 105);
            this.FtpServerPass.Name = "FtpServerPass";
            this.FtpServerPass.PasswordChar = '*';
            this.FtpServerPass.Size = new Size(203, 20);
            this.FtpServerPass.TabIndex = 6;
            // 
            // includedbg
            // 
            this.includedbg.AutoSize = true;
            this.includedbg.Location = new Point(265, 10);
            this.includedbg.Name = "includedbg";
            this.includedbg.Size = new Size(127, 17);
            this.includedbg.TabIndex = 140;
            this.includedbg.Text = "Include debug output";
            this.includedbg.UseVisualStyleBackColor = true;
            // 
            // Panel_SFTP
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(this.tabControl1);
            Controls.Add(label1);
            Name = "Panel_SFTP";
            Size = new Size(450, 339);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
