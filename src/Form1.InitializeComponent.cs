/*
 * The designer part of Form1: creates the controls that Form1.cs declares, lays them out (tree on
 * the left, the panels beside it, the status rows below, the debug log at the bottom) and wires
 * the handlers the other Form1 files hold. Handlers that the constructor wires itself are not
 * wired here.
 */
namespace CyteTo
{
    partial class Form1
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.COMstatus = new System.Windows.Forms.Button();
            this.WriteCFG = new System.Windows.Forms.Button();
            this.RevertChanges = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.PictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ListCOMports = new System.Windows.Forms.RichTextBox();
            this.StayAlive = new System.Windows.Forms.CheckBox();
            this.ShowDebugWindow = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.SWUpdateAvailable = new System.Windows.Forms.LinkLabel();
            this.ShowPCDebug = new System.Windows.Forms.CheckBox();
            this.ShowESPDebug = new System.Windows.Forms.CheckBox();
            this.autoScroll = new System.Windows.Forms.CheckBox();
            this.ClearLog = new System.Windows.Forms.Button();
            this.savelogtofile = new System.Windows.Forms.CheckBox();
            this.OpenLog = new System.Windows.Forms.Button();
            this.Deletefile = new System.Windows.Forms.Button();
            this.sizelog = new System.Windows.Forms.Label();
            this.DebugOutput = new System.Windows.Forms.RichTextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(12, 12);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(170, 430);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // COMstatus
            // 
            this.COMstatus.Location = new System.Drawing.Point(12, 450);
            this.COMstatus.Name = "COMstatus";
            this.COMstatus.Size = new System.Drawing.Size(170, 30);
            this.COMstatus.TabIndex = 1;
            this.COMstatus.Text = "closed";
            this.COMstatus.UseVisualStyleBackColor = false;
            this.COMstatus.Click += new System.EventHandler(this.COMstatus_Click_1);
            // 
            // WriteCFG
            // 
            this.WriteCFG.Location = new System.Drawing.Point(190, 450);
            this.WriteCFG.Name = "WriteCFG";
            this.WriteCFG.Size = new System.Drawing.Size(130, 30);
            this.WriteCFG.TabIndex = 2;
            this.WriteCFG.Text = "Write Config";
            this.WriteCFG.Click += new System.EventHandler(this.WriteCFG_Click);
            // 
            // RevertChanges
            // 
            this.RevertChanges.Location = new System.Drawing.Point(326, 450);
            this.RevertChanges.Name = "RevertChanges";
            this.RevertChanges.Size = new System.Drawing.Size(110, 30);
            this.RevertChanges.TabIndex = 3;
            this.RevertChanges.Text = "Revert changes";
            this.RevertChanges.Visible = false;
            this.RevertChanges.Click += new System.EventHandler(this.RevertChanges_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(442, 450);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(90, 30);
            this.button1.TabIndex = 4;
            this.button1.Text = "HW reset";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // PictureBox1
            // 
            this.PictureBox1.Location = new System.Drawing.Point(540, 450);
            this.PictureBox1.Name = "PictureBox1";
            this.PictureBox1.Size = new System.Drawing.Size(148, 40);
            this.PictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 484);
            this.label2.Name = "label2";
            this.label2.Text = "COM ports:";
            // 
            // ListCOMports
            // 
            this.ListCOMports.Location = new System.Drawing.Point(12, 500);
            this.ListCOMports.Name = "ListCOMports";
            this.ListCOMports.ReadOnly = true;
            this.ListCOMports.Size = new System.Drawing.Size(170, 44);
            this.ListCOMports.TabIndex = 5;
            this.ListCOMports.Text = "";
            // 
            // StayAlive
            // 
            this.StayAlive.AutoSize = true;
            this.StayAlive.Location = new System.Drawing.Point(190, 488);
            this.StayAlive.Name = "StayAlive";
            this.StayAlive.TabIndex = 6;
            this.StayAlive.Text = "Stay connected";
            // 
            // ShowDebugWindow
            // 
            this.ShowDebugWindow.AutoSize = true;
            this.ShowDebugWindow.Checked = true;
            this.ShowDebugWindow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowDebugWindow.Location = new System.Drawing.Point(326, 488);
            this.ShowDebugWindow.Name = "ShowDebugWindow";
            this.ShowDebugWindow.TabIndex = 7;
            this.ShowDebugWindow.Text = "Show debug window";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(540, 494);
            this.label1.Name = "label1";
            this.label1.Text = "Version";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(190, 516);
            this.label3.Name = "label3";
            this.label3.Text = "Help:";
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new System.Drawing.Point(230, 516);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabIndex = 8;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "User manual";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // SWUpdateAvailable
            // 
            this.SWUpdateAvailable.AutoSize = true;
            this.SWUpdateAvailable.Location = new System.Drawing.Point(540, 516);
            this.SWUpdateAvailable.Name = "SWUpdateAvailable";
            this.SWUpdateAvailable.TabIndex = 9;
            this.SWUpdateAvailable.TabStop = true;
            this.SWUpdateAvailable.Text = "Software update available";
            this.SWUpdateAvailable.Visible = false;
            this.SWUpdateAvailable.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SWUpdateAvailable_LinkClicked);
            // 
            // ShowPCDebug
            // 
            this.ShowPCDebug.AutoSize = true;
            this.ShowPCDebug.Location = new System.Drawing.Point(12, 552);
            this.ShowPCDebug.Name = "ShowPCDebug";
            this.ShowPCDebug.TabIndex = 10;
            this.ShowPCDebug.Text = "PC debug";
            // 
            // ShowESPDebug
            // 
            this.ShowESPDebug.AutoSize = true;
            this.ShowESPDebug.Checked = true;
            this.ShowESPDebug.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ShowESPDebug.Location = new System.Drawing.Point(96, 552);
            this.ShowESPDebug.Name = "ShowESPDebug";
            this.ShowESPDebug.TabIndex = 11;
            this.ShowESPDebug.Text = "ESP debug";
            // 
            // autoScroll
            // 
            this.autoScroll.AutoSize = true;
            this.autoScroll.Checked = true;
            this.autoScroll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoScroll.Location = new System.Drawing.Point(186, 552);
            this.autoScroll.Name = "autoScroll";
            this.autoScroll.TabIndex = 12;
            this.autoScroll.Text = "Auto scroll";
            // 
            // ClearLog
            // 
            this.ClearLog.Location = new System.Drawing.Point(276, 548);
            this.ClearLog.Name = "ClearLog";
            this.ClearLog.Size = new System.Drawing.Size(60, 24);
            this.ClearLog.TabIndex = 13;
            this.ClearLog.Text = "Clear";
            this.ClearLog.Click += new System.EventHandler(this.ClearLog_Click);
            // 
            // savelogtofile
            // 
            this.savelogtofile.AutoSize = true;
            this.savelogtofile.Location = new System.Drawing.Point(344, 552);
            this.savelogtofile.Name = "savelogtofile";
            this.savelogtofile.TabIndex = 14;
            this.savelogtofile.Text = "Save to file";
            // 
            // OpenLog
            // 
            this.OpenLog.Location = new System.Drawing.Point(434, 548);
            this.OpenLog.Name = "OpenLog";
            this.OpenLog.Size = new System.Drawing.Size(60, 24);
            this.OpenLog.TabIndex = 15;
            this.OpenLog.Text = "Open";
            this.OpenLog.Click += new System.EventHandler(this.OpenLog_Click);
            // 
            // Deletefile
            // 
            this.Deletefile.Location = new System.Drawing.Point(500, 548);
            this.Deletefile.Name = "Deletefile";
            this.Deletefile.Size = new System.Drawing.Size(60, 24);
            this.Deletefile.TabIndex = 16;
            this.Deletefile.Text = "Delete";
            // 
            // sizelog
            // 
            this.sizelog.AutoSize = true;
            this.sizelog.Location = new System.Drawing.Point(568, 553);
            this.sizelog.Name = "sizelog";
            this.sizelog.Text = "Log: -";
            // 
            // DebugOutput
            // 
            this.DebugOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DebugOutput.DetectUrls = false;
            this.DebugOutput.Font = new System.Drawing.Font("Consolas", 8.25F);
            this.DebugOutput.HideSelection = false;
            this.DebugOutput.Location = new System.Drawing.Point(12, 578);
            this.DebugOutput.Name = "DebugOutput";
            this.DebugOutput.ReadOnly = true;
            this.DebugOutput.Size = new System.Drawing.Size(676, 150);
            this.DebugOutput.TabIndex = 17;
            this.DebugOutput.Text = "";
            this.DebugOutput.WordWrap = false;
            this.DebugOutput.MouseEnter += new System.EventHandler(this.DebugOutput_MouseEnter);
            this.DebugOutput.MouseLeave += new System.EventHandler(this.DebugOutput_MouseLeave);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 3600000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 740);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.COMstatus);
            this.Controls.Add(this.WriteCFG);
            this.Controls.Add(this.RevertChanges);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.PictureBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ListCOMports);
            this.Controls.Add(this.StayAlive);
            this.Controls.Add(this.ShowDebugWindow);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.SWUpdateAvailable);
            this.Controls.Add(this.ShowPCDebug);
            this.Controls.Add(this.ShowESPDebug);
            this.Controls.Add(this.autoScroll);
            this.Controls.Add(this.ClearLog);
            this.Controls.Add(this.savelogtofile);
            this.Controls.Add(this.OpenLog);
            this.Controls.Add(this.Deletefile);
            this.Controls.Add(this.sizelog);
            this.Controls.Add(this.DebugOutput);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CyteTo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseEnter += new System.EventHandler(this.Form1_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.Form1_MouseLeave);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
