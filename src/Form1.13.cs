/*
 * Builds the main window, holds the shared constants and state for the rest of the partial class,
 * and lays out the configuration panels and the debug log area. The constructor runs
 * InitializeComponent, records the debug box's designer geometry, and then creates each panel.
 * Each panel is added hidden to the right of the navigation tree, and its requests are wired to
 * handlers on this form. After that it reads a master-mode marker file, which decides whether
 * protected hardware controls can be edited, and sets up the tree, Wi-Fi and CAN tab state. The
 * debug window collapses and expands by resizing the client area around margins captured once at
 * startup. CAN1 values loaded from the device are pushed into the CAN panel only for controls the
 * user has not edited since.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Upper bound on configuration write attempts, kept alongside the retry counter and last
        /// written JSON further down.
        /// </summary>
        private const int MaxConfigWriteRetries = 3;
        private const string ConfigurationFileFormatVersion = "1";
        private const string ConfigurationSchemaVersion = "1";
        /// <summary>
        /// DetectMasterMode compares the marker file's trimmed text against this value with an
        /// ordinal, case-sensitive comparison, so any other content leaves master mode off.
        /// </summary>
        private const string MasterModeFileContent = "LORSATEC_MASTER_MODE=1";
        /// <summary>
        /// These three names are joined in order under the machine-wide CommonApplicationData
        /// folder to form the marker file path that DetectMasterMode checks.
        /// </summary>
        private const string MasterModeDirectoryName = "Lorsatec";
        private const string MasterModeCompanionDirectoryName = "Companion";
        private const string MasterModeFileName = "master-mode.txt";
        /// <summary>
        /// The current and legacy firmware version key names are both kept, so either spelling can
        /// be looked up.
        /// </summary>
        private const string DeviceFirmwareVersionConfigKey = "fw_ver";
        private const string DeviceFirmwareVersionLegacyConfigKey = "fw_version";
        private const string ModuleVersionConfigKey = "module_ver";
        private const string ConnectorBoardConfigKey = "connector_board";
        private const string LedSourceConfigKey = "led_src";
        private const string ImuSleepConfigKey = "imu_sleep_en";
        private const string WiFiEncryptConfigKey = "wifi_encrypt";
        private const string DebugUsbSerialOutputConfigKey = "log_usb_serial_en";
        private const string DebugFileStorageOutputConfigKey = "log_file_storage_en";
        private const string DebugWifiOutputConfigKey = "log_wifi_en";
        private const string DebugBluetoothOutputConfigKey = "log_bluetooth_en";
        private const string FtpIncludeDebugConfigKey = "ftp_include_dbg_en";
        /// <summary>
        /// Display texts for the global-function selector; the HUG CAN format text is the kind of
        /// exact entry looked up in the CAN format list.
        /// </summary>
        private const string GlobalFunctionGenericDisplayName = "generic";
        private const string GlobalFunctionCoraDisplayName = "CORA 5.0";
        private const string GlobalFunctionDwoDisplayName = "DWO 5.0";
        private const string GlobalFunctionM53766HugDisplayName = "M53766-HUG";
        private const string GlobalFunctionHugDisplayName = "HUG 5.0";
        private const string CanFormatCsvHugDisplayName = "CSV (Text)(HUG)";
        /// <summary>
        /// Names for optional hardware features, one per module or service that can be switched on.
        /// </summary>
        private const string HardwareFeatureMpu9250 = "MPU9250";
        private const string HardwareFeatureMax31865 = "MAX31865";
        private const string HardwareFeatureAds1115 = "ADS1115";
        private const string HardwareFeatureRs232Rs485 = "RS232/RS485";
        private const string HardwareFeatureCan = "CAN";
        private const string HardwareFeatureWifi = "WiFi";
        private const string HardwareFeatureSftp = "FTP/SFTP";
        private const string HardwareFeatureAwsS3 = "AWS S3";
        private const string HardwareFeatureAwsMqtt = "AWS MQTT";
        private const string AviProtocolPrefix = "@AVI:";
        /// <summary>
        /// Standard Win32 messages sent to a window when the user starts and finishes an
        /// interactive move or resize.
        /// </summary>
        private const int WM_ENTERSIZEMOVE = 0x0231;
        private const int WM_EXITSIZEMOVE = 0x0232;
        /// <summary>
        /// Character caps for the debug text box and for text queued in _pendingDebugOutput.
        /// </summary>
        private const int MaxDebugOutputChars = 200000;
        private const int MaxPendingDebugChars = 50000;
        /// <summary>
        /// GPS sample interval in milliseconds: defaults to 1000, and is allowed from 100 to 60000.
        /// </summary>
        private const uint GpsSampleRateMsDefault = 1000;
        private const uint GpsSampleRateMsMin = 100;
        private const uint GpsSampleRateMsMax = 60000;
        private const uint Rs232AggregationDelayMsMax = 60000;
        /// <summary>
        /// Rich edit messages (WM_USER + 221 and + 222) that read and set a RichTextBox's scroll
        /// position through a POINT.
        /// </summary>
        private const int EM_GETSCROLLPOS = 0x0400 + 221;
        private const int EM_SETSCROLLPOS = 0x0400 + 222;

        /// <summary>
        /// SendMessage overload that passes lParam as a ref POINT, so the scroll-position messages
        /// can fill in or take a point directly.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref POINT lParam);

        /// <summary>
        /// Static reference to the form, shared across the class.
        /// </summary>
        public static Form1 Instance;
        private Panel_Idle PanelIdle;
        private Panel_NotAvailable PanelNotAvailable;
        private Panel_Device PanelDevice;
        private Panel_Network PanelNetwork;
        private Panel_AWSS3 PanelAWSS3;
        private Panel_MQTT PanelMQTT;
        private Panel_Storage PanelStorage;
        private Panel_FWUpdate PanelFWUpdate;
        private Panel_HWModules PanelHWModules;
        private Panel_Debugging PanelDebugging;
        private Panel_SFTP PanelSFTP;
        private Panel_RS232 PanelRS232;
        private Panel_CAN PanelCAN;
        private Panel_IMU PanelIMU;
        private Panel_PT100 PanelPT100;
        private Panel_Analog PanelAnalog;
        private Panel_UI PanelUI;
        private Panel_CORA PanelCORA;
        private Panel_DWO PanelDWO;
        private Panel_HUG PanelHUG;
        private Panel_Resources PanelResources;
        private Panel_DateTime PanelDateTime;
        private Panel_UserRawInput PanelUserRawInput;
        private Panel_Configuration PanelConfiguration;
        public string SWonlineVersion;
        /// <summary>
        /// Field used by the serial pause logic.
        /// </summary>
        private ushort WaitUntilPause; 
        private bool isChanged;
        private bool ConfigReadisValid;
        private bool _RebootLorsatec;
        /// <summary>
        /// Separate lock objects, so configuration save, configuration restore and the USB write
        /// benchmark each synchronize on their own.
        /// </summary>
        private readonly object _configurationSaveSync = new object();
        private readonly object _configurationRestoreSync = new object();
        private readonly object _usbWriteBenchmarkSync = new object();
        /// <summary>
        /// Last-poll timestamps, all starting at DateTime.MinValue so the first poll check sees
        /// them as long expired.
        /// </summary>
        private DateTime _lastPt100PollUtc = DateTime.MinValue;
        private DateTime _lastAnalogPollUtc = DateTime.MinValue;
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
        private string _usbManufacturer = string.Empty;
        private string _usbProduct = string.Empty;
        private string _usbSerialNumber = string.Empty;
        private string _usbVendorId = string.Empty;
        private string _usbProductId = string.Empty;
        private string _usbCapacityMb = string.Empty;
        private string _wifiInfoBssid = string.Empty;
        private string _wifiInfoRssi = string.Empty;
        private string _wifiInfoChannel = string.Empty;
        private string _wifiInfoStatus = string.Empty;
        /// <summary>
        /// Flags that mark an outstanding device request of each kind.
        /// </summary>
        private bool _awaitingImuAccResponse;
        private bool _awaitingGpsGnssStatusResponse;
        private bool _awaitingCan1LossInfoResponse;
        /// <summary>
        /// Volatile because it is read off the UI thread.
        /// </summary>
        private volatile bool _isRs232PanelActive;
        private bool _internetPingAwaitingResult;
        private bool _loadedTimeSntpEnabled;
        private bool _loadedTimeGpsEnabled;
        /// <summary>
        /// Date/time values loaded from the device and later applied by
        /// ApplyLoadedDateTimeSettingsToPanel; time slew starts enabled until a loaded value says
        /// otherwise.
        /// </summary>
        private bool _loadedTimeSlewEnabled = true;
        private string _loadedTimeSntpServer = string.Empty;
        private int _loadedTimeOffsetMinutes;
        /// <summary>
        /// Guard flag for keeping the two Wi-Fi checkboxes in step.
        /// </summary>
        private bool _syncingWifiCheckboxes;
        /// <summary>
        /// Set by the CAN panel edit events and never cleared here; once one is set,
        /// ApplyLoadedCan1SettingsToPanel stops overwriting that control.
        /// </summary>
        private volatile bool _can1FilterUserEdited;
        private volatile bool _can1StorageFormatUserEdited;
        private volatile bool _can1TerminationUserEdited;
        private int _loadedCanInternalFormat;
        /// <summary>
        /// Destinations start at 1, not 0.
        /// </summary>
        private int _loadedCanInternalDestination = 1;
        private bool _loadedCanInternalTermination;
        private bool _loadedCan1FilterEnabled;
        private int _loadedCan1FilterMode;
        private uint _loadedCan1RangeStart;
        /// <summary>
        /// 0x1FFFFFFF is the largest 29-bit extended CAN identifier, so the default range from 0
        /// covers every ID.
        /// </summary>
        private uint _loadedCan1RangeEnd = 0x1FFF_FFFFu;
        private int _loadedCanExternalFormat;
        private int _loadedCanExternalDestination = 1;
        /// <summary>
        /// Flags for which CAN1 keys a configuration read has seen.
        /// </summary>
        private bool _configReadSawCan1Format;
        private bool _configReadSawCan1Destination;
        private bool _configReadSawCan1Termination;
        private bool _configReadSawCan1Filter;
        private bool _configReadSawCan1FilterMode;
        private bool _configReadSawCan1RangeStart;
        private bool _configReadSawCan1RangeEnd;
        private bool _configReadPending;
        /// <summary>
        /// Timing fields that pace configuration reads and track serial activity.
        /// </summary>
        private DateTime _configReadNotBeforeUtc = DateTime.MinValue;
        private DateTime _lastConfigReadRequestUtc = DateTime.MinValue;
        private DateTime _configReadQuietWaitStartedUtc = DateTime.MinValue;
        private DateTime _lastSerialReceiveUtc = DateTime.MinValue;
        private int _configWriteRetryCount;
        private string _lastConfigWriteJson = string.Empty;
        private string _deviceFirmwareVersion = string.Empty;
        private string _configurationSaveFilePath = string.Empty;
        private string _configurationSaveFirmwareVersion = string.Empty;
        /// <summary>
        /// Ordinal comparison keeps the key order culture-independent, so the saved values always
        /// come out in the same order.
        /// </summary>
        private SortedDictionary<string, XElement> _configurationSaveValues = new SortedDictionary<string, XElement>(StringComparer.Ordinal);
        /// <summary>
        /// Counter for suppressing change tracking.
        /// </summary>
        private int _changeTrackingSuppressionCount;
        /// <summary>
        /// Running totals for the USB write benchmark; speed is kept as a sum plus a sample count.
        /// </summary>
        private int _usbWriteBenchmarkCompletedRuns;
        private bool _usbWriteBenchmarkHasDelay;
        private int _usbWriteBenchmarkMaxDelayMs;
        private double _usbWriteBenchmarkSpeedSumBitsPerSecond;
        private int _usbWriteBenchmarkSpeedSampleCount;
        private bool _usbWriteBenchmarkStopRequested;
        private bool _usbMscDiagnosticPolling;
        private volatile bool _manualComPauseActive;
        private volatile bool _firmwareUpdatePanelActive;
        /// <summary>
        /// Move/resize state, and whether each timer was running before the move or resize began.
        /// </summary>
        private bool _isWindowMoveOrResizeActive;
        private bool _timer1WasEnabledBeforeMoveOrResize;
        private bool _timer2WasEnabledBeforeMoveOrResize;
        private bool _isUpdateCheckInProgress;
        private bool _configurationSavePending;
        private bool _configurationRestorePending;
        private int _configurationRestoreGeneration;
        /// <summary>
        /// Reference pair for ESP log timestamps; the tick field starts at -1.
        /// </summary>
        private DateTime _espLogReferenceLocal = DateTime.MinValue;
        private long _espLogReferenceTickMs = -1;
        /// <summary>
        /// Buffer for debug text waiting to be written, bounded by MaxPendingDebugChars.
        /// </summary>
        private readonly StringBuilder _pendingDebugOutput = new StringBuilder();
        private readonly object _debugLogFileSync = new object();
        private DateTime _nextDebugLogSizeUpdateUtc = DateTime.MinValue;
        private static bool _continue;
        private bool _masterModeEnabled;
        /// <summary>
        /// Static serial-port state shared by all instances of the form and by the reader and
        /// port-search threads.
        /// </summary>
        private static volatile bool _pause;
        private static SerialPort _serialPort;
        private static bool COMportOKtoUse;
        private static string COMoutString;
        private static string COMinString;
        private static string COMinStringCollect;
        /// <summary>
        /// Name of the found port; it starts as "COM0".
        /// </summary>
        public string PortAvifound = "COM0";
        private static Thread _readThread;
        private static Thread _searchComThread;
        /// <summary>
        /// Volatile so that flag changes made on one thread are seen by the others.
        /// </summary>
        private static volatile bool _isShuttingDown;
        private static volatile bool _serialResetInProgress;
        private bool _isUpdatingNavigationTree;
        /// <summary>
        /// Volatile copy of the save-to-file checkbox, readable without touching the control.
        /// </summary>
        private volatile bool _saveDebugToFile;
        /// <summary>
        /// Debug window geometry recorded by InitializeDebugWindowLayout and used to collapse and
        /// restore the log area.
        /// </summary>
        private int _debugWindowExpandedClientHeight;
        private int _debugWindowCollapsedClientHeight;
        private int _debugOutputRightMargin;
        private int _debugOutputBottomMargin;
        private AnchorStyles _debugOutputDefaultAnchor;
        private bool _debugWindowLayoutInitialized;

        /// <summary>
        /// Designer-created components and controls.
        /// </summary>
        private IContainer components;
        private Button COMstatus;
        private System.Windows.Forms.Timer timer1;
        private RichTextBox ListCOMports;
        private Label label1;
        private Label label2;
        private TreeView treeView1;
        internal PictureBox PictureBox1;
        private RichTextBox DebugOutput;
        private CheckBox StayAlive;
        private LinkLabel SWUpdateAvailable;
        private System.Windows.Forms.Timer timer2;
        private Button ClearLog;
        public Button WriteCFG;
        public Button RevertChanges;
        private CheckBox ShowESPDebug;
        private CheckBox ShowPCDebug;
        public Button buttonreboot;
        private LinkLabel linkLabel1;
        private Label label3;
        private CheckBox autoScroll;
        public Button button1;
        private CheckBox ShowDebugWindow;
        private Button OpenLog;
        private Button Deletefile;
        private CheckBox savelogtofile;
        private Label sizelog;

        /// <summary>
        /// Order matters: the designer controls must exist before their geometry is recorded and
        /// before any panel is positioned beside treeView1.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // Records DebugOutput's designer position before anything resizes the form, so the
            // margins reflect the designed layout.
            InitializeDebugWindowLayout();
            ShowDebugWindow.CheckedChanged += ShowDebugWindow_CheckedChanged;
            savelogtofile.CheckedChanged += SaveLogToFile_CheckedChanged;
            Deletefile.Click += DeleteFile_Click;
            // Picks up the checkbox's designer value here, because CheckedChanged only fires on
            // later changes.
            _saveDebugToFile = savelogtofile.Checked;
            // Collapses or expands the log area before the panels are added, so they are placed
            // against the final layout.
            ApplyDebugWindowVisibility();
            UpdateDebugLogSize();
            // Each panel is created, then added hidden by InitializePanel; only the panels with
            // their own requests get extra handlers.
            PanelIdle = new Panel_Idle();
            InitializePanel(PanelIdle);
            PanelNotAvailable = new Panel_NotAvailable();
            InitializePanel(PanelNotAvailable);
            PanelDevice = new Panel_Device();
            InitializePanel(PanelDevice);
            PanelNetwork = new Panel_Network();
            InitializePanel(PanelNetwork);
            PanelNetwork.PingTestRequested += PanelNetwork_PingTestRequested;
            PanelAWSS3 = new Panel_AWSS3();
            InitializePanel(PanelAWSS3);
            PanelMQTT = new Panel_MQTT();
            InitializePanel(PanelMQTT);
            PanelStorage = new Panel_Storage();
            InitializePanel(PanelStorage);
            PanelStorage.UsbSpeedTestStartRequested += PanelStorage_UsbSpeedTestStartRequested;
            PanelStorage.UsbSpeedTestStopRequested += PanelStorage_UsbSpeedTestStopRequested;
            PanelStorage.UsbMscDiagnosticStartRequested += PanelStorage_UsbMscDiagnosticStartRequested;
            PanelFWUpdate = new Panel_FWUpdate();
            InitializePanel(PanelFWUpdate);
            PanelHWModules = new Panel_HWModules();
            InitializePanel(PanelHWModules);
            PanelDebugging = new Panel_Debugging();
            InitializePanel(PanelDebugging);
            // A change to the LogSPI selection counts as a configuration change.
            PanelDebugging.LogSPI.SelectedIndexChanged += ConfigurationControl_Changed;
            PanelSFTP = new Panel_SFTP();
            InitializePanel(PanelSFTP);
            PanelSFTP.TestUploadRequested += PanelSFTP_TestUploadRequested;
            PanelRS232 = new Panel_RS232();
            InitializePanel(PanelRS232);
            PanelRS232.GpsGnssProtocolSelectionChanged += PanelRS232_GpsGnssProtocolSelectionChanged;
            PanelCAN = new Panel_CAN();
            InitializePanel(PanelCAN);
            PanelCAN.Can1FilterEdited += PanelCAN_Can1FilterEdited;
            PanelCAN.Can1StorageFormatEdited += PanelCAN_Can1StorageFormatEdited;
            PanelCAN.Can1TerminationEdited += PanelCAN_Can1TerminationEdited;
            PanelIMU = new Panel_IMU();
            InitializePanel(PanelIMU);
            PanelIMU.CalibrationStoreRequested += PanelIMU_CalibrationStoreRequested;
            PanelPT100 = new Panel_PT100();
            InitializePanel(PanelPT100);
            PanelPT100.ConfigurationChanged += ConfigurationControl_Changed;
            PanelAnalog = new Panel_Analog();
            InitializePanel(PanelAnalog);
            PanelAnalog.ConfigurationChanged += ConfigurationControl_Changed;
            PanelUI = new Panel_UI();
            InitializePanel(PanelUI);
            PanelCORA = new Panel_CORA();
            InitializePanel(PanelCORA);
            PanelDWO = new Panel_DWO();
            InitializePanel(PanelDWO);
            PanelHUG = new Panel_HUG();
            InitializePanel(PanelHUG);
            PanelHUG.ConfigurationChanged += ConfigurationControl_Changed;
            PanelResources = new Panel_Resources();
            InitializePanel(PanelResources);
            PanelDateTime = new Panel_DateTime();
            InitializePanel(PanelDateTime);
            PanelDateTime.UtcTimeSetRequested += PanelDateTime_UtcTimeSetRequested;
            PanelUserRawInput = new Panel_UserRawInput();
            InitializePanel(PanelUserRawInput);
            PanelUserRawInput.RawTextSendRequested += PanelUserRawInput_RawTextSendRequested;
            PanelConfiguration = new Panel_Configuration();
            InitializePanel(PanelConfiguration);
            PanelConfiguration.SaveConfigurationRequested += PanelConfiguration_SaveConfigurationRequested;
            PanelConfiguration.RestoreConfigurationRequested += PanelConfiguration_RestoreConfigurationRequested;
            PanelConfiguration.ResetConfigurationRequested += PanelConfiguration_ResetConfigurationRequested;


            // Both SelectedIndexChanged and TextChanged are hooked, so picking from the list and
            // typing into the box both update the tree.
            PanelDevice.globalfct.SelectedIndexChanged += GlobalFunctionSelectionChanged;
            PanelDevice.globalfct.TextChanged += GlobalFunctionSelectionChanged;
            PanelHWModules.I2C_IMU9250.SelectedIndexChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_IMU9250.TextChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_MAX31865.SelectedIndexChanged += HardwareNavigationSelectionChanged;
            // For these two modules, a selection change updates navigation, while typed text goes
            // to the configuration-change handler.
            PanelHWModules.I2C_MAX31865.TextChanged += ConfigurationControl_Changed;
            PanelHWModules.I2C_ADS1115.SelectedIndexChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.I2C_ADS1115.TextChanged += ConfigurationControl_Changed;
            PanelHWModules.I2C_SC18IS606.TextChanged += ConfigurationControl_Changed;
            // The RS232 ports, both CAN checkboxes and the three cloud-service switches all re-run
            // navigation visibility when toggled.
            PanelHWModules.portRS232x1.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.portRS232x2.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.checkBox1.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.checkBox2.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.SysSFTP.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.SysS3AWS.CheckedChanged += HardwareNavigationSelectionChanged;
            PanelHWModules.SysMQTTAWS.CheckedChanged += HardwareNavigationSelectionChanged;
            // Master mode is read only after every panel exists, because ApplyMasterModeAccess
            // changes controls on those panels.
            _masterModeEnabled = DetectMasterMode();
            ApplyMasterModeAccess();
            UpdateCanBusTabVisibility();
            // The Wi-Fi handlers are attached first, and then the two checkboxes are brought into
            // the same state.
            PanelHWModules.SysWifionoff.CheckedChanged += SysWifionoff_CheckedChanged;
            PanelNetwork.SysWifionoff2.CheckedChanged += SysWifionoff2_CheckedChanged;
            SyncWifiCheckboxes(PanelHWModules.SysWifionoff, PanelNetwork.SysWifionoff2);
            // Hides or shows tree nodes for the startup global function before collapsing the tree
            // and clearing its selection, so no panel is picked at startup.
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, false);
            treeView1.CollapseAll();
            treeView1.SelectedNode = null;
            StayAlive.Checked = true;
            // Event registration runs last, after every panel has been added to Controls, so the
            // walk starting from the form reaches their controls too.
            RegisterTextBoxEvents(this);
            RegisterCheckBoxEvents(this);
        }
        /// <summary>
        /// Returns true only if the marker file exists and its trimmed content equals
        /// MasterModeFileContent exactly. I/O and access-denied errors give false, and other
        /// exception types are not caught here.
        /// </summary>
        private static bool DetectMasterMode()
        {
            try
            {
                string commonApplicationDataPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData);
                string markerPath = Path.Combine(
                    commonApplicationDataPath,
                    MasterModeDirectoryName,
                    MasterModeCompanionDirectoryName,
                    MasterModeFileName);

                if (!File.Exists(markerPath))
                {
                    return false;
                }

                // Trim lets a trailing newline or spaces pass, but a case difference such as an
                // all-lowercase copy of the value fails the ordinal match.
                string markerContent = File.ReadAllText(markerPath).Trim();
                return string.Equals(markerContent, MasterModeFileContent, StringComparison.Ordinal);
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Ties the protected board, clock, I/O, USB, Wi-Fi and LTE controls, plus the firmware
        /// panel mode, to the result of DetectMasterMode. The title suffix is appended, so each
        /// call adds another one; the constructor calls it once.
        /// </summary>
        private void ApplyMasterModeAccess()
        {
            // The global function selector keeps its normal standard-mode access.
            PanelDevice.globalfct.Enabled = true;

            // Master-only board, master-clock and route controls remain protected.
            PanelHWModules.PCBversion.Enabled = _masterModeEnabled;
            // Both Wi-Fi checkboxes follow master mode, so the synced pair is locked or unlocked
            // together.
            PanelHWModules.connectorboard.Enabled = _masterModeEnabled;
            PanelHWModules.SysRTCselect.Enabled = _masterModeEnabled;
            PanelHWModules.SysIOselect.Enabled = _masterModeEnabled;
            PanelHWModules.SysUSBonoff.Enabled = _masterModeEnabled;
            PanelHWModules.SysWifionoff.Enabled = _masterModeEnabled;
            PanelNetwork.SysWifionoff2.Enabled = _masterModeEnabled;
            PanelHWModules.SysLTEonoff.Enabled = _masterModeEnabled;

            PanelFWUpdate.SetMasterMode(_masterModeEnabled);

            const string standardModeTitleText = " - Standard Mode";
            Text += _masterModeEnabled ? " - Master Mode" : standardModeTitleText;
        }

        /// <summary>
        /// Controls.Add makes the form the parent. The panel sits flush right of treeView1, at the
        /// tree's top edge. It is anchored left, right and top, so it widens with the form but
        /// keeps its height.
        /// </summary>
        private void InitializePanel(Control panel)
        {
            Controls.Add(panel);
            panel.Parent = this;
            panel.Dock = DockStyle.None;
            panel.Location = new Point(treeView1.Location.X + treeView1.Width, treeView1.Location.Y);
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Runs while the panel still has its designer width, which ShouldWidenWithParent uses
            // as the reference width.
            ApplyResponsiveWidthAnchors(panel);
            panel.Visible = false;
        }

        /// <summary>
        /// Walks the control tree depth-first and adds a Right anchor to each child that
        /// ShouldWidenWithParent accepts. Together with an existing Left anchor, this makes the
        /// child stretch when its parent widens. The parent's current width is taken as its design
        /// width, so this must run before any resize.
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
        /// Decides whether a control should stretch with its parent. Labels, buttons, checkboxes
        /// and radio buttons never do. Other controls must end within 80 px of the parent's right
        /// edge. For example, with a parent 600 wide, a TextBox at Right 560 and Width 400 has a 40
        /// px margin and is at least 300 wide, so it stretches. The same box with Width 250 does
        /// not.
        /// </summary>
        private static bool ShouldWidenWithParent(Control control, int parentDesignWidth)
        {
            if (control == null || parentDesignWidth <= 0)
            {
                return false;
            }

            if (control is Label || control is Button || control is CheckBox || control is RadioButton)
            {
                return false;
            }

            // A negative margin means the control overhangs the parent's edge, and it is left
            // alone.
            int rightMargin = parentDesignWidth - control.Right;
            if (rightMargin < 0 || rightMargin > 80)
            {
                return false;
            }

            // A TabControl near the right edge stretches without the half-width test.
            if (control is TabControl)
            {
                return true;
            }

            if (control.Width < parentDesignWidth / 2)
            {
                return false;
            }

            return control is TextBox ||
                control is RichTextBox ||
                control is ListBox ||
                control is ListView ||
                control is DataGridView ||
                control is GroupBox ||
                control is Panel ||
                control is TrackBar ||
                control is ProgressBar ||
                control is UserControl;
        }

        /// <summary>
        /// Captures the layout once. The collapsed height equals DebugOutput.Top, so collapsing
        /// cuts the client area off exactly where the log box starts. The right and bottom margins
        /// let RestoreDebugOutputLayout rebuild the box at any form size.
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
            _debugWindowLayoutInitialized = true;
        }

        private void ShowDebugWindow_CheckedChanged(object sender, EventArgs e)
        {
            ApplyDebugWindowVisibility();
        }

        /// <summary>
        /// Shows or hides the log box and its controls together, then sets the client height to the
        /// expanded or collapsed value. It initializes the layout lazily if that has not happened
        /// yet.
        /// </summary>
        private void ApplyDebugWindowVisibility()
        {
            if (!_debugWindowLayoutInitialized)
            {
                InitializeDebugWindowLayout();
            }

            // If the checkbox does not exist, the debug window is treated as shown.
            bool showDebugWindow = ShowDebugWindow == null || ShowDebugWindow.Checked;
            if (!showDebugWindow)
            {
                // Remembers the current height before collapsing, but only if it is taller than
                // the collapsed height. That way a user's resized expanded height is restored
                // later, and a height that is already collapsed is never saved as the expanded
                // one.
                int expandedHeight = ClientSize.Height;
                if (expandedHeight > _debugWindowCollapsedClientHeight)
                {
                    _debugWindowExpandedClientHeight = expandedHeight;
                }
            }

            SuspendLayout();
            try
            {
                if (ShowPCDebug != null)
                {
                    ShowPCDebug.Visible = showDebugWindow;
                }

                if (ShowESPDebug != null)
                {
                    ShowESPDebug.Visible = showDebugWindow;
                }

                if (autoScroll != null)
                {
                    autoScroll.Visible = showDebugWindow;
                }

                if (ClearLog != null)
                {
                    ClearLog.Visible = showDebugWindow;
                }

                if (savelogtofile != null)
                {
                    savelogtofile.Visible = showDebugWindow;
                }

                if (OpenLog != null)
                {
                    OpenLog.Visible = showDebugWindow;
                }

                if (Deletefile != null)
                {
                    Deletefile.Visible = showDebugWindow;
                }

                if (sizelog != null)
                {
                    sizelog.Visible = showDebugWindow;
                }

                if (DebugOutput == null)
                {
                    // This early return still goes through finally, so ResumeLayout is never
                    // skipped.
                    return;
                }

                if (showDebugWindow)
                {
                    // The expanded height is at least tall enough to fit the box plus its bottom
                    // margin. For example, Top 400, Height 200 and margin 12 give 612; a stored
                    // 580 becomes 612, while a stored 700 stays 700.
                    int expandedHeight = Math.Max(
                        _debugWindowExpandedClientHeight,
                        DebugOutput.Top + DebugOutput.Height + _debugOutputBottomMargin);
                    if (ClientSize.Height != expandedHeight)
                    {
                        ClientSize = new Size(ClientSize.Width, expandedHeight);
                    }

                    // Bounds are recomputed after the client height changes, so the box fills the
                    // restored area.
                    RestoreDebugOutputLayout();
                    DebugOutput.Visible = true;
                }
                else
                {
                    DebugOutput.Visible = false;
                    // Dropping any Bottom anchor while hidden keeps the box's height from being
                    // squeezed when the client area shrinks to the collapsed height.
                    DebugOutput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    if (ClientSize.Height != _debugWindowCollapsedClientHeight)
                    {
                        ClientSize = new Size(ClientSize.Width, _debugWindowCollapsedClientHeight);
                    }
                }
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Sizes the box from the current client size and the saved margins, clamped at zero. For
        /// example, client 900×612, Left 10, Top 400 and margins 10/12 give a box of 880×200. The
        /// designer anchor is then put back.
        /// </summary>
        private void RestoreDebugOutputLayout()
        {
            if (DebugOutput == null)
            {
                return;
            }

            int debugOutputWidth = Math.Max(0, ClientSize.Width - DebugOutput.Left - _debugOutputRightMargin);
            int debugOutputHeight = Math.Max(0, ClientSize.Height - DebugOutput.Top - _debugOutputBottomMargin);
            DebugOutput.Bounds = new Rectangle(DebugOutput.Left, DebugOutput.Top, debugOutputWidth, debugOutputHeight);
            DebugOutput.Anchor = _debugOutputDefaultAnchor;
        }

        /// <summary>
        /// Pushes the date/time values loaded from the device into the date/time panel. It does
        /// nothing if that panel has not been created.
        /// </summary>
        private void ApplyLoadedDateTimeSettingsToPanel()
        {
            if (PanelDateTime == null)
            {
                return;
            }

            PanelDateTime.SetTimeSyncSelection(_loadedTimeSntpEnabled, _loadedTimeGpsEnabled);
            PanelDateTime.SetUseTimeSlewEnabled(_loadedTimeSlewEnabled);
            PanelDateTime.SetNtpServer(_loadedTimeSntpServer);
            PanelDateTime.SetTimeOffsetMinutes(_loadedTimeOffsetMinutes);
        }

        /// <summary>
        /// Clears the changed flag, puts the Write Config button back to its default look and text,
        /// and hides the revert button.
        /// </summary>
        private void ResetChangeTrackingState()
        {
            isChanged = false;
            WriteCFG.BackColor = Color.Transparent;
            WriteCFG.Text = "Write Config";
            RevertChanges.Visible = false;
        }

        /// <summary>
        /// The second argument is true on this path, while the constructor passes false.
        /// </summary>
        private void GlobalFunctionSelectionChanged(object sender, EventArgs e)
        {
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, true);
        }

        /// <summary>
        /// Order: CAN tabs first, then tree visibility. If the SFTP, S3 or MQTT panel is on screen
        /// but its module switch has just been turned off, the tree's selection handler is re-run
        /// for the current node, so the shown panel is chosen again.
        /// </summary>
        private void HardwareNavigationSelectionChanged(object sender, EventArgs e)
        {
            UpdateCanBusTabVisibility();
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, true);

            if ((PanelSFTP.Visible && !PanelHWModules.SysSFTP.Checked) ||
                (PanelAWSS3.Visible && !PanelHWModules.SysS3AWS.Checked) ||
                (PanelMQTT.Visible && !PanelHWModules.SysMQTTAWS.Checked))
            {
                if (treeView1.SelectedNode != null)
                {
                    treeView1_AfterSelect(treeView1, new TreeViewEventArgs(treeView1.SelectedNode));
                }
            }
        }

        /// <summary>
        /// checkBox1 and checkBox2 control the first and second CAN bus tabs, in that order. The
        /// null guard covers calls made before both panels exist.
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
        /// Each CAN1 edit event sets its own user-edited flag before calling
        /// MarkConfigurationChanged, so later device loads leave that control as the user set it.
        /// </summary>
        private void PanelCAN_Can1FilterEdited(object sender, EventArgs e)
        {
            _can1FilterUserEdited = true;
            MarkConfigurationChanged();
        }

        private void PanelCAN_Can1StorageFormatEdited(object sender, EventArgs e)
        {
            _can1StorageFormatUserEdited = true;
            MarkConfigurationChanged();
        }

        private void PanelCAN_Can1TerminationEdited(object sender, EventArgs e)
        {
            _can1TerminationUserEdited = true;
            MarkConfigurationChanged();
        }

        /// <summary>
        /// Copies loaded CAN1 termination, storage format and filter settings into the CAN panel.
        /// Each group is skipped independently once the user has edited it.
        /// </summary>
        private void ApplyLoadedCan1SettingsToPanel()
        {
            if (PanelCAN == null)
            {
                return;
            }

            if (!_can1TerminationUserEdited)
            {
                // true shows "120 Ohm" and false shows "Off".
                PanelCAN.CAN_1_Termination.Text = _loadedCanInternalTermination ? "120 Ohm" : "Off";
            }

            if (!_can1StorageFormatUserEdited)
            {
                string storageFormat = GetCanStorageFormatDisplayName(_loadedCanInternalFormat, _loadedCanInternalDestination);
                // If the format name is in the list it is selected by index. Otherwise it is
                // written into Text, so a name that is not in the list is still shown.
                int storageIndex = PanelCAN.CAN_1_format.FindStringExact(storageFormat);
                if (storageIndex >= 0)
                {
                    PanelCAN.CAN_1_format.SelectedIndex = storageIndex;
                }
                else
                {
                    PanelCAN.CAN_1_format.Text = storageFormat;
                }
            }

            if (!_can1FilterUserEdited)
            {
                // Mode 2 shows "ID to File (HUG)", mode 1 shows "Range", and 0 or any other value
                // shows "Off".
                PanelCAN.CAN1_Filter.Text = _loadedCan1FilterMode == 2
                    ? "ID to File (HUG)"
                    : (_loadedCan1FilterMode == 1)
                        ? "Range"
                        : "Off";
                // The range bounds are written as eight uppercase hex digits even when the filter
                // is off; for example, 0x100 shows as "00000100" and the default end shows as
                // "1FFFFFFF".
                PanelCAN.CAN1_RangeStart.Text = _loadedCan1RangeStart.ToString("X8", CultureInfo.InvariantCulture);
                PanelCAN.CAN1_RangeEnd.Text = _loadedCan1RangeEnd.ToString("X8", CultureInfo.InvariantCulture);
            }

        }

    }
}
