namespace CyteTo
{
    partial class Panel_DateTime
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.DeviceTime = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.LokalUTCtime = new System.Windows.Forms.TextBox();
            this.localusertime = new System.Windows.Forms.TextBox();
            this.SynctimeGPS = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.SynctimeSNTP = new System.Windows.Forms.CheckBox();
            this.ntpserver = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timeoffset = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SynctimeManual = new System.Windows.Forms.CheckBox();
            this.UseTimeSlew = new System.Windows.Forms.CheckBox();
            this.foundGPStime = new System.Windows.Forms.Label();
            this.foundSNTPtime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(30, 210);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Time server";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 20);
            this.label1.TabIndex = 17;
            this.label1.Text = "Time and Date";
            // 
            // DeviceTime
            // 
            this.DeviceTime.Enabled = false;
            this.DeviceTime.Location = new System.Drawing.Point(145, 32);
            this.DeviceTime.Name = "DeviceTime";
            this.DeviceTime.Size = new System.Drawing.Size(120, 20);
            this.DeviceTime.TabIndex = 15;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 35);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(119, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Date and time in device";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(14, 61);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(116, 23);
            this.button1.TabIndex = 19;
            this.button1.Text = "Set to UTC time";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(14, 89);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(116, 23);
            this.button2.TabIndex = 20;
            this.button2.Text = "Set to user time";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // LokalUTCtime
            // 
            this.LokalUTCtime.Enabled = false;
            this.LokalUTCtime.Location = new System.Drawing.Point(145, 63);
            this.LokalUTCtime.Name = "LokalUTCtime";
            this.LokalUTCtime.Size = new System.Drawing.Size(120, 20);
            this.LokalUTCtime.TabIndex = 21;
            // 
            // localusertime
            // 
            this.localusertime.Location = new System.Drawing.Point(145, 91);
            this.localusertime.Name = "localusertime";
            this.localusertime.Size = new System.Drawing.Size(120, 20);
            this.localusertime.TabIndex = 22;
            this.localusertime.Text = "yyyy/MM/dd HH:mm:ss";
            // 
            // SynctimeGPS
            // 
            this.SynctimeGPS.AutoSize = true;
            this.SynctimeGPS.Location = new System.Drawing.Point(14, 157);
            this.SynctimeGPS.Name = "SynctimeGPS";
            this.SynctimeGPS.Size = new System.Drawing.Size(194, 17);
            this.SynctimeGPS.TabIndex = 23;
            this.SynctimeGPS.Text = "Use GPS/GNSS signal to sync time";
            this.SynctimeGPS.UseVisualStyleBackColor = true;
            this.SynctimeGPS.CheckedChanged += new System.EventHandler(this.SynctimeGPS_CheckedChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Enabled = false;
            this.checkBox2.Location = new System.Drawing.Point(14, 241);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(209, 17);
            this.checkBox2.TabIndex = 24;
            this.checkBox2.Text = "Use time zone setting for time stamping";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // SynctimeSNTP
            // 
            this.SynctimeSNTP.AutoSize = true;
            this.SynctimeSNTP.Location = new System.Drawing.Point(14, 183);
            this.SynctimeSNTP.Name = "SynctimeSNTP";
            this.SynctimeSNTP.Size = new System.Drawing.Size(205, 17);
            this.SynctimeSNTP.TabIndex = 25;
            this.SynctimeSNTP.Text = "Use network time (SNTP) to sync time";
            this.SynctimeSNTP.UseVisualStyleBackColor = true;
            // 
            // ntpserver
            // 
            this.ntpserver.Location = new System.Drawing.Point(98, 207);
            this.ntpserver.Name = "ntpserver";
            this.ntpserver.Size = new System.Drawing.Size(135, 20);
            this.ntpserver.TabIndex = 26;
            this.ntpserver.Text = "ntp.web.de";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // timeoffset
            // 
            this.timeoffset.Enabled = false;
            this.timeoffset.Location = new System.Drawing.Point(111, 264);
            this.timeoffset.Name = "timeoffset";
            this.timeoffset.Size = new System.Drawing.Size(52, 20);
            this.timeoffset.TabIndex = 28;
            this.timeoffset.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(30, 267);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 29;
            this.label2.Text = "Offset (+/- min)";
            // 
            // SynctimeManual
            // 
            this.SynctimeManual.AutoSize = true;
            this.SynctimeManual.Location = new System.Drawing.Point(14, 134);
            this.SynctimeManual.Name = "SynctimeManual";
            this.SynctimeManual.Size = new System.Drawing.Size(119, 17);
            this.SynctimeManual.TabIndex = 30;
            this.SynctimeManual.Text = "Manuall time setting";
            this.SynctimeManual.UseVisualStyleBackColor = true;
            // 
            // UseTimeSlew
            // 
            this.UseTimeSlew.AutoSize = true;
            this.UseTimeSlew.Location = new System.Drawing.Point(14, 301);
            this.UseTimeSlew.Name = "UseTimeSlew";
            this.UseTimeSlew.Size = new System.Drawing.Size(154, 17);
            this.UseTimeSlew.TabIndex = 31;
            this.UseTimeSlew.Text = "Use time slew at diff <5 min";
            this.UseTimeSlew.UseVisualStyleBackColor = true;
            // 
            // foundGPStime
            // 
            this.foundGPStime.AutoSize = true;
            this.foundGPStime.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.foundGPStime.Location = new System.Drawing.Point(265, 161);
            this.foundGPStime.Name = "foundGPStime";
            this.foundGPStime.Size = new System.Drawing.Size(13, 13);
            this.foundGPStime.TabIndex = 32;
            this.foundGPStime.Text = "..";
            // 
            // foundSNTPtime
            // 
            this.foundSNTPtime.AutoSize = true;
            this.foundSNTPtime.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.foundSNTPtime.Location = new System.Drawing.Point(265, 187);
            this.foundSNTPtime.Name = "foundSNTPtime";
            this.foundSNTPtime.Size = new System.Drawing.Size(104, 13);
            this.foundSNTPtime.TabIndex = 33;
            this.foundSNTPtime.Text = "Diff last SNTP: none";
            // 
            // Panel_DateTime
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.foundSNTPtime);
            this.Controls.Add(this.foundGPStime);
            this.Controls.Add(this.UseTimeSlew);
            this.Controls.Add(this.SynctimeManual);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.timeoffset);
            this.Controls.Add(this.ntpserver);
            this.Controls.Add(this.SynctimeSNTP);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.SynctimeGPS);
            this.Controls.Add(this.localusertime);
            this.Controls.Add(this.LokalUTCtime);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DeviceTime);
            this.Controls.Add(this.label3);
            this.Name = "Panel_DateTime";
            this.Size = new System.Drawing.Size(450, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label5;
        public System.Windows.Forms.Label label1;
        protected internal System.Windows.Forms.TextBox DeviceTime;
        public System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        protected internal System.Windows.Forms.TextBox LokalUTCtime;
        protected internal System.Windows.Forms.TextBox localusertime;
        private System.Windows.Forms.CheckBox SynctimeGPS;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox SynctimeSNTP;
        private System.Windows.Forms.TextBox ntpserver;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.TextBox timeoffset;
        public System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox SynctimeManual;
        private System.Windows.Forms.CheckBox UseTimeSlew;
        public System.Windows.Forms.Label foundGPStime;
        public System.Windows.Forms.Label foundSNTPtime;
    }
}
