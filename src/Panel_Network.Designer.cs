namespace CyteTo
{
    partial class Panel_Network
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabWiFi = new System.Windows.Forms.TabPage();
            this.tabIp = new System.Windows.Forms.TabPage();
            this.tabInfo = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.SysWifionoff2 = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.WiFiSSID = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.WiFipass = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.WiFiencrypt = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.WifiPower = new System.Windows.Forms.ComboBox();
            this.mDNSonoff = new System.Windows.Forms.CheckBox();
            this.StaticIPEnable = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.StaticIPAdress = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.StaticIPGW = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.StaticIPMask = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.StaticIPDNS = new System.Windows.Forms.TextBox();
            this.PingTest = new System.Windows.Forms.Button();
            this.PingStatus = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.WiFiStatus = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.WiFiBssid = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.WiFiRssi = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.WiFiChannel = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabWiFi.SuspendLayout();
            this.tabIp.SuspendLayout();
            this.tabInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.TabIndex = 2;
            this.label1.Size = new System.Drawing.Size(103, 20);
            this.label1.Text = "WiFi Network";
            // 
            // SysWifionoff2
            // 
            this.SysWifionoff2.AutoSize = true;
            this.SysWifionoff2.Location = new System.Drawing.Point(8, 12);
            this.SysWifionoff2.Name = "SysWifionoff2";
            this.SysWifionoff2.TabIndex = 3;
            this.SysWifionoff2.Size = new System.Drawing.Size(123, 17);
            this.SysWifionoff2.Text = "WiFi module enabled";
            this.SysWifionoff2.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 45);
            this.label2.Name = "label2";
            this.label2.TabIndex = 4;
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.Text = "SSID";
            // 
            // WiFiSSID
            // 
            this.WiFiSSID.Location = new System.Drawing.Point(110, 42);
            this.WiFiSSID.Name = "WiFiSSID";
            this.WiFiSSID.TabIndex = 5;
            this.WiFiSSID.Size = new System.Drawing.Size(280, 20);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 75);
            this.label3.Name = "label3";
            this.label3.TabIndex = 6;
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.Text = "Password";
            // 
            // WiFipass
            // 
            this.WiFipass.Location = new System.Drawing.Point(110, 72);
            this.WiFipass.Name = "WiFipass";
            this.WiFipass.TabIndex = 7;
            this.WiFipass.Size = new System.Drawing.Size(200, 20);
            this.WiFipass.PasswordChar = '*';
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 105);
            this.label4.Name = "label4";
            this.label4.TabIndex = 8;
            this.label4.Size = new System.Drawing.Size(57, 13);
            this.label4.Text = "Encryption";
            // 
            // WiFiencrypt
            // 
            this.WiFiencrypt.FormattingEnabled = true;
            this.WiFiencrypt.Items.AddRange(new object[] { "OPEN", "WEP", "WPA PSK", "WPA2 PSK", "WPA/WPA2 PSK", "WPA3 PSK", "WPA2/WPA3 PSK", "WAPI PSK" });
            this.WiFiencrypt.Location = new System.Drawing.Point(110, 102);
            this.WiFiencrypt.Name = "WiFiencrypt";
            this.WiFiencrypt.TabIndex = 9;
            this.WiFiencrypt.Size = new System.Drawing.Size(140, 21);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 135);
            this.label5.Name = "label5";
            this.label5.TabIndex = 10;
            this.label5.Size = new System.Drawing.Size(64, 13);
            this.label5.Text = "Radio power";
            // 
            // WifiPower
            // 
            this.WifiPower.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.WifiPower.FormattingEnabled = true;
            this.WifiPower.Items.AddRange(new object[] { "Normal", "Minimum emission" });
            this.WifiPower.Location = new System.Drawing.Point(110, 132);
            this.WifiPower.Name = "WifiPower";
            this.WifiPower.TabIndex = 11;
            this.WifiPower.Size = new System.Drawing.Size(140, 21);
            // 
            // mDNSonoff
            // 
            this.mDNSonoff.AutoSize = true;
            this.mDNSonoff.Location = new System.Drawing.Point(8, 165);
            this.mDNSonoff.Name = "mDNSonoff";
            this.mDNSonoff.TabIndex = 12;
            this.mDNSonoff.Size = new System.Drawing.Size(215, 17);
            this.mDNSonoff.Text = "Announce the device by mDNS (Bonjour)";
            this.mDNSonoff.UseVisualStyleBackColor = true;
            // 
            // StaticIPEnable
            // 
            this.StaticIPEnable.AutoSize = true;
            this.StaticIPEnable.Location = new System.Drawing.Point(8, 12);
            this.StaticIPEnable.Name = "StaticIPEnable";
            this.StaticIPEnable.TabIndex = 13;
            this.StaticIPEnable.Size = new System.Drawing.Size(220, 17);
            this.StaticIPEnable.Text = "Use a static IP address instead of DHCP";
            this.StaticIPEnable.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(5, 45);
            this.label6.Name = "label6";
            this.label6.TabIndex = 14;
            this.label6.Size = new System.Drawing.Size(57, 13);
            this.label6.Text = "IP address";
            // 
            // StaticIPAdress
            // 
            this.StaticIPAdress.Location = new System.Drawing.Point(110, 42);
            this.StaticIPAdress.Name = "StaticIPAdress";
            this.StaticIPAdress.TabIndex = 15;
            this.StaticIPAdress.Size = new System.Drawing.Size(120, 20);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 75);
            this.label7.Name = "label7";
            this.label7.TabIndex = 16;
            this.label7.Size = new System.Drawing.Size(49, 13);
            this.label7.Text = "Gateway";
            // 
            // StaticIPGW
            // 
            this.StaticIPGW.Location = new System.Drawing.Point(110, 72);
            this.StaticIPGW.Name = "StaticIPGW";
            this.StaticIPGW.TabIndex = 17;
            this.StaticIPGW.Size = new System.Drawing.Size(120, 20);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(5, 105);
            this.label8.Name = "label8";
            this.label8.TabIndex = 18;
            this.label8.Size = new System.Drawing.Size(67, 13);
            this.label8.Text = "Subnet mask";
            // 
            // StaticIPMask
            // 
            this.StaticIPMask.Location = new System.Drawing.Point(110, 102);
            this.StaticIPMask.Name = "StaticIPMask";
            this.StaticIPMask.TabIndex = 19;
            this.StaticIPMask.Size = new System.Drawing.Size(120, 20);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(5, 135);
            this.label9.Name = "label9";
            this.label9.TabIndex = 20;
            this.label9.Size = new System.Drawing.Size(60, 13);
            this.label9.Text = "DNS server";
            // 
            // StaticIPDNS
            // 
            this.StaticIPDNS.Location = new System.Drawing.Point(110, 132);
            this.StaticIPDNS.Name = "StaticIPDNS";
            this.StaticIPDNS.TabIndex = 21;
            this.StaticIPDNS.Size = new System.Drawing.Size(120, 20);
            // 
            // PingTest
            // 
            this.PingTest.Location = new System.Drawing.Point(8, 175);
            this.PingTest.Name = "PingTest";
            this.PingTest.TabIndex = 22;
            this.PingTest.Size = new System.Drawing.Size(150, 23);
            this.PingTest.Text = "Test internet connection";
            this.PingTest.UseVisualStyleBackColor = true;
            this.PingTest.Click += new System.EventHandler(this.PingTest_Click);
            // 
            // PingStatus
            // 
            this.PingStatus.AutoSize = true;
            this.PingStatus.Location = new System.Drawing.Point(170, 180);
            this.PingStatus.Name = "PingStatus";
            this.PingStatus.TabIndex = 23;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(5, 15);
            this.label10.Name = "label10";
            this.label10.TabIndex = 24;
            this.label10.Size = new System.Drawing.Size(37, 13);
            this.label10.Text = "Status";
            // 
            // WiFiStatus
            // 
            this.WiFiStatus.AutoSize = true;
            this.WiFiStatus.Location = new System.Drawing.Point(110, 15);
            this.WiFiStatus.Name = "WiFiStatus";
            this.WiFiStatus.TabIndex = 25;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(5, 40);
            this.label11.Name = "label11";
            this.label11.TabIndex = 26;
            this.label11.Size = new System.Drawing.Size(37, 13);
            this.label11.Text = "BSSID";
            // 
            // WiFiBssid
            // 
            this.WiFiBssid.AutoSize = true;
            this.WiFiBssid.Location = new System.Drawing.Point(110, 40);
            this.WiFiBssid.Name = "WiFiBssid";
            this.WiFiBssid.TabIndex = 27;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(5, 65);
            this.label12.Name = "label12";
            this.label12.TabIndex = 28;
            this.label12.Size = new System.Drawing.Size(58, 13);
            this.label12.Text = "RSSI (dBm)";
            // 
            // WiFiRssi
            // 
            this.WiFiRssi.AutoSize = true;
            this.WiFiRssi.Location = new System.Drawing.Point(110, 65);
            this.WiFiRssi.Name = "WiFiRssi";
            this.WiFiRssi.TabIndex = 29;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(5, 90);
            this.label13.Name = "label13";
            this.label13.TabIndex = 30;
            this.label13.Size = new System.Drawing.Size(46, 13);
            this.label13.Text = "Channel";
            // 
            // WiFiChannel
            // 
            this.WiFiChannel.AutoSize = true;
            this.WiFiChannel.Location = new System.Drawing.Point(110, 90);
            this.WiFiChannel.Name = "WiFiChannel";
            this.WiFiChannel.TabIndex = 31;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabWiFi);
            this.tabControl1.Controls.Add(this.tabIp);
            this.tabControl1.Controls.Add(this.tabInfo);
            this.tabControl1.Location = new System.Drawing.Point(15, 40);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(413, 271);
            this.tabControl1.TabIndex = 1;
            // 
            // tabWiFi
            // 
            this.tabWiFi.Controls.Add(this.SysWifionoff2);
            this.tabWiFi.Controls.Add(this.label2);
            this.tabWiFi.Controls.Add(this.WiFiSSID);
            this.tabWiFi.Controls.Add(this.label3);
            this.tabWiFi.Controls.Add(this.WiFipass);
            this.tabWiFi.Controls.Add(this.label4);
            this.tabWiFi.Controls.Add(this.WiFiencrypt);
            this.tabWiFi.Controls.Add(this.label5);
            this.tabWiFi.Controls.Add(this.WifiPower);
            this.tabWiFi.Controls.Add(this.mDNSonoff);
            this.tabWiFi.Location = new System.Drawing.Point(4, 22);
            this.tabWiFi.Name = "tabWiFi";
            this.tabWiFi.Padding = new System.Windows.Forms.Padding(3);
            this.tabWiFi.Size = new System.Drawing.Size(405, 245);
            this.tabWiFi.TabIndex = 0;
            this.tabWiFi.Text = "WiFi settings";
            this.tabWiFi.UseVisualStyleBackColor = true;
            // 
            // tabIp
            // 
            this.tabIp.Controls.Add(this.StaticIPEnable);
            this.tabIp.Controls.Add(this.label6);
            this.tabIp.Controls.Add(this.StaticIPAdress);
            this.tabIp.Controls.Add(this.label7);
            this.tabIp.Controls.Add(this.StaticIPGW);
            this.tabIp.Controls.Add(this.label8);
            this.tabIp.Controls.Add(this.StaticIPMask);
            this.tabIp.Controls.Add(this.label9);
            this.tabIp.Controls.Add(this.StaticIPDNS);
            this.tabIp.Controls.Add(this.PingTest);
            this.tabIp.Controls.Add(this.PingStatus);
            this.tabIp.Location = new System.Drawing.Point(4, 22);
            this.tabIp.Name = "tabIp";
            this.tabIp.Padding = new System.Windows.Forms.Padding(3);
            this.tabIp.Size = new System.Drawing.Size(405, 245);
            this.tabIp.TabIndex = 1;
            this.tabIp.Text = "IP settings";
            this.tabIp.UseVisualStyleBackColor = true;
            // 
            // tabInfo
            // 
            this.tabInfo.Controls.Add(this.label10);
            this.tabInfo.Controls.Add(this.WiFiStatus);
            this.tabInfo.Controls.Add(this.label11);
            this.tabInfo.Controls.Add(this.WiFiBssid);
            this.tabInfo.Controls.Add(this.label12);
            this.tabInfo.Controls.Add(this.WiFiRssi);
            this.tabInfo.Controls.Add(this.label13);
            this.tabInfo.Controls.Add(this.WiFiChannel);
            this.tabInfo.Location = new System.Drawing.Point(4, 22);
            this.tabInfo.Name = "tabInfo";
            this.tabInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabInfo.Size = new System.Drawing.Size(405, 245);
            this.tabInfo.TabIndex = 2;
            this.tabInfo.Text = "WiFi info";
            this.tabInfo.UseVisualStyleBackColor = true;
            // 
            // Panel_Network
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Name = "Panel_Network";
            this.Size = new System.Drawing.Size(450, 340);
            this.tabControl1.ResumeLayout(false);
            this.tabWiFi.ResumeLayout(false);
            this.tabWiFi.PerformLayout();
            this.tabIp.ResumeLayout(false);
            this.tabIp.PerformLayout();
            this.tabInfo.ResumeLayout(false);
            this.tabInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabWiFi;
        private System.Windows.Forms.TabPage tabIp;
        private System.Windows.Forms.TabPage tabInfo;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.CheckBox SysWifionoff2;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox WiFiSSID;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.TextBox WiFipass;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.ComboBox WiFiencrypt;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.ComboBox WifiPower;
        public System.Windows.Forms.CheckBox mDNSonoff;
        public System.Windows.Forms.CheckBox StaticIPEnable;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.TextBox StaticIPAdress;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.TextBox StaticIPGW;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.TextBox StaticIPMask;
        private System.Windows.Forms.Label label9;
        public System.Windows.Forms.TextBox StaticIPDNS;
        private System.Windows.Forms.Button PingTest;
        private System.Windows.Forms.Label PingStatus;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label WiFiStatus;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label WiFiBssid;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label WiFiRssi;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label WiFiChannel;

    }
}
