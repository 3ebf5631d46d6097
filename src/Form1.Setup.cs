/*
 * Builds the device configuration window and connects its parts. The constructor creates every
 * settings panel, places each one hidden beside the navigation tree, and routes their edit events
 * into the shared change-tracking handlers. Marker-file detection decides whether hardware
 * selectors can be edited. The debug log area is shown or hidden by resizing the window between a
 * remembered expanded height and a collapsed height, and OnResize re-applies that state after
 * maximize or restore. RS232 baud rates read from device JSON are kept per key and copied into the
 * combo boxes, except for boxes the user has already edited.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Ports;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        private readonly object _deviceInfoRefreshSync = new object();
        private DateTime _lastDeviceInfoRequestUtc = DateTime.MinValue;
        private string _lastDeviceBootId = string.Empty;
        private readonly object _configurationSaveSync = new object();
        private readonly object _configurationRestoreSync = new object();
        private readonly object _usbWriteBenchmarkSync = new object();
        /// <summary>
        /// Every poll and request timestamp starts at DateTime.MinValue, which is earlier than any
        /// real clock reading.
        /// </summary>
        private DateTime _lastPt100PollUtc = DateTime.MinValue;
        private DateTime _lastAnalogPollUtc = DateTime.MinValue;
        private long _analogFrameTimestamp = -1;
        private readonly double[] _analogFrameValues = new double[4];
        private DateTime _lastImuAccPollUtc = DateTime.MinValue;
        private DateTime _lastUsbStickInfoPollUtc = DateTime.MinValue;
        private DateTime _lastUsbMscDiagnosticPollUtc = DateTime.MinValue;
        private DateTime _usbMscDiagnosticStartedUtc = DateTime.MinValue;
        private DateTime _lastWiFiInfoPollUtc = DateTime.MinValue;
        private DateTime _lastInternetPingPollUtc = DateTime.MinValue;
        private DateTime _internetPingStartedUtc = DateTime.MinValue;
        private DateTime _lastBufferInfoPollUtc = DateTime.MinValue;
        private DateTime _lastCan1LossInfoPollUtc = DateTime.MinValue;
        private DateTime _lastDeviceTimePollUtc = DateTime.MinValue;
        private DateTime _lastGpsGnssStatusPollUtc = DateTime.MinValue;
        private DateTime _configReadNotBeforeUtc = DateTime.MinValue;
        private DateTime _lastConfigReadRequestUtc = DateTime.MinValue;
        private DateTime _lastConfigReadProgressUtc = DateTime.MinValue;
        private DateTime _configReadQuietWaitStartedUtc = DateTime.MinValue;
        private DateTime _lastSerialReceiveUtc = DateTime.MinValue;
        private string _usbManufacturer = string.Empty;
        private string _usbProduct = string.Empty;
        private string _usbSerialNumber = string.Empty;
        private string _usbVendorId = string.Empty;
        private string _usbProductId = string.Empty;
        private string _usbCapacityMb = string.Empty;
        private string _usbSectorSize = string.Empty;
        private string _wifiInfoBssid = string.Empty;
        private string _wifiInfoRssi = string.Empty;
        private string _wifiInfoChannel = string.Empty;
        private string _wifiInfoStatus = string.Empty;
        private bool _loadedTimeSlewEnabled = true;
        private string _loadedTimeSntpServer = string.Empty;
        private int _loadedCanInternalDestination = 1;
        private uint _loadedCan1RangeEnd = 536870911;
        /// <summary>
        /// Both CAN2 maps and the RS232 baud map use ordinal, case-sensitive key comparison.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _loadedCan2Settings =
            new ConcurrentDictionary<string, object>(StringComparer.Ordinal);
        /// <summary>
        /// Controls the user has edited; their values are not overwritten with values loaded from
        /// the device.
        /// </summary>
        private readonly HashSet<Control> _can2EditedControls = new HashSet<Control>();
        private readonly ConcurrentDictionary<string, byte> _reportedCan2Settings =
            new ConcurrentDictionary<string, byte>(StringComparer.Ordinal);
        private string _lastConfigWriteJson = string.Empty;
        private readonly object _configurationWriteSync = new object();
        private string _deviceFirmwareVersion = string.Empty;
        private readonly HashSet<string> _warnedNewerFirmwareVersions =
            new HashSet<string>(StringComparer.Ordinal);
        private string _configurationSaveFilePath = string.Empty;
        private string _configurationSaveFirmwareVersion = string.Empty;
        /// <summary>
        /// Sorted with ordinal comparison, so keys enumerate in a fixed culture-independent order.
        /// </summary>
        private SortedDictionary<string, System.Xml.Linq.XElement> _configurationSaveValues =
            new SortedDictionary<string, System.Xml.Linq.XElement>(StringComparer.Ordinal);
        private DateTime _espLogReferenceLocal = DateTime.MinValue;
        private long _espLogReferenceTickMs = -1;
        private readonly StringBuilder _pendingDebugOutput = new StringBuilder();
        private readonly object _debugLogFileSync = new object();
        private DateTime _nextDebugLogSizeUpdateUtc = DateTime.MinValue;
        /// <summary>
        /// Holds only the keys "rs232a_baud" and "rs232b_baud", each mapped to a non-zero rate.
        /// ApplyRs232BaudConfiguration fills it and ApplyLoadedRs232BaudRatesToPanel reads it.
        /// </summary>
        private readonly ConcurrentDictionary<string, uint> _loadedRs232BaudRates =
            new ConcurrentDictionary<string, uint>(StringComparer.Ordinal);
        /// <summary>
        /// Filled by the handlers from RegisterRs232BaudEdits; boxes in this set are skipped when
        /// loaded rates are applied.
        /// </summary>
        private readonly HashSet<Control> _rs232BaudEditedControls = new HashSet<Control>();

        public string PortAvifound = "COM0";

        public Form1()
        {
            // InitializeComponent must run first, because every later line uses designer-created
            // controls.
            InitializeComponent();
            InitializeConnectionStatusToolTip();
            label1.Text =
                "Version " + typeof(Form1).Assembly.GetName().Version.ToString(3);
            // The layout has to be captured before ApplyDebugWindowVisibility below, which resizes
            // the window from these captured heights.
            InitializeDebugWindowLayout();
            ShowDebugWindow.CheckedChanged +=
                ShowDebugWindow_CheckedChanged;
            savelogtofile.CheckedChanged += SaveLogToFile_CheckedChanged;
            Deletefile.Click += DeleteFile_Click;
            // The flag is copied from the check box directly, because setting up the handler does
            // not raise CheckedChanged for the initial state.
            _saveDebugToFile = savelogtofile.Checked;
            ApplyDebugWindowVisibility();
            UpdateDebugLogSize();
            // Each panel follows the same pattern: create it, add it to the form next to the tree,
            // hidden, and then subscribe to its events.
            PanelIdle = new Panel_Idle();
            InitializePanel(PanelIdle);
            PanelNotAvailable = new Panel_NotAvailable();
            InitializePanel(PanelNotAvailable);
            PanelDevice = new Panel_Device();
            InitializePanel(PanelDevice);
            PanelNetwork = new Panel_Network();
            InitializePanel(PanelNetwork);
            PanelNetwork.PingTestRequested += PanelNetwork_PingTestRequested;
            PanelNetwork.WifiPower.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelNetwork.WiFiencrypt.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelAWSS3 = new Panel_AWSS3();
            InitializePanel(PanelAWSS3);
            PanelMQTT = new Panel_MQTT();
            InitializePanel(PanelMQTT);
            PanelMqttCora = new Panel_MqttCora();
            InitializePanel(PanelMqttCora);
            PanelStorage = new Panel_Storage();
            InitializePanel(PanelStorage);
            PanelStorage.UsbSpeedTestStartRequested +=
                PanelStorage_UsbSpeedTestStartRequested;
            PanelStorage.UsbSpeedTestStopRequested +=
                PanelStorage_UsbSpeedTestStopRequested;
            PanelStorage.UsbMscDiagnosticStartRequested +=
                PanelStorage_UsbMscDiagnosticStartRequested;
            PanelFWUpdate = new Panel_FWUpdate();
            // The firmware panel receives these callbacks so it can take and release the serial
            // link during an update.
            PanelFWUpdate.BeginExclusiveSerialAccess = BeginFirmwareSerialAccess;
            PanelFWUpdate.EndExclusiveSerialAccess = EndFirmwareSerialAccess;
            InitializePanel(PanelFWUpdate);
            PanelHWModules = new Panel_HWModules();
            InitializePanel(PanelHWModules);
            PanelDebugging = new Panel_Debugging();
            PanelDebugging.SoftwareRestartRequested += delegate
            {
                RequestDeviceReboot("Manual reboot requested");
            };
            PanelDebugging.ResetDiagnosticsReadRequested +=
                PanelDebugging_ResetDiagnosticsReadRequested;
            InitializePanel(PanelDebugging);
            PanelDebugging.LogSPI.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelSFTP = new Panel_SFTP();
            InitializePanel(PanelSFTP);
            PanelSFTP.TestUploadRequested += PanelSFTP_TestUploadRequested;
            // These two handlers keep the FTP server check box and the SFTP panel flag in step.
            // CheckBox.CheckedChanged fires only when the value actually changes, so writing back
            // an equal value ends the exchange.
            PanelHWModules.SysFTPServer.CheckedChanged += delegate
            {
                PanelSFTP.ServerEnabled = PanelHWModules.SysFTPServer.Checked;
            };
            PanelSFTP.ServerEnabledChanged += delegate
            {
                PanelHWModules.SysFTPServer.Checked = PanelSFTP.ServerEnabled;
            };
            PanelSFTP.FtpUser.TextChanged += delegate { UpdateCoraMqttCredentials(); };
            PanelSFTP.FtpPass.TextChanged += delegate { UpdateCoraMqttCredentials(); };
            PanelRS232 = new Panel_RS232();
            InitializePanel(PanelRS232);
            PanelRS232.GpsGnssProtocolSelectionChanged +=
                PanelRS232_GpsGnssProtocolSelectionChanged;
            RegisterRs232BaudEdits();
            // VisibleChanged fires both when the RS232 panel is shown and when it is hidden, and
            // each time the loaded baud rates are re-applied to boxes the user has not edited.
            PanelRS232.VisibleChanged += delegate
            {
                ApplyLoadedRs232BaudRatesToPanel();
            };
            // The CAN panel's edit handlers are attached before InitializePanel, unlike most of
            // the other panels.
            PanelCAN = new Panel_CAN();
            RegisterCan2SettingEdits();
            PanelCAN.CAN_1_Baud.SelectionChangeCommitted +=
                PanelCAN_Can1BitrateEdited;
            PanelCAN.CAN_1_Baud.TextUpdate += PanelCAN_Can1BitrateEdited;
            PanelCAN.CAN_2_prot.SelectionChangeCommitted +=
                PanelCAN_Can2ProtocolEdited;
            PanelCAN.VisibleChanged += delegate
            {
                ApplyLoadedCan2ProtocolToPanel();
            };
            InitializePanel(PanelCAN);
            PanelCAN.Can1FilterEdited += PanelCAN_Can1FilterEdited;
            PanelCAN.Can1StorageFormatEdited += PanelCAN_Can1StorageFormatEdited;
            PanelCAN.Can1TerminationEdited += PanelCAN_Can1TerminationEdited;
            PanelIMU = new Panel_IMU();
            InitializePanel(PanelIMU);
            PanelIMU.CalibrationStoreRequested +=
                PanelIMU_CalibrationStoreRequested;
            PanelIMU.CalibrationReadRequested +=
                PanelIMU_CalibrationReadRequested;
            PanelPT100 = new Panel_PT100();
            InitializePanel(PanelPT100);
            PanelPT100.ConfigurationChanged += ConfigurationControl_Changed;
            PanelPT100.CalibrationStoreRequested +=
                PanelPT100_CalibrationStoreRequested;
            PanelAnalog = new Panel_Analog();
            InitializePanel(PanelAnalog);
            PanelAnalog.ConfigurationChanged += ConfigurationControl_Changed;
            PanelUI = new Panel_UI();
            InitializePanel(PanelUI);
            PanelUI.BuzzerAction.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelUI.KeyAction.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelUI.LEDsignal.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelUI.BuzzerTestRequested += delegate
            {
                SendJsonCommand("{\"cfgCmdAvi\":{\"buzzer_test\":true}}");
            };
            PanelCORA = new Panel_CORA();
            InitializePanel(PanelCORA);
            PanelDWO = new Panel_DWO();
            InitializePanel(PanelDWO);
            PanelDWO.DefaultSettingsResetRequested +=
                PanelDWO_DefaultSettingsResetRequested;
            PanelDWO.MountingOrientationChanged += ConfigurationControl_Changed;
            PanelDWO.WiperTimingChanged += ConfigurationControl_Changed;
            // In the five StartDwoMounting calls below, the second argument is true exactly for
            // the verification requests. The first argument is true only for the Z tilt requests,
            // and the third only for the Z drive requests.
            PanelDWO.MountingXYCalibrationRequested +=
                StartDwoMountingXY;
            PanelDWO.MountingXYVerificationRequested += delegate
            {
                StartDwoMounting(false, true, false);
            };
            PanelDWO.MountingZTiltCalibrationRequested += delegate
            {
                StartDwoMounting(true, false, false);
            };
            PanelDWO.MountingZTiltVerificationRequested += delegate
            {
                StartDwoMounting(true, true, false);
            };
            PanelDWO.MountingZDriveCalibrationRequested += delegate
            {
                StartDwoMounting(false, false, true);
            };
            PanelDWO.MountingZDriveVerificationRequested += delegate
            {
                StartDwoMounting(false, true, true);
            };
            PanelHUG = new Panel_HUG();
            InitializePanel(PanelHUG);
            PanelHUG.ConfigurationChanged += ConfigurationControl_Changed;
            // The HUG panel gets a callback to read the general configuration and another to load
            // it back.
            PanelHUG.GeneralConfigurationProvider = GetHugGeneralConfiguration;
            PanelHUG.GeneralConfigurationLoaded = ApplyHugGeneralConfiguration;
            PanelResources = new Panel_Resources();
            InitializePanel(PanelResources);
            PanelResources.ComPortCleanupRequested += CleanupLoggerComPorts;
            PanelResources.AllSiliconLabsCleanupRequested +=
                CleanupAllSiliconLabsComPorts;
            PanelDateTime = new Panel_DateTime();
            InitializePanel(PanelDateTime);
            PanelDateTime.UtcTimeSetRequested +=
                PanelDateTime_UtcTimeSetRequested;
            PanelUserRawInput = new Panel_UserRawInput();
            InitializePanel(PanelUserRawInput);
            PanelUserRawInput.RawTextSendRequested +=
                PanelUserRawInput_RawTextSendRequested;
            PanelConfiguration = new Panel_Configuration();
            InitializePanel(PanelConfiguration);
            PanelConfiguration.SaveConfigurationRequested +=
                PanelConfiguration_SaveConfigurationRequested;
            PanelConfiguration.RestoreConfigurationRequested +=
                PanelConfiguration_RestoreConfigurationRequested;
            PanelConfiguration.ResetConfigurationRequested +=
                PanelConfiguration_ResetConfigurationRequested;
            // Combo boxes subscribe to both SelectedIndexChanged and TextChanged, so a choice made
            // from the list and text typed into the box both trigger the handler.
            PanelDevice.globalfct.SelectedIndexChanged += GlobalFunctionSelectionChanged;
            PanelDevice.globalfct.TextChanged += GlobalFunctionSelectionChanged;
            PanelHWModules.I2C_IMU9250.SelectedIndexChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_IMU9250.TextChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_MAX31865.SelectedIndexChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_MAX31865.TextChanged += ConfigurationControl_Changed;
            PanelHWModules.I2C_ADS1115.SelectedIndexChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_ADS1115.TextChanged += ConfigurationControl_Changed;
            PanelHWModules.I2C_SC18IS606.TextChanged += ConfigurationControl_Changed;
            PanelHWModules.portRS232x1.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.portRS232x2.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.checkBox1.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.checkBox2.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.SysSFTP.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.SysFTPServer.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.SysS3AWS.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.SysMQTTAWS.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            PanelHWModules.SysMqttCora.CheckedChanged +=
                HardwareNavigationSelectionChanged;
            // Master mode is detected only after all panels exist, because ApplyMasterModeAccess
            // enables and disables controls on several of them.
            _masterModeEnabled = DetectMasterMode();
            ApplyMasterModeAccess();
            // The tab visibility is set once from the current check states; after this,
            // HardwareNavigationSelectionChanged keeps it up to date.
            UpdateCanBusTabVisibility();
            UpdateRs232PortTabVisibility();
            PanelHWModules.SysWifionoff.CheckedChanged += SysWifionoff_CheckedChanged;
            PanelNetwork.SysWifionoff2.CheckedChanged += SysWifionoff2_CheckedChanged;
            // The two Wi-Fi check boxes are synchronised after both handlers are attached.
            SyncWifiCheckboxes(PanelHWModules.SysWifionoff, PanelNetwork.SysWifionoff2);
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, false);
            // The tree starts collapsed with nothing selected, so every panel stays hidden until
            // the user picks a node.
            treeView1.CollapseAll();
            treeView1.SelectedNode = null;
            StayAlive.Checked = true;
            RegisterTextBoxEvents(this);
            RegisterCheckBoxEvents(this);
            PanelSFTP.SetProtocolTabVisibility(
                PanelHWModules.SysSFTP.Checked,
                PanelHWModules.SysFTPServer.Checked);
            InitializeNavigationConnection();
        }

        /// <summary>
        /// Master mode is on only when a marker file exists under the common application data
        /// folder and its trimmed text exactly matches MasterModeFileContent, with case-sensitive
        /// ordinal comparison. A missing file, an I/O error or denied access all result in standard
        /// mode. Other exception types are not caught here.
        /// </summary>
        private static bool DetectMasterMode()
        {
            try
            {
                string markerPath = Path.Combine(
                    System.Environment.GetFolderPath(
                        System.Environment.SpecialFolder.CommonApplicationData),
                    MasterModeDirectoryName,
                    MasterModeCompanionDirectoryName,
                    MasterModeFileName);
                if (!File.Exists(markerPath))
                {
                    return false;
                }

                string content = File.ReadAllText(markerPath).Trim();
                return string.Equals(
                    content,
                    MasterModeFileContent,
                    StringComparison.Ordinal);
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The global function box is always editable, while the board and module selectors are
        /// editable only in master mode. The title suffix is appended rather than assigned, and the
        /// constructor is the only caller, so it is added once.
        /// </summary>
        private void ApplyMasterModeAccess()
        {
            PanelDevice.globalfct.Enabled = true;
            PanelHWModules.PCBversion.Enabled = _masterModeEnabled;
            PanelHWModules.connectorboard.Enabled = _masterModeEnabled;
            PanelHWModules.SysRTCselect.Enabled = _masterModeEnabled;
            PanelHWModules.SysIOselect.Enabled = _masterModeEnabled;
            PanelHWModules.SysUSBonoff.Enabled = _masterModeEnabled;
            PanelHWModules.SysWifionoff.Enabled = _masterModeEnabled;
            PanelNetwork.SysWifionoff2.Enabled = _masterModeEnabled;
            PanelHWModules.SysLTEonoff.Enabled = _masterModeEnabled;
            PanelFWUpdate.SetMasterMode(_masterModeEnabled);
            Text += _masterModeEnabled ? " - Master Mode" : " - Standard Mode";
        }

        /// <summary>
        /// Controls.Add already makes the form the parent, and the explicit Parent assignment keeps
        /// that. The panel's top-left corner is placed at the tree's top-right edge, and its
        /// Top|Left|Right anchor lets its width follow the form. It stays hidden until its tree
        /// node is selected.
        /// </summary>
        private void InitializePanel(Control panel)
        {
            Controls.Add(panel);
            panel.Parent = this;
            panel.Dock = DockStyle.None;
            panel.Location = new Point(
                treeView1.Location.X + treeView1.Width,
                treeView1.Location.Y);
            panel.Anchor =
                AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ApplyResponsiveWidthAnchors(panel);
            panel.Visible = false;
        }

        /// <summary>
        /// Walks the whole control tree recursively and adds a Right anchor to children that sit
        /// near their parent's right edge. The parent's current ClientSize is used as the design
        /// width, because this runs before the panel is resized by the form.
        /// </summary>
        private static void ApplyResponsiveWidthAnchors(Control parent)
        {
            if (parent == null)
            {
                return;
            }

            foreach (Control child in parent.Controls)
            {
                if (ShouldWidenWithParent(child, parent.ClientSize.Width))
                {
                    child.Anchor |= AnchorStyles.Right;
                }

                ApplyResponsiveWidthAnchors(child);
            }
        }

        /// <summary>
        /// Labels, buttons, check boxes and radio buttons never stretch. A control qualifies only
        /// when its right edge lies inside the parent and at most 80 pixels from the parent's right
        /// border. A TabControl needs nothing more; other control types must also be at least half
        /// the parent's width. Example with a parent 600 wide: a TextBox at Right 560 and Width 400
        /// has a gap of 40 and 400 ≥ 300, so it widens. The same box with Width 200 does not.
        /// </summary>
        private static bool ShouldWidenWithParent(Control control, int parentDesignWidth)
        {
            if (control == null || parentDesignWidth <= 0)
            {
                return false;
            }

            if (control is Label || control is Button || control is CheckBox
                || control is RadioButton)
            {
                return false;
            }

            int rightGap = parentDesignWidth - control.Right;
            if (rightGap < 0 || rightGap > 80)
            {
                return false;
            }

            if (control is TabControl)
            {
                return true;
            }

            if (control.Width < parentDesignWidth / 2)
            {
                return false;
            }

            return control is TextBox
                || control is RichTextBox
                || control is ListBox
                || control is ListView
                || control is DataGridView
                || control is GroupBox
                || control is Panel
                || control is TrackBar
                || control is ProgressBar
                || control is UserControl;
        }

        /// <summary>
        /// Records the window with the log visible as the expanded state. The collapsed height
        /// equals DebugOutput.Top, so hiding the log cuts the window off just above it. The right
        /// and bottom margins are stored for RestoreDebugOutputLayout. When DebugOutput is null
        /// nothing is marked initialized, and ApplyDebugWindowVisibility tries again later.
        /// </summary>
        private void InitializeDebugWindowLayout()
        {
            if (DebugOutput == null)
            {
                return;
            }

            _debugWindowExpandedClientHeight = ClientSize.Height;
            _debugWindowCollapsedClientHeight = DebugOutput.Top;
            _debugOutputRightMargin = ClientSize.Width - DebugOutput.Right;
            _debugOutputBottomMargin = ClientSize.Height - DebugOutput.Bottom;
            _debugOutputDefaultAnchor = DebugOutput.Anchor;
            _normalWindowShowsDebug = true;
            _debugWindowLayoutInitialized = true;
        }

        private void ShowDebugWindow_CheckedChanged(object sender, EventArgs e)
        {
            ApplyDebugWindowVisibility();
        }

        /// <summary>
        /// Hides or shows the log together with its tool buttons. The window is resized only in the
        /// Normal state; when maximized, only visibility changes, and OnResize finishes the resize
        /// after the window is restored.
        /// </summary>
        private void ApplyDebugWindowVisibility()
        {
            // Setting ClientSize below raises resize events, and this guard stops them from
            // re-entering this method.
            if (_debugWindowLayoutUpdating)
            {
                return;
            }

            if (!_debugWindowLayoutInitialized)
            {
                InitializeDebugWindowLayout();
            }

            // When there is no ShowDebugWindow check box, the log counts as shown.
            bool show = ShowDebugWindow == null || ShowDebugWindow.Checked;
            _debugWindowLayoutUpdating = true;
            this.SuspendLayout();
            try
            {
                if (ShowPCDebug != null)
                {
                    ShowPCDebug.Visible = show;
                }
                if (ShowESPDebug != null)
                {
                    ShowESPDebug.Visible = show;
                }
                if (autoScroll != null)
                {
                    autoScroll.Visible = show;
                }
                if (ClearLog != null)
                {
                    ClearLog.Visible = show;
                }
                if (savelogtofile != null)
                {
                    savelogtofile.Visible = show;
                }
                if (OpenLog != null)
                {
                    OpenLog.Visible = show;
                }
                if (Deletefile != null)
                {
                    Deletefile.Visible = show;
                }
                if (sizelog != null)
                {
                    sizelog.Visible = show;
                }

                if (DebugOutput != null)
                {
                    if (WindowState == FormWindowState.Normal
                        && _normalWindowShowsDebug != show)
                    {
                        // The current height of the state being left is saved first, so a size the
                        // user chose is kept. Example: with the log shown, the user stretches the
                        // window to 900 and then hides the log; the expanded height becomes 900,
                        // and showing the log again returns to 900.
                        if (_normalWindowShowsDebug)
                        {
                            _debugWindowExpandedClientHeight = ClientSize.Height;
                        }
                        else
                        {
                            _debugWindowCollapsedClientHeight = ClientSize.Height;
                        }

                        _normalWindowShowsDebug = show;
                        ClientSize = new Size(
                            ClientSize.Width,
                            show
                                ? _debugWindowExpandedClientHeight
                                : _debugWindowCollapsedClientHeight);
                    }

                    if (show)
                    {
                        RestoreDebugOutputLayout();
                        DebugOutput.Visible = true;
                    }
                    else
                    {
                        DebugOutput.Visible = false;
                        // While hidden, the log drops its Bottom anchor so that shrinking the
                        // window to the collapsed height does not squash it.
                        DebugOutput.Anchor = AnchorStyles.Top
                            | AnchorStyles.Left
                            | AnchorStyles.Right;
                    }
                }
            }
            finally
            {
                // The layout is resumed and the guard cleared in finally, so an exception cannot
                // leave layout suspended or block later calls.
                this.ResumeLayout(true);
                _debugWindowLayoutUpdating = false;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Nothing is done before the layout is captured, during this class's own resizing, or
            // while minimized.
            if (!_debugWindowLayoutInitialized || _debugWindowLayoutUpdating
                || WindowState == FormWindowState.Minimized)
            {
                return;
            }

            bool show = ShowDebugWindow == null || ShowDebugWindow.Checked;
            // A Normal window whose size belongs to the other log state, as after restoring from
            // maximized following a toggle, gets ApplyDebugWindowVisibility posted through
            // BeginInvoke. It then runs after the current resize finishes. The pending flag allows
            // only one queued call, and the queued call checks again that the form still exists
            // and is still Normal.
            if (WindowState == FormWindowState.Normal
                && _normalWindowShowsDebug != show)
            {
                if (!_debugWindowRestorePending && IsHandleCreated)
                {
                    _debugWindowRestorePending = true;
                    BeginInvoke(new Action(delegate
                    {
                        _debugWindowRestorePending = false;
                        if (!IsDisposed && WindowState == FormWindowState.Normal)
                        {
                            ApplyDebugWindowVisibility();
                        }
                    }));
                }

                return;
            }

            if (show)
            {
                RestoreDebugOutputLayout();
            }
        }

        /// <summary>
        /// Fits the log to the client area minus the stored margins, clamped at 0. Example: with a
        /// client width of 1000, Left 200 and a right margin of 12, the width becomes 788. The
        /// startup anchor is then restored.
        /// </summary>
        private void RestoreDebugOutputLayout()
        {
            if (DebugOutput == null)
            {
                return;
            }

            int width = Math.Max(
                0,
                ClientSize.Width - DebugOutput.Left - _debugOutputRightMargin);
            int height = Math.Max(
                0,
                ClientSize.Height - DebugOutput.Top - _debugOutputBottomMargin);
            DebugOutput.Bounds = new Rectangle(
                DebugOutput.Left,
                DebugOutput.Top,
                width,
                height);
            DebugOutput.Anchor = _debugOutputDefaultAnchor;
        }

        /// <summary>
        /// Pushes the date and time settings loaded from the device into the panel. The null check
        /// covers calls made before the panel is created.
        /// </summary>
        private void ApplyLoadedDateTimeSettingsToPanel()
        {
            if (PanelDateTime == null)
            {
                return;
            }

            PanelDateTime.SetTimeSyncSelection(
                _loadedTimeSntpEnabled,
                _loadedTimeGpsEnabled);
            PanelDateTime.SetUseTimeSlewEnabled(_loadedTimeSlewEnabled);
            PanelDateTime.SetNtpServer(_loadedTimeSntpServer);
            PanelDateTime.SetTimeOffsetMinutes(_loadedTimeOffsetMinutes);
        }

        /// <summary>
        /// Clears the unsaved-changes state: the flag, the highlighted Write Config button and the
        /// revert button.
        /// </summary>
        private void ResetChangeTrackingState()
        {
            isChanged = false;
            WriteCFG.BackColor = Color.Transparent;
            WriteCFG.Text = "Write Config";
            RevertChanges.Visible = false;
        }

        /// <summary>
        /// The normalized global function text is compared with the CORA display name, ignoring
        /// case.
        /// </summary>
        private bool IsCoraArticle
        {
            get
            {
                return string.Equals(
                    NormalizeGlobalFunction(PanelDevice.globalfct.Text),
                    GlobalFunctionCoraDisplayName,
                    StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Comparing with != true means a missing firmware profile is treated the same as one that
        /// does not use the firmware 106 configuration.
        /// </summary>
        private bool IsCoraFtpServerManaged
        {
            get
            {
                return IsCoraArticle
                    && _firmwareProfile?.UsesFirmware106Configuration != true;
            }
        }

        /// <summary>
        /// Only the user name is passed on. For the password, the panel learns only whether it is
        /// non-empty.
        /// </summary>
        private void UpdateCoraMqttCredentials()
        {
            PanelMqttCora.ShowFtpCredentials(
                PanelSFTP.FtpUser.Text,
                PanelSFTP.FtpPass.TextLength != 0);
        }

        /// <summary>
        /// When the CORA setup manages the FTP server, the server is switched off before the tree
        /// is rebuilt for the new function.
        /// </summary>
        private void GlobalFunctionSelectionChanged(object sender, EventArgs e)
        {
            if (IsCoraFtpServerManaged)
            {
                PanelSFTP.ServerEnabled = false;
            }

            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, true);
        }

        /// <summary>
        /// Updates the tabs and the tree after a module check box changes. If the panel currently
        /// shown belongs to a module that was just switched off, the AfterSelect handler runs again
        /// for the selected node so the panel shown matches the new state. The SFTP panel counts as
        /// lost only when both SFTP and the FTP server are off.
        /// </summary>
        private void HardwareNavigationSelectionChanged(object sender, EventArgs e)
        {
            UpdateCanBusTabVisibility();
            UpdateRs232PortTabVisibility();
            PanelSFTP.SetProtocolTabVisibility(
                PanelHWModules.SysSFTP.Checked,
                PanelHWModules.SysFTPServer.Checked);
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, true);
            bool panelSelectionLost =
                (PanelAWSS3.Visible && !PanelHWModules.SysS3AWS.Checked)
                || (PanelMQTT.Visible && !PanelHWModules.SysMQTTAWS.Checked)
                || (PanelMqttCora.Visible && !PanelHWModules.SysMqttCora.Checked)
                || (PanelSFTP.Visible
                    && !PanelHWModules.SysSFTP.Checked
                    && !PanelHWModules.SysFTPServer.Checked);
            if (panelSelectionLost && treeView1.SelectedNode != null)
            {
                treeView1_AfterSelect(
                    treeView1,
                    new TreeViewEventArgs(treeView1.SelectedNode));
            }
        }

        private void RegisterRs232BaudEdits()
        {
            // Each iteration declares its own box variable, so each handler adds the combo box it
            // was attached to.
            ComboBox[] boxes = new ComboBox[]
            {
                PanelRS232.RS232_1_Baud,
                PanelRS232.RS232_2_Baud
            };
            for (int i = 0; i < boxes.Length; i++)
            {
                ComboBox box = boxes[i];
                EventHandler handler = delegate
                {
                    // Changes made while change tracking is suppressed are ignored, so only user
                    // edits mark a box as edited.
                    if (_changeTrackingSuppressionCount > 0)
                    {
                        return;
                    }

                    _rs232BaudEditedControls.Add(box);
                    MarkConfigurationChanged();
                };
                // SelectionChangeCommitted and TextUpdate are raised by user actions, not by code
                // that sets Text.
                box.SelectionChangeCommitted += handler;
                box.TextUpdate += handler;
            }
        }

        /// <summary>
        /// Reads both RS232 baud keys from the device JSON. A missing key leaves the stored rate as
        /// it was. A value that is not a number, does not fit in uint, or is zero removes the
        /// stored rate. Example: {"rs232a_baud":115200,"rs232b_baud":0} stores 115200 for port A
        /// and clears port B.
        /// </summary>
        private void ApplyRs232BaudConfiguration(JsonElement root)
        {
            string[] keys = new string[] { "rs232a_baud", "rs232b_baud" };
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                JsonElement property;
                if (!root.TryGetProperty(key, out property))
                {
                    continue;
                }

                uint rate;
                if (property.ValueKind != JsonValueKind.Number
                    || !property.TryGetUInt32(out rate)
                    || rate == 0)
                {
                    _loadedRs232BaudRates.TryRemove(key, out _);
                    continue;
                }

                _loadedRs232BaudRates[key] = rate;
            }

            ApplyLoadedRs232BaudRatesToPanel();
        }

        /// <summary>
        /// Writes each stored rate into its combo box on the UI thread, using SafeInvoke, and skips
        /// boxes the user has edited. Any key other than "rs232a_baud" goes to port 2.
        /// </summary>
        private void ApplyLoadedRs232BaudRatesToPanel()
        {
            SafeInvoke(this, delegate
            {
                foreach (KeyValuePair<string, uint> pair in _loadedRs232BaudRates)
                {
                    ComboBox box = pair.Key == "rs232a_baud"
                        ? PanelRS232.RS232_1_Baud
                        : PanelRS232.RS232_2_Baud;
                    if (_rs232BaudEditedControls.Contains(box))
                    {
                        continue;
                    }

                    // N0 with the invariant culture gives "115,200", and the replacement turns
                    // that into "115.200", using a dot as the thousands separator.
                    box.Text = pair.Value.ToString("N0", CultureInfo.InvariantCulture)
                        .Replace(",", ".");
                }
            });
        }

        /// <summary>
        /// Both calls always run, so both out values are assigned. The result is true only when
        /// both calls return true.
        /// </summary>
        private bool TryGetRs232BaudRatesForWrite(out uint rs232aBaud, out uint rs232bBaud)
        {
            bool ok1 = TryGetRs232BaudRate("rs232a_baud", PanelRS232.RS232_1_Baud, out rs232aBaud);
            bool ok2 = TryGetRs232BaudRate("rs232b_baud", PanelRS232.RS232_2_Baud, out rs232bBaud);
            return ok1 && ok2;
        }

        /// <summary>
        /// Runs from the constructor and from check box events. The null guard covers calls made
        /// before either panel exists.
        /// </summary>
        private void UpdateRs232PortTabVisibility()
        {
            if (PanelRS232 == null || PanelHWModules == null)
            {
                return;
            }

            // The handles of both baud boxes' parent containers are created before the port tabs
            // are shown or hidden.
            EnsureControlHandlesCreated(PanelRS232.RS232_1_Baud.Parent);
            EnsureControlHandlesCreated(PanelRS232.RS232_2_Baud.Parent);
            PanelRS232.SetPortTabsVisible(
                PanelHWModules.portRS232x1.Checked,
                PanelHWModules.portRS232x2.Checked);
        }

        /// <summary>
        /// The first hardware check box controls the CAN 1 tab and the second controls the CAN 2
        /// tab, following the argument order.
        /// </summary>
        private void UpdateCanBusTabVisibility()
        {
            if (PanelCAN == null || PanelHWModules == null)
            {
                return;
            }

            PanelCAN.SetBusTabsVisible(
                PanelHWModules.checkBox1.Checked,
                PanelHWModules.checkBox2.Checked);
        }

        /// <summary>
        /// A user-committed CAN2 protocol choice sets the edited flag and marks the configuration
        /// as changed.
        /// </summary>
        private void PanelCAN_Can2ProtocolEdited(object sender, EventArgs e)
        {
            _can2ProtocolUserEdited = true;
            MarkConfigurationChanged();
        }
    }
}
