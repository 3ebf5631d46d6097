namespace CyteTo
{
    partial class Panel_HWModules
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
            this.I2C_IMU9250 = new System.Windows.Forms.ComboBox();
            this.labelIMU = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabSystem = new System.Windows.Forms.TabPage();
            this.SysUSBonoff = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.connectorboard = new System.Windows.Forms.ComboBox();
            this.SysLTEonoff = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.PCBversiontext = new System.Windows.Forms.Label();
            this.PCBversion = new System.Windows.Forms.ComboBox();
            this.SysWifionoff = new System.Windows.Forms.CheckBox();
            this.WiFienable = new System.Windows.Forms.Label();
            this.SysIOselect = new System.Windows.Forms.ComboBox();
            this.SystemIO = new System.Windows.Forms.Label();
            this.SystemRTC = new System.Windows.Forms.Label();
            this.SysRTCselect = new System.Windows.Forms.ComboBox();
            this.tabSerialPorts = new System.Windows.Forms.TabPage();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.portRS232x1 = new System.Windows.Forms.CheckBox();
            this.portRS232x2 = new System.Windows.Forms.CheckBox();
            this.tabProtocols = new System.Windows.Forms.TabPage();
            this.OTAupdateEn = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SysSFTP = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.SysMQTTAWS = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.SysS3AWS = new System.Windows.Forms.CheckBox();
            this.SysAWSS3 = new System.Windows.Forms.Label();
            this.SysFTPServer = new System.Windows.Forms.CheckBox();
            this.labelFtpServer = new System.Windows.Forms.Label();
            this.SysMqttCora = new System.Windows.Forms.CheckBox();
            this.labelMqttCora = new System.Windows.Forms.Label();
            this.tabProduct = new System.Windows.Forms.TabPage();
            this.tabSensorInternal = new System.Windows.Forms.TabPage();
            this.I2C_SC18IS606_status = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.I2C_SC18IS606 = new System.Windows.Forms.ComboBox();
            this.I2C_MAX31865_status = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.I2C_MAX31865 = new System.Windows.Forms.ComboBox();
            this.MPU9250status = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.I2C_ADS1115 = new System.Windows.Forms.ComboBox();
            this.tabControl1.SuspendLayout();
            this.tabSystem.SuspendLayout();
            this.tabSerialPorts.SuspendLayout();
            this.tabProtocols.SuspendLayout();
            this.tabProduct.SuspendLayout();
            this.tabSensorInternal.SuspendLayout();
            this.SuspendLayout();
            // 
            // I2C_IMU9250
            // 
            this.I2C_IMU9250.FormattingEnabled = true;
            this.I2C_IMU9250.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.I2C_IMU9250.Location = new System.Drawing.Point(118, 17);
            this.I2C_IMU9250.Name = "I2C_IMU9250";
            this.I2C_IMU9250.Size = new System.Drawing.Size(70, 21);
            this.I2C_IMU9250.TabIndex = 13;
            this.I2C_IMU9250.Text = "OFF";
            // 
            // labelIMU
            // 
            this.labelIMU.AutoSize = true;
            this.labelIMU.Location = new System.Drawing.Point(10, 21);
            this.labelIMU.Name = "labelIMU";
            this.labelIMU.Size = new System.Drawing.Size(84, 13);
            this.labelIMU.TabIndex = 14;
            this.labelIMU.Text = "IMU (MPU9250)";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabSystem);
            this.tabControl1.Controls.Add(this.tabSerialPorts);
            this.tabControl1.Controls.Add(this.tabProtocols);
            this.tabControl1.Controls.Add(this.tabProduct);
            this.tabControl1.Controls.Add(this.tabSensorInternal);
            this.tabControl1.Location = new System.Drawing.Point(10, 25);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(437, 288);
            this.tabControl1.TabIndex = 15;
            // 
            // tabSystem
            // 
            this.tabSystem.Controls.Add(this.SysUSBonoff);
            this.tabSystem.Controls.Add(this.label11);
            this.tabSystem.Controls.Add(this.label10);
            this.tabSystem.Controls.Add(this.connectorboard);
            this.tabSystem.Controls.Add(this.SysLTEonoff);
            this.tabSystem.Controls.Add(this.label4);
            this.tabSystem.Controls.Add(this.PCBversiontext);
            this.tabSystem.Controls.Add(this.PCBversion);
            this.tabSystem.Controls.Add(this.SysWifionoff);
            this.tabSystem.Controls.Add(this.WiFienable);
            this.tabSystem.Controls.Add(this.SysIOselect);
            this.tabSystem.Controls.Add(this.SystemIO);
            this.tabSystem.Controls.Add(this.SystemRTC);
            this.tabSystem.Controls.Add(this.SysRTCselect);
            this.tabSystem.Location = new System.Drawing.Point(4, 22);
            this.tabSystem.Name = "tabSystem";
            this.tabSystem.Padding = new System.Windows.Forms.Padding(3);
            this.tabSystem.Size = new System.Drawing.Size(429, 262);
            this.tabSystem.TabIndex = 2;
            this.tabSystem.Text = "System";
            this.tabSystem.UseVisualStyleBackColor = true;
            // 
            // SysUSBonoff
            // 
            this.SysUSBonoff.AutoSize = true;
            this.SysUSBonoff.Location = new System.Drawing.Point(100, 155);
            this.SysUSBonoff.Name = "SysUSBonoff";
            this.SysUSBonoff.Size = new System.Drawing.Size(15, 14);
            this.SysUSBonoff.TabIndex = 50;
            this.SysUSBonoff.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(10, 155);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(67, 13);
            this.label11.TabIndex = 51;
            this.label11.Text = "USB storage";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 46);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(89, 13);
            this.label10.TabIndex = 49;
            this.label10.Text = "Connector board:";
            // 
            // connectorboard
            // 
            this.connectorboard.FormattingEnabled = true;
            this.connectorboard.Items.AddRange(new object[] {
            "4.0 legacy",
            "5.0 generic"});
            this.connectorboard.Location = new System.Drawing.Point(100, 43);
            this.connectorboard.Name = "connectorboard";
            this.connectorboard.Size = new System.Drawing.Size(83, 21);
            this.connectorboard.TabIndex = 48;
            this.connectorboard.Text = "4.0 legacy";
            // 
            // SysLTEonoff
            // 
            this.SysLTEonoff.AutoSize = true;
            this.SysLTEonoff.Location = new System.Drawing.Point(100, 202);
            this.SysLTEonoff.Name = "SysLTEonoff";
            this.SysLTEonoff.Size = new System.Drawing.Size(15, 14);
            this.SysLTEonoff.TabIndex = 46;
            this.SysLTEonoff.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 202);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 47;
            this.label4.Text = "LTE extern";
            // 
            // PCBversiontext
            // 
            this.PCBversiontext.AutoSize = true;
            this.PCBversiontext.Location = new System.Drawing.Point(10, 19);
            this.PCBversiontext.Name = "PCBversiontext";
            this.PCBversiontext.Size = new System.Drawing.Size(68, 13);
            this.PCBversiontext.TabIndex = 45;
            this.PCBversiontext.Text = "Base module";
            // 
            // PCBversion
            // 
            this.PCBversion.FormattingEnabled = true;
            this.PCBversion.Items.AddRange(new object[] {
            "None",
            "B50001",
            "B54000"});
            this.PCBversion.Location = new System.Drawing.Point(100, 16);
            this.PCBversion.Name = "PCBversion";
            this.PCBversion.Size = new System.Drawing.Size(70, 21);
            this.PCBversion.TabIndex = 44;
            this.PCBversion.Text = "None";
            // 
            // SysWifionoff
            // 
            this.SysWifionoff.AutoSize = true;
            this.SysWifionoff.Location = new System.Drawing.Point(100, 180);
            this.SysWifionoff.Name = "SysWifionoff";
            this.SysWifionoff.Size = new System.Drawing.Size(15, 14);
            this.SysWifionoff.TabIndex = 42;
            this.SysWifionoff.UseVisualStyleBackColor = true;
            // 
            // WiFienable
            // 
            this.WiFienable.AutoSize = true;
            this.WiFienable.Location = new System.Drawing.Point(10, 180);
            this.WiFienable.Name = "WiFienable";
            this.WiFienable.Size = new System.Drawing.Size(69, 13);
            this.WiFienable.TabIndex = 43;
            this.WiFienable.Text = "WiFi enabled";
            // 
            // SysIOselect
            // 
            this.SysIOselect.FormattingEnabled = true;
            this.SysIOselect.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.SysIOselect.Location = new System.Drawing.Point(100, 108);
            this.SysIOselect.Name = "SysIOselect";
            this.SysIOselect.Size = new System.Drawing.Size(70, 21);
            this.SysIOselect.TabIndex = 20;
            this.SysIOselect.Text = "DETECT";
            // 
            // SystemIO
            // 
            this.SystemIO.AutoSize = true;
            this.SystemIO.Location = new System.Drawing.Point(10, 111);
            this.SystemIO.Name = "SystemIO";
            this.SystemIO.Size = new System.Drawing.Size(45, 13);
            this.SystemIO.TabIndex = 19;
            this.SystemIO.Text = "IO Ports";
            // 
            // SystemRTC
            // 
            this.SystemRTC.AutoSize = true;
            this.SystemRTC.Location = new System.Drawing.Point(10, 84);
            this.SystemRTC.Name = "SystemRTC";
            this.SystemRTC.Size = new System.Drawing.Size(29, 13);
            this.SystemRTC.TabIndex = 17;
            this.SystemRTC.Text = "RTC";
            // 
            // SysRTCselect
            // 
            this.SysRTCselect.FormattingEnabled = true;
            this.SysRTCselect.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.SysRTCselect.Location = new System.Drawing.Point(100, 81);
            this.SysRTCselect.Name = "SysRTCselect";
            this.SysRTCselect.Size = new System.Drawing.Size(70, 21);
            this.SysRTCselect.TabIndex = 16;
            this.SysRTCselect.Text = "DETECT";
            // 
            // tabSerialPorts
            // 
            this.tabSerialPorts.Controls.Add(this.checkBox2);
            this.tabSerialPorts.Controls.Add(this.label9);
            this.tabSerialPorts.Controls.Add(this.checkBox1);
            this.tabSerialPorts.Controls.Add(this.label8);
            this.tabSerialPorts.Controls.Add(this.label7);
            this.tabSerialPorts.Controls.Add(this.label5);
            this.tabSerialPorts.Controls.Add(this.portRS232x1);
            this.tabSerialPorts.Controls.Add(this.portRS232x2);
            this.tabSerialPorts.Location = new System.Drawing.Point(4, 22);
            this.tabSerialPorts.Name = "tabSerialPorts";
            this.tabSerialPorts.Padding = new System.Windows.Forms.Padding(3);
            this.tabSerialPorts.Size = new System.Drawing.Size(429, 262);
            this.tabSerialPorts.TabIndex = 0;
            this.tabSerialPorts.Text = "Digital data ports";
            this.tabSerialPorts.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(100, 126);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBox2.Size = new System.Drawing.Size(15, 14);
            this.checkBox2.TabIndex = 20;
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 126);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(76, 13);
            this.label9.TabIndex = 19;
            this.label9.Text = "(2nd) CAN bus";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(100, 95);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.checkBox1.Size = new System.Drawing.Size(15, 14);
            this.checkBox1.TabIndex = 18;
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 95);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(72, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "(1st) CAN bus";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 50);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(90, 13);
            this.label7.TabIndex = 16;
            this.label7.Text = "(2nd) RS232/485";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "(1st) RS232/485";
            // 
            // portRS232x1
            // 
            this.portRS232x1.AutoSize = true;
            this.portRS232x1.Location = new System.Drawing.Point(100, 20);
            this.portRS232x1.Name = "portRS232x1";
            this.portRS232x1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.portRS232x1.Size = new System.Drawing.Size(15, 14);
            this.portRS232x1.TabIndex = 1;
            this.portRS232x1.UseVisualStyleBackColor = true;
            // 
            // portRS232x2
            // 
            this.portRS232x2.AutoSize = true;
            this.portRS232x2.Location = new System.Drawing.Point(100, 50);
            this.portRS232x2.Name = "portRS232x2";
            this.portRS232x2.Size = new System.Drawing.Size(15, 14);
            this.portRS232x2.TabIndex = 0;
            this.portRS232x2.UseVisualStyleBackColor = true;
            // 
            // tabProtocols
            // 
            this.tabProtocols.Controls.Add(this.OTAupdateEn);
            this.tabProtocols.Controls.Add(this.label2);
            this.tabProtocols.Controls.Add(this.SysSFTP);
            this.tabProtocols.Controls.Add(this.label12);
            this.tabProtocols.Controls.Add(this.SysMQTTAWS);
            this.tabProtocols.Controls.Add(this.label13);
            this.tabProtocols.Controls.Add(this.SysS3AWS);
            this.tabProtocols.Controls.Add(this.SysAWSS3);
            this.tabProtocols.Controls.Add(this.SysFTPServer);
            this.tabProtocols.Controls.Add(this.labelFtpServer);
            this.tabProtocols.Controls.Add(this.SysMqttCora);
            this.tabProtocols.Controls.Add(this.labelMqttCora);
            this.tabProtocols.Location = new System.Drawing.Point(4, 22);
            this.tabProtocols.Name = "tabProtocols";
            this.tabProtocols.Padding = new System.Windows.Forms.Padding(3);
            this.tabProtocols.Size = new System.Drawing.Size(429, 262);
            this.tabProtocols.TabIndex = 4;
            this.tabProtocols.Text = "Protocols";
            this.tabProtocols.UseVisualStyleBackColor = true;
            // 
            // OTAupdateEn
            // 
            this.OTAupdateEn.AutoSize = true;
            this.OTAupdateEn.Location = new System.Drawing.Point(9, 125);
            this.OTAupdateEn.Name = "OTAupdateEn";
            this.OTAupdateEn.Size = new System.Drawing.Size(148, 17);
            this.OTAupdateEn.TabIndex = 59;
            this.OTAupdateEn.Text = "Allow over-the-air updates";
            this.OTAupdateEn.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Expert system settings:";
            // 
            // SysSFTP
            // 
            this.SysSFTP.AutoSize = true;
            this.SysSFTP.Location = new System.Drawing.Point(100, 15);
            this.SysSFTP.Name = "SysSFTP";
            this.SysSFTP.Size = new System.Drawing.Size(15, 14);
            this.SysSFTP.TabIndex = 56;
            this.SysSFTP.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 15);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(63, 13);
            this.label12.TabIndex = 57;
            this.label12.Text = "sFTP / FTP";
            // 
            // SysMQTTAWS
            // 
            this.SysMQTTAWS.AutoSize = true;
            this.SysMQTTAWS.Location = new System.Drawing.Point(100, 69);
            this.SysMQTTAWS.Name = "SysMQTTAWS";
            this.SysMQTTAWS.Size = new System.Drawing.Size(15, 14);
            this.SysMQTTAWS.TabIndex = 54;
            this.SysMQTTAWS.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 69);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(72, 13);
            this.label13.TabIndex = 55;
            this.label13.Text = "MQTT (AWS)";
            // 
            // SysS3AWS
            // 
            this.SysS3AWS.AutoSize = true;
            this.SysS3AWS.Location = new System.Drawing.Point(100, 40);
            this.SysS3AWS.Name = "SysS3AWS";
            this.SysS3AWS.Size = new System.Drawing.Size(15, 14);
            this.SysS3AWS.TabIndex = 52;
            this.SysS3AWS.UseVisualStyleBackColor = true;
            // 
            // SysAWSS3
            // 
            this.SysAWSS3.AutoSize = true;
            this.SysAWSS3.Location = new System.Drawing.Point(6, 40);
            this.SysAWSS3.Name = "SysAWSS3";
            this.SysAWSS3.Size = new System.Drawing.Size(48, 13);
            this.SysAWSS3.TabIndex = 53;
            this.SysAWSS3.Text = "AWS S3";
            // 
            // SysFTPServer
            // 
            this.SysFTPServer.AutoSize = true;
            this.SysFTPServer.Location = new System.Drawing.Point(300, 15);
            this.SysFTPServer.Name = "SysFTPServer";
            this.SysFTPServer.Size = new System.Drawing.Size(15, 14);
            this.SysFTPServer.TabIndex = 60;
            this.SysFTPServer.UseVisualStyleBackColor = true;
            // 
            // labelFtpServer
            // 
            this.labelFtpServer.AutoSize = true;
            this.labelFtpServer.Location = new System.Drawing.Point(200, 15);
            this.labelFtpServer.Name = "labelFtpServer";
            this.labelFtpServer.Size = new System.Drawing.Size(58, 13);
            this.labelFtpServer.TabIndex = 61;
            this.labelFtpServer.Text = "FTP server";
            // 
            // SysMqttCora
            // 
            this.SysMqttCora.AutoSize = true;
            this.SysMqttCora.Location = new System.Drawing.Point(300, 69);
            this.SysMqttCora.Name = "SysMqttCora";
            this.SysMqttCora.Size = new System.Drawing.Size(15, 14);
            this.SysMqttCora.TabIndex = 62;
            this.SysMqttCora.UseVisualStyleBackColor = true;
            // 
            // labelMqttCora
            // 
            this.labelMqttCora.AutoSize = true;
            this.labelMqttCora.Location = new System.Drawing.Point(200, 69);
            this.labelMqttCora.Name = "labelMqttCora";
            this.labelMqttCora.Size = new System.Drawing.Size(75, 13);
            this.labelMqttCora.TabIndex = 63;
            this.labelMqttCora.Text = "MQTT (CORA)";
            // 
            // tabProduct
            // 
            this.tabProduct.Controls.Add(this.label3);
            this.tabProduct.Controls.Add(this.label14);
            this.tabProduct.Controls.Add(this.I2C_ADS1115);
            this.tabProduct.Location = new System.Drawing.Point(4, 22);
            this.tabProduct.Name = "tabProduct";
            this.tabProduct.Size = new System.Drawing.Size(429, 262);
            this.tabProduct.TabIndex = 3;
            this.tabProduct.Text = "Analog ports";
            this.tabProduct.UseVisualStyleBackColor = true;
            // 
            // tabSensorInternal
            // 
            this.tabSensorInternal.Controls.Add(this.I2C_SC18IS606_status);
            this.tabSensorInternal.Controls.Add(this.label15);
            this.tabSensorInternal.Controls.Add(this.I2C_SC18IS606);
            this.tabSensorInternal.Controls.Add(this.I2C_MAX31865_status);
            this.tabSensorInternal.Controls.Add(this.label6);
            this.tabSensorInternal.Controls.Add(this.I2C_MAX31865);
            this.tabSensorInternal.Controls.Add(this.MPU9250status);
            this.tabSensorInternal.Controls.Add(this.labelIMU);
            this.tabSensorInternal.Controls.Add(this.I2C_IMU9250);
            this.tabSensorInternal.Location = new System.Drawing.Point(4, 22);
            this.tabSensorInternal.Name = "tabSensorInternal";
            this.tabSensorInternal.Padding = new System.Windows.Forms.Padding(3);
            this.tabSensorInternal.Size = new System.Drawing.Size(429, 262);
            this.tabSensorInternal.TabIndex = 1;
            this.tabSensorInternal.Text = "Internal sensors";
            this.tabSensorInternal.UseVisualStyleBackColor = true;
            // 
            // I2C_SC18IS606_status
            // 
            this.I2C_SC18IS606_status.AutoSize = true;
            this.I2C_SC18IS606_status.Enabled = false;
            this.I2C_SC18IS606_status.Location = new System.Drawing.Point(194, 163);
            this.I2C_SC18IS606_status.Name = "I2C_SC18IS606_status";
            this.I2C_SC18IS606_status.Size = new System.Drawing.Size(50, 13);
            this.I2C_SC18IS606_status.TabIndex = 22;
            this.I2C_SC18IS606_status.Text = "no status";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 162);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(61, 13);
            this.label15.TabIndex = 21;
            this.label15.Text = "SC18IS606";
            this.label15.Click += new System.EventHandler(this.label15_Click);
            // 
            // I2C_SC18IS606
            // 
            this.I2C_SC18IS606.FormattingEnabled = true;
            this.I2C_SC18IS606.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.I2C_SC18IS606.Location = new System.Drawing.Point(118, 159);
            this.I2C_SC18IS606.Name = "I2C_SC18IS606";
            this.I2C_SC18IS606.Size = new System.Drawing.Size(70, 21);
            this.I2C_SC18IS606.TabIndex = 20;
            this.I2C_SC18IS606.Text = "DETECT";
            // 
            // I2C_MAX31865_status
            // 
            this.I2C_MAX31865_status.AutoSize = true;
            this.I2C_MAX31865_status.Enabled = false;
            this.I2C_MAX31865_status.Location = new System.Drawing.Point(194, 47);
            this.I2C_MAX31865_status.Name = "I2C_MAX31865_status";
            this.I2C_MAX31865_status.Size = new System.Drawing.Size(50, 13);
            this.I2C_MAX31865_status.TabIndex = 19;
            this.I2C_MAX31865_status.Text = "no status";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 49);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(101, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "PT100 (MAX31865)";
            // 
            // I2C_MAX31865
            // 
            this.I2C_MAX31865.FormattingEnabled = true;
            this.I2C_MAX31865.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.I2C_MAX31865.Location = new System.Drawing.Point(118, 44);
            this.I2C_MAX31865.Name = "I2C_MAX31865";
            this.I2C_MAX31865.Size = new System.Drawing.Size(70, 21);
            this.I2C_MAX31865.TabIndex = 17;
            this.I2C_MAX31865.Text = "OFF";
            // 
            // MPU9250status
            // 
            this.MPU9250status.AutoSize = true;
            this.MPU9250status.Enabled = false;
            this.MPU9250status.Location = new System.Drawing.Point(194, 20);
            this.MPU9250status.Name = "MPU9250status";
            this.MPU9250status.Size = new System.Drawing.Size(50, 13);
            this.MPU9250status.TabIndex = 15;
            this.MPU9250status.Text = "no status";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 20);
            this.label1.TabIndex = 51;
            this.label1.Text = "System Configuration";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(202, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "no status";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(12, 18);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(111, 13);
            this.label14.TabIndex = 17;
            this.label14.Text = "Analog (V) (ADS1115)";
            // 
            // I2C_ADS1115
            // 
            this.I2C_ADS1115.FormattingEnabled = true;
            this.I2C_ADS1115.Items.AddRange(new object[] {
            "ON",
            "OFF",
            "DETECT"});
            this.I2C_ADS1115.Location = new System.Drawing.Point(126, 14);
            this.I2C_ADS1115.Name = "I2C_ADS1115";
            this.I2C_ADS1115.Size = new System.Drawing.Size(70, 21);
            this.I2C_ADS1115.TabIndex = 16;
            this.I2C_ADS1115.Text = "OFF";
            // 
            // Panel_HWModules
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Name = "Panel_HWModules";
            this.Size = new System.Drawing.Size(464, 424);
            this.tabControl1.ResumeLayout(false);
            this.tabSystem.ResumeLayout(false);
            this.tabSystem.PerformLayout();
            this.tabSerialPorts.ResumeLayout(false);
            this.tabSerialPorts.PerformLayout();
            this.tabProtocols.ResumeLayout(false);
            this.tabProtocols.PerformLayout();
            this.tabProduct.ResumeLayout(false);
            this.tabProduct.PerformLayout();
            this.tabSensorInternal.ResumeLayout(false);
            this.tabSensorInternal.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.ComboBox I2C_IMU9250;
        private System.Windows.Forms.Label labelIMU;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabSerialPorts;
        private System.Windows.Forms.TabPage tabSensorInternal;
        public System.Windows.Forms.Label MPU9250status;
        private System.Windows.Forms.TabPage tabSystem;
        public System.Windows.Forms.Label SystemRTC;
        public System.Windows.Forms.ComboBox SysRTCselect;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.ComboBox SysIOselect;
        public System.Windows.Forms.Label SystemIO;
        private System.Windows.Forms.TabPage tabProduct;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.CheckBox portRS232x1;
        public System.Windows.Forms.CheckBox portRS232x2;
        private System.Windows.Forms.Label label9;
        public System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.CheckBox checkBox2;
        public System.Windows.Forms.CheckBox SysWifionoff;
        public System.Windows.Forms.Label WiFienable;
		public System.Windows.Forms.Label PCBversiontext;
        public System.Windows.Forms.ComboBox PCBversion;
        public System.Windows.Forms.CheckBox SysLTEonoff;
        public System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label10;
        public System.Windows.Forms.ComboBox connectorboard;
        public System.Windows.Forms.CheckBox SysUSBonoff;
        public System.Windows.Forms.Label label11;
        private System.Windows.Forms.TabPage tabProtocols;
        public System.Windows.Forms.CheckBox OTAupdateEn;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.CheckBox SysSFTP;
        public System.Windows.Forms.Label label12;
        public System.Windows.Forms.CheckBox SysMQTTAWS;
        public System.Windows.Forms.Label label13;
        public System.Windows.Forms.CheckBox SysS3AWS;
        public System.Windows.Forms.Label SysAWSS3;
        public System.Windows.Forms.CheckBox SysFTPServer;
        private System.Windows.Forms.Label labelFtpServer;
        public System.Windows.Forms.CheckBox SysMqttCora;
        public System.Windows.Forms.Label labelMqttCora;
        public System.Windows.Forms.Label I2C_MAX31865_status;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.ComboBox I2C_MAX31865;
        public System.Windows.Forms.Label I2C_SC18IS606_status;
        private System.Windows.Forms.Label label15;
        public System.Windows.Forms.ComboBox I2C_SC18IS606;
        public System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label14;
        public System.Windows.Forms.ComboBox I2C_ADS1115;

    }
}
