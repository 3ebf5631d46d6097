namespace CyteTo
{
    partial class Panel_DWO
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
            this.titleLabel = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.tabMounting = new System.Windows.Forms.TabPage();
            this.labelDriver = new System.Windows.Forms.Label();
            this.Driver = new System.Windows.Forms.TextBox();
            this.labelDriverId = new System.Windows.Forms.Label();
            this.DriverId = new System.Windows.Forms.TextBox();
            this.labelVehicleId = new System.Windows.Forms.Label();
            this.VehicleId = new System.Windows.Forms.TextBox();
            this.labelLoggerId = new System.Windows.Forms.Label();
            this.LoggerId = new System.Windows.Forms.TextBox();
            this.labelTestplan = new System.Windows.Forms.Label();
            this.Testplan = new System.Windows.Forms.TextBox();
            this.labelPt100SensorId = new System.Windows.Forms.Label();
            this.Pt100SensorId = new System.Windows.Forms.TextBox();
            this.labelWiperSensorId = new System.Windows.Forms.Label();
            this.WiperSensorId = new System.Windows.Forms.TextBox();
            this.labelGLimitLateral = new System.Windows.Forms.Label();
            this.GLimitLateral = new System.Windows.Forms.TextBox();
            this.labelGLimitLongitudinal = new System.Windows.Forms.Label();
            this.GLimitLongitudinal = new System.Windows.Forms.TextBox();
            this.labelSpeedLimit = new System.Windows.Forms.Label();
            this.SpeedLimit = new System.Windows.Forms.TextBox();
            this.labelWiperInterval = new System.Windows.Forms.Label();
            this.WiperInterval = new System.Windows.Forms.NumericUpDown();
            this.ResetDefaults = new System.Windows.Forms.Button();
            this.labelMountXY = new System.Windows.Forms.Label();
            this.MountXYCalibrate = new System.Windows.Forms.Button();
            this.MountXYVerify = new System.Windows.Forms.Button();
            this.labelMountZTilt = new System.Windows.Forms.Label();
            this.MountZTiltCalibrate = new System.Windows.Forms.Button();
            this.MountZTiltVerify = new System.Windows.Forms.Button();
            this.labelMountZDrive = new System.Windows.Forms.Label();
            this.MountZDriveCalibrate = new System.Windows.Forms.Button();
            this.MountZDriveVerify = new System.Windows.Forms.Button();
            this.labelMountAngleX = new System.Windows.Forms.Label();
            this.MountAngleX = new System.Windows.Forms.TextBox();
            this.labelMountAngleY = new System.Windows.Forms.Label();
            this.MountAngleY = new System.Windows.Forms.TextBox();
            this.labelMountAngleZ = new System.Windows.Forms.Label();
            this.MountAngleZ = new System.Windows.Forms.TextBox();
            this.labelForwardOrientation = new System.Windows.Forms.Label();
            this.ForwardOrientation = new System.Windows.Forms.ComboBox();
            this.labelBargraphOrientation = new System.Windows.Forms.Label();
            this.BargraphOrientation = new System.Windows.Forms.ComboBox();
            this.MountingStatus = new System.Windows.Forms.Label();
            this.MountingProgress = new System.Windows.Forms.ProgressBar();
            this.MountingCountdown = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.WiperInterval)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.tabMounting.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(15, 10);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "DWO";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabSettings);
            this.tabControl1.Controls.Add(this.tabMounting);
            this.tabControl1.Location = new System.Drawing.Point(19, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(419, 289);
            this.tabControl1.TabIndex = 1;
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.labelDriver);
            this.tabSettings.Controls.Add(this.Driver);
            this.tabSettings.Controls.Add(this.labelDriverId);
            this.tabSettings.Controls.Add(this.DriverId);
            this.tabSettings.Controls.Add(this.labelVehicleId);
            this.tabSettings.Controls.Add(this.VehicleId);
            this.tabSettings.Controls.Add(this.labelLoggerId);
            this.tabSettings.Controls.Add(this.LoggerId);
            this.tabSettings.Controls.Add(this.labelTestplan);
            this.tabSettings.Controls.Add(this.Testplan);
            this.tabSettings.Controls.Add(this.labelPt100SensorId);
            this.tabSettings.Controls.Add(this.Pt100SensorId);
            this.tabSettings.Controls.Add(this.labelWiperSensorId);
            this.tabSettings.Controls.Add(this.WiperSensorId);
            this.tabSettings.Controls.Add(this.labelGLimitLateral);
            this.tabSettings.Controls.Add(this.GLimitLateral);
            this.tabSettings.Controls.Add(this.labelGLimitLongitudinal);
            this.tabSettings.Controls.Add(this.GLimitLongitudinal);
            this.tabSettings.Controls.Add(this.labelSpeedLimit);
            this.tabSettings.Controls.Add(this.SpeedLimit);
            this.tabSettings.Controls.Add(this.labelWiperInterval);
            this.tabSettings.Controls.Add(this.WiperInterval);
            this.tabSettings.Controls.Add(this.ResetDefaults);
            this.tabSettings.Location = new System.Drawing.Point(4, 22);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabSettings.Size = new System.Drawing.Size(411, 263);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.Text = "Settings";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // tabMounting
            // 
            this.tabMounting.Controls.Add(this.labelMountXY);
            this.tabMounting.Controls.Add(this.MountXYCalibrate);
            this.tabMounting.Controls.Add(this.MountXYVerify);
            this.tabMounting.Controls.Add(this.labelMountZTilt);
            this.tabMounting.Controls.Add(this.MountZTiltCalibrate);
            this.tabMounting.Controls.Add(this.MountZTiltVerify);
            this.tabMounting.Controls.Add(this.labelMountZDrive);
            this.tabMounting.Controls.Add(this.MountZDriveCalibrate);
            this.tabMounting.Controls.Add(this.MountZDriveVerify);
            this.tabMounting.Controls.Add(this.labelMountAngleX);
            this.tabMounting.Controls.Add(this.MountAngleX);
            this.tabMounting.Controls.Add(this.labelMountAngleY);
            this.tabMounting.Controls.Add(this.MountAngleY);
            this.tabMounting.Controls.Add(this.labelMountAngleZ);
            this.tabMounting.Controls.Add(this.MountAngleZ);
            this.tabMounting.Controls.Add(this.labelForwardOrientation);
            this.tabMounting.Controls.Add(this.ForwardOrientation);
            this.tabMounting.Controls.Add(this.labelBargraphOrientation);
            this.tabMounting.Controls.Add(this.BargraphOrientation);
            this.tabMounting.Controls.Add(this.MountingStatus);
            this.tabMounting.Controls.Add(this.MountingProgress);
            this.tabMounting.Controls.Add(this.MountingCountdown);
            this.tabMounting.Location = new System.Drawing.Point(4, 22);
            this.tabMounting.Name = "tabMounting";
            this.tabMounting.Padding = new System.Windows.Forms.Padding(3);
            this.tabMounting.Size = new System.Drawing.Size(411, 263);
            this.tabMounting.TabIndex = 1;
            this.tabMounting.Text = "Mounting";
            this.tabMounting.UseVisualStyleBackColor = true;
            // 
            // labelDriver
            // 
            this.labelDriver.AutoSize = true;
            this.labelDriver.Location = new System.Drawing.Point(9, 15);
            this.labelDriver.Name = "labelDriver";
            this.labelDriver.Text = "Driver";
            // 
            // Driver
            // 
            this.Driver.Location = new System.Drawing.Point(105, 12);
            this.Driver.Name = "Driver";
            this.Driver.Size = new System.Drawing.Size(95, 20);
            this.Driver.TabIndex = 0;
            // 
            // labelDriverId
            // 
            this.labelDriverId.AutoSize = true;
            this.labelDriverId.Location = new System.Drawing.Point(9, 41);
            this.labelDriverId.Name = "labelDriverId";
            this.labelDriverId.Text = "Driver ID";
            // 
            // DriverId
            // 
            this.DriverId.Location = new System.Drawing.Point(105, 38);
            this.DriverId.Name = "DriverId";
            this.DriverId.Size = new System.Drawing.Size(95, 20);
            this.DriverId.TabIndex = 1;
            // 
            // labelVehicleId
            // 
            this.labelVehicleId.AutoSize = true;
            this.labelVehicleId.Location = new System.Drawing.Point(9, 67);
            this.labelVehicleId.Name = "labelVehicleId";
            this.labelVehicleId.Text = "Vehicle ID";
            // 
            // VehicleId
            // 
            this.VehicleId.Location = new System.Drawing.Point(105, 64);
            this.VehicleId.Name = "VehicleId";
            this.VehicleId.Size = new System.Drawing.Size(95, 20);
            this.VehicleId.TabIndex = 2;
            // 
            // labelLoggerId
            // 
            this.labelLoggerId.AutoSize = true;
            this.labelLoggerId.Location = new System.Drawing.Point(9, 93);
            this.labelLoggerId.Name = "labelLoggerId";
            this.labelLoggerId.Text = "Logger ID";
            // 
            // LoggerId
            // 
            this.LoggerId.Location = new System.Drawing.Point(105, 90);
            this.LoggerId.Name = "LoggerId";
            this.LoggerId.Size = new System.Drawing.Size(95, 20);
            this.LoggerId.TabIndex = 3;
            // 
            // labelTestplan
            // 
            this.labelTestplan.AutoSize = true;
            this.labelTestplan.Location = new System.Drawing.Point(9, 119);
            this.labelTestplan.Name = "labelTestplan";
            this.labelTestplan.Text = "Test plan";
            // 
            // Testplan
            // 
            this.Testplan.Location = new System.Drawing.Point(105, 116);
            this.Testplan.Name = "Testplan";
            this.Testplan.Size = new System.Drawing.Size(95, 20);
            this.Testplan.TabIndex = 4;
            // 
            // labelPt100SensorId
            // 
            this.labelPt100SensorId.AutoSize = true;
            this.labelPt100SensorId.Location = new System.Drawing.Point(9, 145);
            this.labelPt100SensorId.Name = "labelPt100SensorId";
            this.labelPt100SensorId.Text = "PT100 sensor ID";
            // 
            // Pt100SensorId
            // 
            this.Pt100SensorId.Location = new System.Drawing.Point(105, 142);
            this.Pt100SensorId.Name = "Pt100SensorId";
            this.Pt100SensorId.Size = new System.Drawing.Size(95, 20);
            this.Pt100SensorId.TabIndex = 5;
            // 
            // labelWiperSensorId
            // 
            this.labelWiperSensorId.AutoSize = true;
            this.labelWiperSensorId.Location = new System.Drawing.Point(9, 171);
            this.labelWiperSensorId.Name = "labelWiperSensorId";
            this.labelWiperSensorId.Text = "Wiper sensor ID";
            // 
            // WiperSensorId
            // 
            this.WiperSensorId.Location = new System.Drawing.Point(105, 168);
            this.WiperSensorId.Name = "WiperSensorId";
            this.WiperSensorId.Size = new System.Drawing.Size(95, 20);
            this.WiperSensorId.TabIndex = 6;
            // 
            // labelGLimitLateral
            // 
            this.labelGLimitLateral.AutoSize = true;
            this.labelGLimitLateral.Location = new System.Drawing.Point(214, 15);
            this.labelGLimitLateral.Name = "labelGLimitLateral";
            this.labelGLimitLateral.Text = "G limit lateral (mg)";
            // 
            // GLimitLateral
            // 
            this.GLimitLateral.Location = new System.Drawing.Point(340, 12);
            this.GLimitLateral.Name = "GLimitLateral";
            this.GLimitLateral.Size = new System.Drawing.Size(62, 20);
            this.GLimitLateral.TabIndex = 7;
            // 
            // labelGLimitLongitudinal
            // 
            this.labelGLimitLongitudinal.AutoSize = true;
            this.labelGLimitLongitudinal.Location = new System.Drawing.Point(214, 41);
            this.labelGLimitLongitudinal.Name = "labelGLimitLongitudinal";
            this.labelGLimitLongitudinal.Text = "G limit longitudinal (mg)";
            // 
            // GLimitLongitudinal
            // 
            this.GLimitLongitudinal.Location = new System.Drawing.Point(340, 38);
            this.GLimitLongitudinal.Name = "GLimitLongitudinal";
            this.GLimitLongitudinal.Size = new System.Drawing.Size(62, 20);
            this.GLimitLongitudinal.TabIndex = 8;
            // 
            // labelSpeedLimit
            // 
            this.labelSpeedLimit.AutoSize = true;
            this.labelSpeedLimit.Location = new System.Drawing.Point(214, 67);
            this.labelSpeedLimit.Name = "labelSpeedLimit";
            this.labelSpeedLimit.Text = "Speed limit (km/h)";
            // 
            // SpeedLimit
            // 
            this.SpeedLimit.Location = new System.Drawing.Point(340, 64);
            this.SpeedLimit.Name = "SpeedLimit";
            this.SpeedLimit.Size = new System.Drawing.Size(62, 20);
            this.SpeedLimit.TabIndex = 9;
            // 
            // labelWiperInterval
            // 
            this.labelWiperInterval.AutoSize = true;
            this.labelWiperInterval.Location = new System.Drawing.Point(214, 93);
            this.labelWiperInterval.Name = "labelWiperInterval";
            this.labelWiperInterval.Text = "Wiper interval (s)";
            // 
            // WiperInterval
            // 
            this.WiperInterval.Maximum = new decimal(new int[] {-1, 0, 0, 0});
            this.WiperInterval.Value = new decimal(new int[] {60, 0, 0, 0});
            this.WiperInterval.Location = new System.Drawing.Point(340, 90);
            this.WiperInterval.Name = "WiperInterval";
            this.WiperInterval.Size = new System.Drawing.Size(62, 20);
            this.WiperInterval.TabIndex = 10;
            // 
            // ResetDefaults
            // 
            this.ResetDefaults.Location = new System.Drawing.Point(214, 168);
            this.ResetDefaults.Name = "ResetDefaults";
            this.ResetDefaults.Size = new System.Drawing.Size(188, 23);
            this.ResetDefaults.TabIndex = 11;
            this.ResetDefaults.Text = "Reset DWO defaults";
            this.ResetDefaults.UseVisualStyleBackColor = true;
            // 
            // labelMountXY
            // 
            this.labelMountXY.AutoSize = true;
            this.labelMountXY.Location = new System.Drawing.Point(9, 17);
            this.labelMountXY.Name = "labelMountXY";
            this.labelMountXY.Text = "Level XY";
            // 
            // MountXYCalibrate
            // 
            this.MountXYCalibrate.Location = new System.Drawing.Point(80, 12);
            this.MountXYCalibrate.Name = "MountXYCalibrate";
            this.MountXYCalibrate.Size = new System.Drawing.Size(75, 23);
            this.MountXYCalibrate.TabIndex = 0;
            this.MountXYCalibrate.Text = "Calibrate";
            this.MountXYCalibrate.UseVisualStyleBackColor = true;
            // 
            // MountXYVerify
            // 
            this.MountXYVerify.Location = new System.Drawing.Point(160, 12);
            this.MountXYVerify.Name = "MountXYVerify";
            this.MountXYVerify.Size = new System.Drawing.Size(75, 23);
            this.MountXYVerify.TabIndex = 1;
            this.MountXYVerify.Text = "Verify";
            this.MountXYVerify.UseVisualStyleBackColor = true;
            // 
            // labelMountZTilt
            // 
            this.labelMountZTilt.AutoSize = true;
            this.labelMountZTilt.Location = new System.Drawing.Point(9, 45);
            this.labelMountZTilt.Name = "labelMountZTilt";
            this.labelMountZTilt.Text = "Z tilt";
            // 
            // MountZTiltCalibrate
            // 
            this.MountZTiltCalibrate.Location = new System.Drawing.Point(80, 40);
            this.MountZTiltCalibrate.Name = "MountZTiltCalibrate";
            this.MountZTiltCalibrate.Size = new System.Drawing.Size(75, 23);
            this.MountZTiltCalibrate.TabIndex = 2;
            this.MountZTiltCalibrate.Text = "Calibrate";
            this.MountZTiltCalibrate.UseVisualStyleBackColor = true;
            // 
            // MountZTiltVerify
            // 
            this.MountZTiltVerify.Location = new System.Drawing.Point(160, 40);
            this.MountZTiltVerify.Name = "MountZTiltVerify";
            this.MountZTiltVerify.Size = new System.Drawing.Size(75, 23);
            this.MountZTiltVerify.TabIndex = 3;
            this.MountZTiltVerify.Text = "Verify";
            this.MountZTiltVerify.UseVisualStyleBackColor = true;
            // 
            // labelMountZDrive
            // 
            this.labelMountZDrive.AutoSize = true;
            this.labelMountZDrive.Location = new System.Drawing.Point(9, 73);
            this.labelMountZDrive.Name = "labelMountZDrive";
            this.labelMountZDrive.Text = "Z drive-in";
            // 
            // MountZDriveCalibrate
            // 
            this.MountZDriveCalibrate.Location = new System.Drawing.Point(80, 68);
            this.MountZDriveCalibrate.Name = "MountZDriveCalibrate";
            this.MountZDriveCalibrate.Size = new System.Drawing.Size(75, 23);
            this.MountZDriveCalibrate.TabIndex = 4;
            this.MountZDriveCalibrate.Text = "Calibrate";
            this.MountZDriveCalibrate.UseVisualStyleBackColor = true;
            // 
            // MountZDriveVerify
            // 
            this.MountZDriveVerify.Location = new System.Drawing.Point(160, 68);
            this.MountZDriveVerify.Name = "MountZDriveVerify";
            this.MountZDriveVerify.Size = new System.Drawing.Size(75, 23);
            this.MountZDriveVerify.TabIndex = 5;
            this.MountZDriveVerify.Text = "Verify";
            this.MountZDriveVerify.UseVisualStyleBackColor = true;
            // 
            // labelMountAngleX
            // 
            this.labelMountAngleX.AutoSize = true;
            this.labelMountAngleX.Location = new System.Drawing.Point(262, 16);
            this.labelMountAngleX.Name = "labelMountAngleX";
            this.labelMountAngleX.Text = "X angle (°)";
            // 
            // MountAngleX
            // 
            this.MountAngleX.Location = new System.Drawing.Point(332, 13);
            this.MountAngleX.Name = "MountAngleX";
            this.MountAngleX.Size = new System.Drawing.Size(70, 20);
            this.MountAngleX.TabIndex = 6;
            // 
            // labelMountAngleY
            // 
            this.labelMountAngleY.AutoSize = true;
            this.labelMountAngleY.Location = new System.Drawing.Point(262, 44);
            this.labelMountAngleY.Name = "labelMountAngleY";
            this.labelMountAngleY.Text = "Y angle (°)";
            // 
            // MountAngleY
            // 
            this.MountAngleY.Location = new System.Drawing.Point(332, 41);
            this.MountAngleY.Name = "MountAngleY";
            this.MountAngleY.Size = new System.Drawing.Size(70, 20);
            this.MountAngleY.TabIndex = 7;
            // 
            // labelMountAngleZ
            // 
            this.labelMountAngleZ.AutoSize = true;
            this.labelMountAngleZ.Location = new System.Drawing.Point(262, 72);
            this.labelMountAngleZ.Name = "labelMountAngleZ";
            this.labelMountAngleZ.Text = "Z angle (°)";
            // 
            // MountAngleZ
            // 
            this.MountAngleZ.Location = new System.Drawing.Point(332, 69);
            this.MountAngleZ.Name = "MountAngleZ";
            this.MountAngleZ.Size = new System.Drawing.Size(70, 20);
            this.MountAngleZ.TabIndex = 8;
            // 
            // labelForwardOrientation
            // 
            this.labelForwardOrientation.AutoSize = true;
            this.labelForwardOrientation.Location = new System.Drawing.Point(9, 104);
            this.labelForwardOrientation.Name = "labelForwardOrientation";
            this.labelForwardOrientation.Text = "Forward axis";
            // 
            // ForwardOrientation
            // 
            this.ForwardOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ForwardOrientation.Items.AddRange(new object[] {"+X", "-X", "+Y", "-Y"});
            this.ForwardOrientation.Location = new System.Drawing.Point(80, 101);
            this.ForwardOrientation.Name = "ForwardOrientation";
            this.ForwardOrientation.Size = new System.Drawing.Size(75, 21);
            this.ForwardOrientation.TabIndex = 9;
            // 
            // labelBargraphOrientation
            // 
            this.labelBargraphOrientation.AutoSize = true;
            this.labelBargraphOrientation.Location = new System.Drawing.Point(180, 104);
            this.labelBargraphOrientation.Name = "labelBargraphOrientation";
            this.labelBargraphOrientation.Text = "Bargraph axis";
            // 
            // BargraphOrientation
            // 
            this.BargraphOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BargraphOrientation.Items.AddRange(new object[] {"+X", "-X", "+Y", "-Y"});
            this.BargraphOrientation.Location = new System.Drawing.Point(262, 101);
            this.BargraphOrientation.Name = "BargraphOrientation";
            this.BargraphOrientation.Size = new System.Drawing.Size(75, 21);
            this.BargraphOrientation.TabIndex = 10;
            // 
            // MountingStatus
            // 
            this.MountingStatus.Location = new System.Drawing.Point(9, 136);
            this.MountingStatus.Name = "MountingStatus";
            this.MountingStatus.Size = new System.Drawing.Size(393, 52);
            this.MountingStatus.Text = "";
            // 
            // MountingProgress
            // 
            this.MountingProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.MountingProgress.Visible = false;
            this.MountingProgress.Location = new System.Drawing.Point(9, 196);
            this.MountingProgress.Name = "MountingProgress";
            this.MountingProgress.Size = new System.Drawing.Size(300, 16);
            // 
            // MountingCountdown
            // 
            this.MountingCountdown.Visible = false;
            this.MountingCountdown.AutoSize = true;
            this.MountingCountdown.Location = new System.Drawing.Point(320, 197);
            this.MountingCountdown.Name = "MountingCountdown";
            this.MountingCountdown.Text = "";
            // 
            // Panel_DWO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.titleLabel);
            this.Name = "Panel_DWO";
            this.Size = new System.Drawing.Size(455, 350);
            ((System.ComponentModel.ISupportInitialize)(this.WiperInterval)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.tabMounting.ResumeLayout(false);
            this.tabMounting.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.TabPage tabMounting;
        private System.Windows.Forms.Label labelDriver;
        public System.Windows.Forms.TextBox Driver;
        private System.Windows.Forms.Label labelDriverId;
        public System.Windows.Forms.TextBox DriverId;
        private System.Windows.Forms.Label labelVehicleId;
        public System.Windows.Forms.TextBox VehicleId;
        private System.Windows.Forms.Label labelLoggerId;
        public System.Windows.Forms.TextBox LoggerId;
        private System.Windows.Forms.Label labelTestplan;
        public System.Windows.Forms.TextBox Testplan;
        private System.Windows.Forms.Label labelPt100SensorId;
        public System.Windows.Forms.TextBox Pt100SensorId;
        private System.Windows.Forms.Label labelWiperSensorId;
        public System.Windows.Forms.TextBox WiperSensorId;
        private System.Windows.Forms.Label labelGLimitLateral;
        public System.Windows.Forms.TextBox GLimitLateral;
        private System.Windows.Forms.Label labelGLimitLongitudinal;
        public System.Windows.Forms.TextBox GLimitLongitudinal;
        private System.Windows.Forms.Label labelSpeedLimit;
        public System.Windows.Forms.TextBox SpeedLimit;
        private System.Windows.Forms.Label labelWiperInterval;
        public System.Windows.Forms.NumericUpDown WiperInterval;
        public System.Windows.Forms.Button ResetDefaults;
        private System.Windows.Forms.Label labelMountXY;
        public System.Windows.Forms.Button MountXYCalibrate;
        public System.Windows.Forms.Button MountXYVerify;
        private System.Windows.Forms.Label labelMountZTilt;
        public System.Windows.Forms.Button MountZTiltCalibrate;
        public System.Windows.Forms.Button MountZTiltVerify;
        private System.Windows.Forms.Label labelMountZDrive;
        public System.Windows.Forms.Button MountZDriveCalibrate;
        public System.Windows.Forms.Button MountZDriveVerify;
        private System.Windows.Forms.Label labelMountAngleX;
        public System.Windows.Forms.TextBox MountAngleX;
        private System.Windows.Forms.Label labelMountAngleY;
        public System.Windows.Forms.TextBox MountAngleY;
        private System.Windows.Forms.Label labelMountAngleZ;
        public System.Windows.Forms.TextBox MountAngleZ;
        private System.Windows.Forms.Label labelForwardOrientation;
        public System.Windows.Forms.ComboBox ForwardOrientation;
        private System.Windows.Forms.Label labelBargraphOrientation;
        public System.Windows.Forms.ComboBox BargraphOrientation;
        public System.Windows.Forms.Label MountingStatus;
        public System.Windows.Forms.ProgressBar MountingProgress;
        public System.Windows.Forms.Label MountingCountdown;
    }
}
