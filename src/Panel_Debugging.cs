/*
 * Presents a tabbed panel of firmware log-level drop-downs, debug-output and loopback check boxes,
 * and reset controls. Combo boxes are exposed directly, and check boxes through boolean
 * properties. The panel does no device I/O: its buttons only raise events, and the owner replies
 * through SetResetDiagnostics and controls editing through SetConfigurationAccess.
 * InitializeComponent must run before the constructor's default changes, since every control field
 * is null until it creates them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_Debugging : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public Label label1;
        private Label label2;
        public ComboBox LogRS232;
        private Label label3;
        public ComboBox LogI2C;
        private Label label4;
        private Label label5;
        private Label label6;
        public ComboBox LogDAST;
        private Label label7;
        public ComboBox LogMaster;
        private Label label8;
        public ComboBox LogFWUpdate;
        private Label label9;
        public ComboBox LogBuffer;
        private Label label10;
        public ComboBox LogSerialConsole;
        private Label label11;
        public ComboBox comboBox1;
        private Label label12;
        public ComboBox LogThread3;
        private Label label13;
        public ComboBox LogConfiguration;
        private Label label14;
        private Label label15;
        public ComboBox LogLED;
        private Label label16;
        public ComboBox LogAWSMQTT;
        private Label label17;
        public ComboBox LogMQTT;
        private Label label18;
        public ComboBox LogWiFiMgmt;
        private Label label19;
        public ComboBox LogHTTPs;
        private Label label20;
        public ComboBox LogTransportBase;
        private Label label21;
        public ComboBox LogESPTLS;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private Label label22;
        private Label label24;
        public ComboBox LogSFTP;
        public CheckBox FirmwareMasterMode;
        public ComboBox LogRTC;
        private Label label23;
        private TabPage tabPage5;
        private Label label25;
        private CheckBox dbgUSBserial;
        private CheckBox checkBox1;
        private CheckBox dbgWifi;
        private CheckBox dbgfile;
        private Label label26;
        private CheckBox LoopbackRS1;
        private CheckBox LoopbackRS2;
        public ComboBox LogSPI;
        private Label label27;
        private TabPage ResetTab;
        private Button ReadResetDiagnostics;
        private Label ResetDiagnosticsText;
        private Button SoftwareRestart;

        /// <summary>
        /// Raised with no data when the restart button is clicked. The handler must do the restart;
        /// with no subscriber the click does nothing.
        /// </summary>
        public event EventHandler SoftwareRestartRequested;
        public event EventHandler ResetDiagnosticsReadRequested;

        /// <summary>
        /// The restart button is set here because the recursive walk only changes combo boxes and
        /// check boxes. Labels and the diagnostics-read button stay as they are.
        /// </summary>
        public void SetConfigurationAccess(bool enabled)
        {
            SetConfigurationAccess(Controls, enabled);
            SoftwareRestart.Enabled = enabled;
        }

        /// <summary>
        /// Recurses because the inputs sit two levels down, inside tabControl1 and then a TabPage.
        /// Containers are entered whatever their own type, so checking only the top level would
        /// change nothing.
        /// </summary>
        private static void SetConfigurationAccess(Control.ControlCollection controls, bool enabled)
        {
            foreach (Control control in controls)
            {
                if (control is ComboBox || control is CheckBox)
                {
                    control.Enabled = enabled;
                }

                if (control.HasChildren)
                {
                    SetConfigurationAccess(control.Controls, enabled);
                }
            }
        }

        private void ReadResetDiagnostics_Click(object sender, EventArgs e)
        {
            ResetDiagnosticsReadRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disables the read button while busy is true. A caller can pass true when a read starts
        /// and false when it ends, which blocks repeat requests in between.
        /// </summary>
        public void SetResetDiagnostics(string text, bool busy = false)
        {
            ResetDiagnosticsText.Text = text;
            ReadResetDiagnostics.Enabled = !busy;
        }

        private void SoftwareRestart_Click(object sender, EventArgs e)
        {
            SoftwareRestartRequested?.Invoke(this, EventArgs.Empty);
        }

        public Panel_Debugging()
        {
            InitializeComponent();
            // Index 1 picks ERROR from LogSPI's list, so SPI starts at a different level from the
            // other drop-downs.
            LogSPI.SelectedIndex = 1;
            dbgUSBserial.Checked = true;
            // Both boxes are created disabled in InitializeComponent, and this overrides that;
            // SetConfigurationAccess(false) can disable them again.
            dbgWifi.Enabled = true;
            checkBox1.Enabled = true;
        }
        public bool DebugUsbSerialEnabled
        {
            get => dbgUSBserial.Checked;
            set => dbgUSBserial.Checked = value;
        }

        public bool DebugFileStorageEnabled
        {
            get => dbgfile.Checked;
            set => dbgfile.Checked = value;
        }

        public bool DebugWifiEnabled
        {
            get => dbgWifi.Checked;
            set => dbgWifi.Checked = value;
        }

        public bool DebugBluetoothEnabled
        {
            get => checkBox1.Checked;
            set => checkBox1.Checked = value;
        }

        public bool Rs232Loopback1Enabled
        {
            get => LoopbackRS1.Checked;
            set => LoopbackRS1.Checked = value;
        }

        public bool Rs232Loopback2Enabled
        {
            get => LoopbackRS2.Checked;
            set => LoopbackRS2.Checked = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of tabControl1.Controls.Add sets the tab order, and SelectedIndex 0 shows the
        /// Reset tab first. LogRS232 lists levels only up to VERBOSE, while every other drop-down
        /// also offers MAX.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            label2 = new Label();
            LogRS232 = new ComboBox();
            label3 = new Label();
            LogI2C = new ComboBox();
            label4 = new Label();
            label5 = new Label();
            label6 = new Label();
            LogDAST = new ComboBox();
            label7 = new Label();
            LogMaster = new ComboBox();
            label8 = new Label();
            LogFWUpdate = new ComboBox();
            label9 = new Label();
            LogBuffer = new ComboBox();
            label10 = new Label();
            LogSerialConsole = new ComboBox();
            label11 = new Label();
            comboBox1 = new ComboBox();
            label12 = new Label();
            LogThread3 = new ComboBox();
            label13 = new Label();
            LogConfiguration = new ComboBox();
            label14 = new Label();
            label15 = new Label();
            LogLED = new ComboBox();
            label16 = new Label();
            LogAWSMQTT = new ComboBox();
            label17 = new Label();
            LogMQTT = new ComboBox();
            label18 = new Label();
            LogWiFiMgmt = new ComboBox();
            label19 = new Label();
            LogHTTPs = new ComboBox();
            label20 = new Label();
            LogTransportBase = new ComboBox();
            label21 = new Label();
            LogESPTLS = new ComboBox();
            tabControl1 = new TabControl();
            ResetTab = new TabPage();
            ReadResetDiagnostics = new Button();
            ResetDiagnosticsText = new Label();
            SoftwareRestart = new Button();
            tabPage5 = new TabPage();
            checkBox1 = new CheckBox();
            dbgWifi = new CheckBox();
            dbgfile = new CheckBox();
            label25 = new Label();
            dbgUSBserial = new CheckBox();
            tabPage1 = new TabPage();
            LoopbackRS2 = new CheckBox();
            label26 = new Label();
            LoopbackRS1 = new CheckBox();
            tabPage2 = new TabPage();
            label24 = new Label();
            LogSFTP = new ComboBox();
            tabPage3 = new TabPage();
            FirmwareMasterMode = new CheckBox();
            tabPage4 = new TabPage();
            LogRTC = new ComboBox();
            label23 = new Label();
            label22 = new Label();
            LogSPI = new ComboBox();
            label27 = new Label();
            tabControl1.SuspendLayout();
            ResetTab.SuspendLayout();
            tabPage5.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(15, 0);
            label1.Name = "label1";
            label1.Size = new Size(87, 20);
            label1.TabIndex = 12;
            label1.Text = "Debugging";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(6, 36);
            label2.Name = "label2";
            label2.Size = new Size(40, 13);
            label2.TabIndex = 16;
            label2.Text = "RS232";
            // 
            // LogRS232
            // 
            LogRS232.FormattingEnabled = true;
            LogRS232.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE" });
            LogRS232.Location = new Point(76, 31);
            LogRS232.Name = "LogRS232";
            LogRS232.Size = new Size(70, 21);
            LogRS232.TabIndex = 15;
            LogRS232.Text = "NONE";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(16, 70);
            label3.Name = "label3";
            label3.Size = new Size(23, 13);
            label3.TabIndex = 18;
            label3.Text = "I2C";
            // 
            // LogI2C
            // 
            LogI2C.FormattingEnabled = true;
            LogI2C.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogI2C.Location = new Point(86, 65);
            LogI2C.Name = "LogI2C";
            LogI2C.Size = new Size(70, 21);
            LogI2C.TabIndex = 17;
            LogI2C.Text = "NONE";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label4.Location = new Point(6, 10);
            label4.Name = "label4";
            label4.Size = new Size(132, 13);
            label4.TabIndex = 19;
            label4.Text = "Digital data interfaces";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label5.Location = new Point(7, 18);
            label5.Name = "label5";
            label5.Size = new Size(106, 13);
            label5.TabIndex = 20;
            label5.Text = "System Functions";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(7, 77);
            label6.Name = "label6";
            label6.Size = new Size(36, 13);
            label6.TabIndex = 22;
            label6.Text = "DAST";
            // 
            // LogDAST
            // 
            LogDAST.FormattingEnabled = true;
            LogDAST.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogDAST.Location = new Point(77, 72);
            LogDAST.Name = "LogDAST";
            LogDAST.Size = new Size(70, 21);
            LogDAST.TabIndex = 21;
            LogDAST.Text = "NONE";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(7, 168);
            label7.Name = "label7";
            label7.Size = new Size(39, 13);
            label7.TabIndex = 24;
            label7.Text = "Master";
            // 
            // LogMaster
            // 
            LogMaster.FormattingEnabled = true;
            LogMaster.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogMaster.Location = new Point(77, 163);
            LogMaster.Name = "LogMaster";
            LogMaster.Size = new Size(70, 21);
            LogMaster.TabIndex = 23;
            LogMaster.Text = "NONE";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(170, 48);
            label8.Name = "label8";
            label8.Size = new Size(62, 13);
            label8.TabIndex = 26;
            label8.Text = "FW Update";
            // 
            // LogFWUpdate
            // 
            LogFWUpdate.FormattingEnabled = true;
            LogFWUpdate.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogFWUpdate.Location = new Point(240, 43);
            LogFWUpdate.Name = "LogFWUpdate";
            LogFWUpdate.Size = new Size(70, 21);
            LogFWUpdate.TabIndex = 25;
            LogFWUpdate.Text = "NONE";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(170, 102);
            label9.Name = "label9";
            label9.Size = new Size(35, 13);
            label9.TabIndex = 28;
            label9.Text = "Buffer";
            // 
            // LogBuffer
            // 
            LogBuffer.FormattingEnabled = true;
            LogBuffer.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogBuffer.Location = new Point(240, 97);
            LogBuffer.Name = "LogBuffer";
            LogBuffer.Size = new Size(70, 21);
            LogBuffer.TabIndex = 27;
            LogBuffer.Text = "NONE";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(170, 75);
            label10.Name = "label10";
            label10.Size = new Size(58, 13);
            label10.TabIndex = 30;
            label10.Text = "Serial Con.";
            // 
            // LogSerialConsole
            // 
            LogSerialConsole.FormattingEnabled = true;
            LogSerialConsole.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogSerialConsole.Location = new Point(240, 70);
            LogSerialConsole.Name = "LogSerialConsole";
            LogSerialConsole.Size = new Size(70, 21);
            LogSerialConsole.TabIndex = 29;
            LogSerialConsole.Text = "NONE";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(6, 63);
            label11.Name = "label11";
            label11.Size = new Size(49, 13);
            label11.TabIndex = 32;
            label11.Text = "SPI CAN";
            // 
            // comboBox1
            // 
            comboBox1.FormattingEnabled = true;
            comboBox1.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            comboBox1.Location = new Point(76, 58);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(70, 21);
            comboBox1.TabIndex = 31;
            comboBox1.Text = "NONE";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(7, 141);
            label12.Name = "label12";
            label12.Size = new Size(47, 13);
            label12.TabIndex = 34;
            label12.Text = "Thread3";
            // 
            // LogThread3
            // 
            LogThread3.FormattingEnabled = true;
            LogThread3.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogThread3.Location = new Point(77, 136);
            LogThread3.Name = "LogThread3";
            LogThread3.Size = new Size(70, 21);
            LogThread3.TabIndex = 33;
            LogThread3.Text = "NONE";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new Point(7, 105);
            label13.Name = "label13";
            label13.Size = new Size(69, 13);
            label13.TabIndex = 36;
            label13.Text = "Configuration";
            // 
            // LogConfiguration
            // 
            LogConfiguration.FormattingEnabled = true;
            LogConfiguration.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogConfiguration.Location = new Point(77, 100);
            LogConfiguration.Name = "LogConfiguration";
            LogConfiguration.Size = new Size(70, 21);
            LogConfiguration.TabIndex = 35;
            LogConfiguration.Text = "NONE";
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label14.Location = new Point(16, 19);
            label14.Name = "label14";
            label14.Size = new Size(119, 13);
            label14.TabIndex = 37;
            label14.Text = "High Level Protocol";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new Point(16, 43);
            label15.Name = "label15";
            label15.Size = new Size(33, 13);
            label15.TabIndex = 39;
            label15.Text = "LEDs";
            // 
            // LogLED
            // 
            LogLED.FormattingEnabled = true;
            LogLED.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogLED.Location = new Point(86, 38);
            LogLED.Name = "LogLED";
            LogLED.Size = new Size(70, 21);
            LogLED.TabIndex = 38;
            LogLED.Text = "NONE";
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new Point(16, 48);
            label16.Name = "label16";
            label16.Size = new Size(66, 13);
            label16.TabIndex = 41;
            label16.Text = "AWS MQTT";
            // 
            // LogAWSMQTT
            // 
            LogAWSMQTT.FormattingEnabled = true;
            LogAWSMQTT.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogAWSMQTT.Location = new Point(86, 43);
            LogAWSMQTT.Name = "LogAWSMQTT";
            LogAWSMQTT.Size = new Size(70, 21);
            LogAWSMQTT.TabIndex = 40;
            LogAWSMQTT.Text = "NONE";
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new Point(16, 75);
            label17.Name = "label17";
            label17.Size = new Size(38, 13);
            label17.TabIndex = 43;
            label17.Text = "MQTT";
            // 
            // LogMQTT
            // 
            LogMQTT.FormattingEnabled = true;
            LogMQTT.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogMQTT.Location = new Point(86, 70);
            LogMQTT.Name = "LogMQTT";
            LogMQTT.Size = new Size(70, 21);
            LogMQTT.TabIndex = 42;
            LogMQTT.Text = "NONE";
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new Point(7, 46);
            label18.Name = "label18";
            label18.Size = new Size(57, 13);
            label18.TabIndex = 45;
            label18.Text = "WiFi Mgmt";
            // 
            // LogWiFiMgmt
            // 
            LogWiFiMgmt.FormattingEnabled = true;
            LogWiFiMgmt.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogWiFiMgmt.Location = new Point(77, 43);
            LogWiFiMgmt.Name = "LogWiFiMgmt";
            LogWiFiMgmt.Size = new Size(70, 21);
            LogWiFiMgmt.TabIndex = 44;
            LogWiFiMgmt.Text = "NONE";
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new Point(16, 102);
            label19.Name = "label19";
            label19.Size = new Size(41, 13);
            label19.TabIndex = 47;
            label19.Text = "HTTPs";
            // 
            // LogHTTPs
            // 
            LogHTTPs.FormattingEnabled = true;
            LogHTTPs.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogHTTPs.Location = new Point(86, 99);
            LogHTTPs.Name = "LogHTTPs";
            LogHTTPs.Size = new Size(70, 21);
            LogHTTPs.TabIndex = 46;
            LogHTTPs.Text = "NONE";
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new Point(17, 197);
            label20.Name = "label20";
            label20.Size = new Size(65, 13);
            label20.TabIndex = 49;
            label20.Text = "Transport B.";
            // 
            // LogTransportBase
            // 
            LogTransportBase.FormattingEnabled = true;
            LogTransportBase.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogTransportBase.Location = new Point(87, 192);
            LogTransportBase.Name = "LogTransportBase";
            LogTransportBase.Size = new Size(70, 21);
            LogTransportBase.TabIndex = 48;
            LogTransportBase.Text = "NONE";
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new Point(16, 167);
            label21.Name = "label21";
            label21.Size = new Size(51, 13);
            label21.TabIndex = 51;
            label21.Text = "ESP TLS";
            // 
            // LogESPTLS
            // 
            LogESPTLS.FormattingEnabled = true;
            LogESPTLS.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogESPTLS.Location = new Point(86, 162);
            LogESPTLS.Name = "LogESPTLS";
            LogESPTLS.Size = new Size(70, 21);
            LogESPTLS.TabIndex = 50;
            LogESPTLS.Text = "NONE";
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(ResetTab);
            tabControl1.Controls.Add(tabPage5);
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.Controls.Add(tabPage4);
            tabControl1.Location = new Point(15, 35);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(432, 296);
            tabControl1.TabIndex = 54;
            // 
            // ResetTab
            // 
            ResetTab.Controls.Add(SoftwareRestart);
            ResetTab.Controls.Add(ReadResetDiagnostics);
            ResetTab.Controls.Add(ResetDiagnosticsText);
            ResetTab.Location = new Point(4, 22);
            ResetTab.Name = "ResetTab";
            ResetTab.Padding = new Padding(3);
            ResetTab.Size = new Size(424, 270);
            ResetTab.TabIndex = 5;
            ResetTab.Text = "Reset";
            ResetTab.UseVisualStyleBackColor = true;
            //
            // SoftwareRestart
            //
            SoftwareRestart.Location = new Point(16, 16);
            SoftwareRestart.Name = "SoftwareRestart";
            SoftwareRestart.Size = new Size(147, 23);
            SoftwareRestart.TabIndex = 0;
            SoftwareRestart.Text = "Reboot System (SW)";
            SoftwareRestart.UseVisualStyleBackColor = true;
            SoftwareRestart.Click += SoftwareRestart_Click;
            // 
            // ReadResetDiagnostics
            // 
            ReadResetDiagnostics.Location = new Point(16, 55);
            ReadResetDiagnostics.Name = "ReadResetDiagnostics";
            ReadResetDiagnostics.AutoSize = true;
            ReadResetDiagnostics.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ReadResetDiagnostics.TabIndex = 1;
            ReadResetDiagnostics.Text = "Read reset diagnostics";
            ReadResetDiagnostics.UseVisualStyleBackColor = true;
            ReadResetDiagnostics.Click += ReadResetDiagnostics_Click;
            //
            // ResetDiagnosticsText
            //
            ResetDiagnosticsText.Location = new Point(16, 92);
            ResetDiagnosticsText.Name = "ResetDiagnosticsText";
            ResetDiagnosticsText.Size = new Size(390, 150);
            ResetDiagnosticsText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ResetDiagnosticsText.TabIndex = 2;
            ResetDiagnosticsText.Text = "Reset diagnostics have not been read.";
            //
            // tabPage5
            // 
            tabPage5.Controls.Add(checkBox1);
            tabPage5.Controls.Add(dbgWifi);
            tabPage5.Controls.Add(dbgfile);
            tabPage5.Controls.Add(label25);
            tabPage5.Controls.Add(dbgUSBserial);
            tabPage5.Location = new Point(4, 22);
            tabPage5.Name = "tabPage5";
            tabPage5.Padding = new Padding(3);
            tabPage5.Size = new Size(424, 270);
            tabPage5.TabIndex = 4;
            tabPage5.Text = "Output";
            tabPage5.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Enabled = false;
            checkBox1.Location = new Point(23, 113);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(203, 17);
            checkBox1.TabIndex = 23;
            checkBox1.Text = "Wireless serial (Bluetooth connection)";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // dbgWifi
            // 
            dbgWifi.AutoSize = true;
            dbgWifi.Enabled = false;
            dbgWifi.Location = new Point(23, 90);
            dbgWifi.Name = "dbgWifi";
            dbgWifi.Size = new Size(178, 17);
            dbgWifi.TabIndex = 22;
            dbgWifi.Text = "Wireless UDP (WiFi connection)";
            dbgWifi.UseVisualStyleBackColor = true;
            // 
            // dbgfile
            // 
            dbgfile.AutoSize = true;
            dbgfile.Location = new Point(23, 67);
            dbgfile.Name = "dbgfile";
            dbgfile.Size = new Size(175, 17);
            dbgfile.TabIndex = 21;
            dbgfile.Text = "File storage (USB memory stick)";
            dbgfile.UseVisualStyleBackColor = true;
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label25.Location = new Point(6, 17);
            label25.Name = "label25";
            label25.Size = new Size(111, 13);
            label25.TabIndex = 20;
            label25.Text = "Output debug to ..";
            // 
            // dbgUSBserial
            // 
            dbgUSBserial.AutoSize = true;
            dbgUSBserial.Location = new Point(23, 44);
            dbgUSBserial.Name = "dbgUSBserial";
            dbgUSBserial.Size = new Size(236, 17);
            dbgUSBserial.TabIndex = 0;
            dbgUSBserial.Text = "PC companion software (USB serial console)";
            dbgUSBserial.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(LoopbackRS2);
            tabPage1.Controls.Add(label26);
            tabPage1.Controls.Add(LoopbackRS1);
            tabPage1.Controls.Add(label2);
            tabPage1.Controls.Add(LogRS232);
            tabPage1.Controls.Add(comboBox1);
            tabPage1.Controls.Add(label11);
            tabPage1.Controls.Add(label4);
            tabPage1.Location = new Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(424, 270);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Data Interface";
            tabPage1.UseVisualStyleBackColor = true;
            //
            // LoopbackRS2
            //
            LoopbackRS2.AutoSize = true;
            LoopbackRS2.Location = new Point(304, 32);
            LoopbackRS2.Name = "LoopbackRS2";
            LoopbackRS2.Size = new Size(74, 17);
            LoopbackRS2.TabIndex = 35;
            LoopbackRS2.Text = "RS232 - 2";
            LoopbackRS2.UseVisualStyleBackColor = true;
            //
            // label26
            //
            label26.AutoSize = true;
            label26.Location = new Point(163, 34);
            label26.Name = "label26";
            label26.Size = new Size(55, 13);
            label26.TabIndex = 34;
            label26.Text = "Loopback";
            //
            // LoopbackRS1
            //
            LoopbackRS1.AutoSize = true;
            LoopbackRS1.Location = new Point(224, 33);
            LoopbackRS1.Name = "LoopbackRS1";
            LoopbackRS1.Size = new Size(74, 17);
            LoopbackRS1.TabIndex = 33;
            LoopbackRS1.Text = "RS232 - 1";
            LoopbackRS1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(label24);
            tabPage2.Controls.Add(LogSFTP);
            tabPage2.Controls.Add(label14);
            tabPage2.Controls.Add(label20);
            tabPage2.Controls.Add(LogTransportBase);
            tabPage2.Controls.Add(label21);
            tabPage2.Controls.Add(LogESPTLS);
            tabPage2.Controls.Add(label16);
            tabPage2.Controls.Add(LogAWSMQTT);
            tabPage2.Controls.Add(label17);
            tabPage2.Controls.Add(LogMQTT);
            tabPage2.Controls.Add(label19);
            tabPage2.Controls.Add(LogHTTPs);
            tabPage2.Location = new Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(424, 270);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Protocols";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new Point(16, 129);
            label24.Name = "label24";
            label24.Size = new Size(57, 13);
            label24.TabIndex = 53;
            label24.Text = "sFTP/FTP";
            // 
            // LogSFTP
            // 
            LogSFTP.FormattingEnabled = true;
            LogSFTP.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogSFTP.Location = new Point(86, 126);
            LogSFTP.Name = "LogSFTP";
            LogSFTP.Size = new Size(70, 21);
            LogSFTP.TabIndex = 52;
            LogSFTP.Text = "NONE";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(FirmwareMasterMode);
            tabPage3.Controls.Add(label5);
            tabPage3.Controls.Add(label7);
            tabPage3.Controls.Add(label18);
            tabPage3.Controls.Add(LogMaster);
            tabPage3.Controls.Add(LogWiFiMgmt);
            tabPage3.Controls.Add(label9);
            tabPage3.Controls.Add(label10);
            tabPage3.Controls.Add(LogBuffer);
            tabPage3.Controls.Add(LogSerialConsole);
            tabPage3.Controls.Add(label12);
            tabPage3.Controls.Add(label13);
            tabPage3.Controls.Add(LogThread3);
            tabPage3.Controls.Add(LogConfiguration);
            tabPage3.Controls.Add(LogDAST);
            tabPage3.Controls.Add(label6);
            tabPage3.Controls.Add(label8);
            tabPage3.Controls.Add(LogFWUpdate);
            tabPage3.Location = new Point(4, 22);
            tabPage3.Name = "tabPage3";
            tabPage3.Size = new Size(424, 270);
            tabPage3.TabIndex = 2;
            tabPage3.Text = "System";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // FirmwareMasterMode
            // 
            FirmwareMasterMode.AutoSize = true;
            FirmwareMasterMode.Location = new Point(173, 167);
            FirmwareMasterMode.Name = "FirmwareMasterMode";
            FirmwareMasterMode.Size = new Size(164, 17);
            FirmwareMasterMode.TabIndex = 37;
            FirmwareMasterMode.Text = "Enable firmware master mode";
            FirmwareMasterMode.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(LogSPI);
            tabPage4.Controls.Add(label27);
            tabPage4.Controls.Add(LogRTC);
            tabPage4.Controls.Add(label23);
            tabPage4.Controls.Add(label22);
            tabPage4.Controls.Add(LogLED);
            tabPage4.Controls.Add(LogI2C);
            tabPage4.Controls.Add(label3);
            tabPage4.Controls.Add(label15);
            tabPage4.Location = new Point(4, 22);
            tabPage4.Name = "tabPage4";
            tabPage4.Size = new Size(424, 270);
            tabPage4.TabIndex = 3;
            tabPage4.Text = "System HW";
            tabPage4.UseVisualStyleBackColor = true;
            //
            // LogRTC
            //
            LogRTC.FormattingEnabled = true;
            LogRTC.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogRTC.Location = new Point(86, 92);
            LogRTC.Name = "LogRTC";
            LogRTC.Size = new Size(70, 21);
            LogRTC.TabIndex = 56;
            LogRTC.Text = "NONE";
            //
            // label23
            //
            label23.AutoSize = true;
            label23.Location = new Point(16, 97);
            label23.Name = "label23";
            label23.Size = new Size(29, 13);
            label23.TabIndex = 57;
            label23.Text = "RTC";
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label22.Location = new Point(16, 15);
            label22.Name = "label22";
            label22.Size = new Size(105, 13);
            label22.TabIndex = 55;
            label22.Text = "System Hardware";
            //
            // LogSPI
            //
            LogSPI.FormattingEnabled = true;
            LogSPI.Items.AddRange(new object[] { "NONE", "ERROR", "WARN", "INFO", "DEBUG", "VERBOSE", "MAX" });
            LogSPI.Location = new Point(86, 119);
            LogSPI.Name = "LogSPI";
            LogSPI.Size = new Size(70, 21);
            LogSPI.TabIndex = 58;
            LogSPI.Text = "NONE";
            //
            // label27
            //
            label27.AutoSize = true;
            label27.Location = new Point(16, 124);
            label27.Name = "label27";
            label27.Size = new Size(24, 13);
            label27.TabIndex = 59;
            label27.Text = "SPI";
            // 
            // Panel_Debugging
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl1);
            Controls.Add(label1);
            Name = "Panel_Debugging";
            Size = new Size(485, 383);
            tabControl1.ResumeLayout(false);
            ResetTab.ResumeLayout(false);
            tabPage5.ResumeLayout(false);
            tabPage5.PerformLayout();
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tabPage3.ResumeLayout(false);
            tabPage3.PerformLayout();
            tabPage4.ResumeLayout(false);
            tabPage4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }


}
