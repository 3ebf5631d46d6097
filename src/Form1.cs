/*
 * Gates the logger's settings UI on connection and firmware state, refreshes device information,
 * hands the serial port to firmware updates and starts reset diagnostics reads.
 * `SettingsAvailable` combines serial readiness, a known firmware profile and a valid
 * configuration read. `UpdateNavigationConnectionState` turns that result into enabled panels,
 * greyed tree nodes with tooltips and a notice text, and brings back the last panel when access
 * returns. Device information is requested again after a "ready" event with a new boot id, at most
 * three times, three seconds apart. `FirmwareAllowsCommand` limits unsupported firmware to the
 * deviceinfo and resetinfo reads. Flags shared between threads are volatile or guarded by small
 * locks, and control updates from other threads go through `SafeInvoke`.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Must match exactly, en dash included: the tooltip handler and the device-information
        /// handler both compare `COMstatus.Text` against this constant.
        /// </summary>
        private const string LegacyConnectionStatusText = "Connected – Legacy";
        private ToolTip _connectionStatusToolTip;

        /// <summary>
        /// Must run after `components` exists, because the tooltip is registered with that
        /// container and is disposed with the form. The handler fires on every text change, so the
        /// tooltip follows `COMstatus` without being called again. Any other status text sets an
        /// empty tooltip, which removes the explanation.
        /// </summary>
        private void InitializeConnectionStatusToolTip()
        {
            _connectionStatusToolTip = new ToolTip(components);
            COMstatus.TextChanged += (sender, args) => _connectionStatusToolTip.SetToolTip(
                COMstatus,
                COMstatus.Text == LegacyConnectionStatusText
                    ? "This firmware is older or is not supported by this Companion version. Only basic device information is available. Firmware updates and diagnostics remain available."
                    : string.Empty);
        }
        /// <summary>
        /// A null profile means the reported firmware is unsupported. That keeps
        /// `SettingsAvailable` false and restricts outgoing commands in `FirmwareAllowsCommand`. It
        /// is volatile because both the UI and the serial handling read it.
        /// </summary>
        private volatile FirmwareCompatibilityProfile _firmwareProfile;
        private int _configReadAttempts;
        private volatile bool _configReadExhausted;
        /// <summary>
        /// Also caps device-information refresh requests in `TryBeginDeviceInformationRead`, not
        /// only configuration reads.
        /// </summary>
        private const int MaxConfigReadAttempts = 3;
        /// <summary>
        /// Both refresh fields are only changed under `_deviceInfoRefreshSync`.
        /// </summary>
        private bool _deviceInfoRefreshPending;
        private int _deviceInfoRefreshAttempts;
        /// <summary>
        /// All three conditions must hold at once. A connected logger with supported firmware still
        /// has no settings until a configuration read has been marked valid.
        /// </summary>
        private bool SettingsAvailable =>
            IsSerialConnectionReady() && _firmwareProfile != null && ConfigReadisValid;
        /// <summary>
        /// `UpdateNavigationConnectionState` returns immediately until
        /// `InitializeNavigationConnection` sets this.
        /// </summary>
        private bool _navigationConnectionInitialized;
        /// <summary>
        /// The last values applied to the UI, used to skip unforced refreshes when nothing changed.
        /// Null means "not yet applied", and the refresh treats null as not ready, so the first
        /// ready state counts as a transition.
        /// </summary>
        private bool? _navigationConnectionReady;
        private bool? _navigationSettingsReady;
        private string _navigationAvailabilityText;
        /// <summary>
        /// Created lazily on the first navigation refresh and docked inside `PanelDevice`.
        /// </summary>
        private Label _firmwareCompatibilityNotice;
        /// <summary>
        /// The panel that `RestoreLastNavigationPanel` tries to reopen when navigation becomes
        /// available again.
        /// </summary>
        private string _lastNavigationPanelName;

        private const string UsbConnectionRequiredText = "Please connect a logger via USB.";
        /// <summary>
        /// Together with the deadline below, this marks an IMU calibration write that has not been
        /// answered yet. While it is set, device-information refreshes are held back.
        /// </summary>
        private volatile bool _imuCalibrationWritePending;
        private DateTime _imuCalibrationWriteDeadlineUtc;
        public string SWonlineVersion;
        public static Form1 Instance;
        private ushort WaitUntilPause;
        private bool isChanged;
        private Panel_Idle PanelIdle;
        private Panel_NotAvailable PanelNotAvailable;
        private Panel_Device PanelDevice;
        private Panel_Network PanelNetwork;
        private Panel_AWSS3 PanelAWSS3;
        private Panel_MQTT PanelMQTT;
        private Panel_MqttCora PanelMqttCora;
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
        private System.Windows.Forms.Timer _dwoMountTimer;
        private DateTime _dwoMountDeadline;
        private bool _dwoMountTilt;
        private bool _dwoMountDrive;
        private Panel_HUG PanelHUG;
        private Panel_Resources PanelResources;
        private Panel_DateTime PanelDateTime;
        private Panel_UserRawInput PanelUserRawInput;
        private Panel_Configuration PanelConfiguration;
        private static bool _continue;
        private static volatile bool _pause;
        private static SerialPortConnection _serialPort;
        private static volatile bool COMportOKtoUse;
        /// <summary>
        /// Stored as ticks in a `long`, so a static field can hold the next allowed connect time.
        /// </summary>
        private static long _nextSerialConnectUtcTicks;
        private static string COMoutString;
        private static string COMinString;
        private static string COMinStringCollect;
        private static Thread _readThread;
        private static Thread _searchComThread;
        private static volatile bool _isShuttingDown;
        private static volatile bool _serialResetInProgress;
        private int _analogFrameMask;
        private int _analogFrameMode;
        private bool _awaitingImuAccResponse;
        private bool _awaitingGpsGnssStatusResponse;
        private const long GpsFixMaximumAgeMs = 3000L;
        private volatile GpsSystemStatusSample _lastGpsSystemStatusSample;
        private bool _awaitingCan1LossInfoResponse;
        private volatile bool _isRs232PanelActive;
        private bool _internetPingAwaitingResult;
        private bool _loadedTimeSntpEnabled;
        private bool _loadedTimeGpsEnabled;
        private int _loadedTimeOffsetMinutes;
        private bool _syncingWifiCheckboxes;
        private volatile bool _can1FilterUserEdited;
        private volatile bool _can1StorageFormatUserEdited;
        private volatile bool _can1TerminationUserEdited;
        private bool _can1BitrateUserEdited;
        private int _loadedCanInternalFormat;
        private bool _loadedCanInternalTermination;
        private bool _loadedCan1FilterEnabled;
        private int _loadedCan1FilterMode;
        private uint _loadedCan1RangeStart;
        private int? _loadedCanExternalProtocol;
        private bool _configReadSawCan2Protocol;
        private bool _can2ProtocolUserEdited;
        private bool _configReadSawCan1Format;
        private bool _configReadSawCan1Destination;
        private bool _configReadSawCan1Termination;
        private bool _configReadSawCan1Filter;
        private bool _configReadSawCan1FilterMode;
        private bool _configReadSawCan1RangeStart;
        private bool _configReadSawCan1RangeEnd;
        /// <summary>
        /// While true, both device-information refreshes and reset-diagnostics reads are held back,
        /// so their replies do not interleave with the configuration read.
        /// </summary>
        private volatile bool _configReadPending;
        private volatile bool _dwoMaintenanceResetPending;
        private DateTime _dwoMaintenanceResetDeadlineUtc;
        private uint? _loadedCan1Bitrate;
        private bool? _loadedCan1Enabled;
        /// <summary>
        /// Together with `_lastConfigWriteJson`, these describe a configuration write still waiting
        /// for the device's acknowledgement and its retry budget.
        /// </summary>
        private volatile bool _configurationWriteAwaitingAck;
        private int _configurationEditRevision;
        private int _configurationWriteEditRevision;
        private DateTime _configurationWriteDeadlineUtc;
        private int _configWriteRetryCount;
        private volatile bool _pt100CalibrationSavePending;
        private DateTime _pt100CalibrationSaveDeadlineUtc;
        private int _changeTrackingSuppressionCount;
        private int _usbWriteBenchmarkCompletedRuns;
        private bool _usbWriteBenchmarkHasDelay;
        private int _usbWriteBenchmarkMaxDelayMs;
        private double _usbWriteBenchmarkSpeedSumBitsPerSecond;
        private int _usbWriteBenchmarkSpeedSampleCount;
        private bool _usbWriteBenchmarkStopRequested;
        private bool _usbMscDiagnosticPolling;
        private volatile bool _manualComPauseActive;
        private volatile bool _firmwareUpdateInProgress;
        private bool _firmwareUpdatePanelActive;
        private bool _isWindowMoveOrResizeActive;
        private bool _timer1WasEnabledBeforeMoveOrResize;
        private bool _timer2WasEnabledBeforeMoveOrResize;
        private bool _isUpdateCheckInProgress;
        private bool _configurationSavePending;
        private bool _configurationRestorePending;
        private int _configurationRestoreGeneration;
        /// <summary>
        /// The same cap of three that configuration reads use, applied to write retries.
        /// </summary>
        private const int MaxConfigWriteRetries = 3;
        private const string ConfigurationFileFormatVersion = "1";
        private const string ConfigurationSchemaVersion = "1";
        private const string MasterModeFileContent = "LORSATEC_MASTER_MODE=1";
        private const string MasterModeDirectoryName = "Lorsatec";
        private const string MasterModeCompanionDirectoryName = "Companion";
        private const string MasterModeFileName = "master-mode.txt";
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
        private const string GlobalFunctionGenericDisplayName = "generic";
        private const string GlobalFunctionCoraDisplayName = "CORA 5.0";
        private const string GlobalFunctionDwoDisplayName = "DWO 5.0";
        private const string GlobalFunctionM53766HugDisplayName = "M53766-HUG";
        private const string GlobalFunctionHugDisplayName = "HUG 5.0";
        private const string CanFormatCsvHugDisplayName = "CSV (Text)(HUG)";
        private const string HardwareFeatureMpu9250 = "MPU9250";
        private const string HardwareFeatureMax31865 = "MAX31865";
        private const string HardwareFeatureAds1115 = "ADS1115";
        private const string HardwareFeatureRs232Rs485 = "RS232/RS485";
        private const string HardwareFeatureCan = "CAN";
        private const string HardwareFeatureWifi = "WiFi";
        private const string HardwareFeatureSftp = "FTP/SFTP";
        private const string HardwareFeatureAwsS3 = "AWS S3";
        private const string HardwareFeatureAwsMqtt = "AWS MQTT";
        private const string HardwareFeatureCoraMqtt = "CORA MQTT";
        private const string AviProtocolPrefix = "@AVI:";
        private bool _masterModeEnabled;
        /// <summary>
        /// The Win32 message values sent when a window enters and leaves its modal move/resize
        /// loop. The saved `timer1`/`timer2` states below suggest the timers are restored around
        /// that loop.
        /// </summary>
        private const int WM_ENTERSIZEMOVE = 561;
        private const int WM_EXITSIZEMOVE = 562;
        private volatile bool _saveDebugToFile;
        /// <summary>
        /// Character limits for the debug text box and for debug text still waiting to be appended.
        /// </summary>
        private const int MaxDebugOutputChars = 200000;
        private const int MaxPendingDebugChars = 50000;
        private bool _isUpdatingNavigationTree;
        private int _debugWindowExpandedClientHeight;
        private int _debugWindowCollapsedClientHeight;
        private int _debugOutputRightMargin;
        private int _debugOutputBottomMargin;
        private AnchorStyles _debugOutputDefaultAnchor;
        private bool _debugWindowLayoutInitialized;
        private bool _debugWindowLayoutUpdating;
        private bool _normalWindowShowsDebug;
        private bool _debugWindowRestorePending;
        private volatile bool ConfigReadisValid;
        private bool _RebootLorsatec;
        private int _configurationReadRevision;
        private const uint GpsSampleRateMsDefault = 1000u;
        private const uint GpsSampleRateMsMin = 100u;
        private const uint GpsSampleRateMsMax = 60000u;
        private const uint Rs232AggregationDelayMsMax = 60000u;
        /// <summary>
        /// The rich-edit messages that read and set the scroll position through a POINT. They match
        /// the `SendMessage` overload below, which passes lParam by reference.
        /// </summary>
        private const int EM_GETSCROLLPOS = 1245;
        private const int EM_SETSCROLLPOS = 1246;
        private System.ComponentModel.IContainer components;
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
        /// This overload passes a POINT by reference as lParam, which is the shape the
        /// scroll-position messages need.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref POINT lParam);

        /// <summary>
        /// The change test must run before `_deviceFirmwareVersion` is overwritten. When both
        /// versions parse, they are compared as `Version` values; otherwise the raw strings are
        /// compared ordinally. For example, "2.1" to "2.1" is no change, while "unknown" to "2.1"
        /// counts as a change through the string branch. Only a real change calls
        /// `InvalidateConfigReadState`, so re-reporting the same version keeps an existing read.
        /// The label and navigation update are marshalled because this can be called off the UI
        /// thread. The update is forced because the profile may have changed what is available.
        /// </summary>
        private void SetFirmwareCompatibility(string version)
        {
            bool firmwareChanged = TryParseComparableVersion(_deviceFirmwareVersion, out Version previous)
                && TryParseComparableVersion(version, out Version current)
                ? previous != current
                : !string.Equals(_deviceFirmwareVersion, version, StringComparison.Ordinal);
            // Found before the version is stored, so a version with no profile immediately leaves
            // `_firmwareProfile` null and settings unavailable.
            _firmwareProfile = FirmwareCompatibilityProfile.Find(version);
            _deviceFirmwareVersion = version ?? string.Empty;
            if (firmwareChanged) InvalidateConfigReadState();
            SafeInvoke(this, () =>
            {
                PanelDevice.DeviceFW.Text = string.IsNullOrWhiteSpace(version) ? "Unknown" : version;
                UpdateNavigationConnectionState(force: true);
            });
        }

        /// <summary>
        /// Checked in this order: no serial connection gives the USB hint; then a missing profile
        /// gives the unsupported-firmware text (with "unknown" for a blank version); then
        /// exhaustion gives the "three attempts" text. Otherwise the text reports that a read is in
        /// progress. That last text is also returned when settings are available, but it is then
        /// not shown: the notice is hidden, the idle label is blank and no node is greyed.
        /// </summary>
        private string SettingsUnavailableText => IsSerialConnectionReady()
            ? (_firmwareProfile != null
                ? (_configReadExhausted
                    ? "Configuration unavailable after three attempts. Reconnect the logger to retry. Firmware update and diagnostics are available."
                    : "Reading device configuration... Settings will be available after a successful read.")
                : "Firmware " + (string.IsNullOrWhiteSpace(_deviceFirmwareVersion) ? "unknown" : _deviceFirmwareVersion) + " is not supported by this Companion version. Basic information only. Firmware update and diagnostics are available.")
            : UsbConnectionRequiredText;

        /// <summary>
        /// Gives up on the configuration read for the current connection. `_configReadExhausted`
        /// stays set, so the status and availability texts keep pointing to a reconnect.
        /// </summary>
        private void StopConfigurationRead()
        {
            _configReadExhausted = true;
            // Incremented atomically, because other threads read the revision.
            Interlocked.Increment(ref _configurationReadRevision);
            _configReadPending = false;
            ConfigReadisValid = false;
            // A pending configuration save is discarded under its lock, so no save runs against a
            // configuration that was never read.
            lock (_configurationSaveSync)
            {
                _configurationSavePending = false;
                _configurationSaveValues.Clear();
            }
            AppendDebug("Configuration read stopped after three attempts. Reconnect the logger to retry." + Environment.NewLine);
            // Clears the save button's busy state and forces a navigation refresh, so settings
            // panels become disabled and show the exhaustion text.
            SafeInvoke(this, () =>
            {
                PanelConfiguration.SetSaveConfigurationBusy(false);
                UpdateNavigationConnectionState(force: true);
                COMstatus.Text = "Configuration failed (3/3)";
                COMstatus.BackColor = Color.Yellow;
            });
        }

        /// <summary>
        /// Supported firmware may receive any command. Without a profile, only a document whose
        /// sole top-level property is a `cfgReadAvi` object with param "deviceinfo" or "resetinfo"
        /// passes. For example, `{"cfgReadAvi":{"param":"deviceinfo"}}` is allowed, while
        /// `{"cfgReadAvi":{"param":"all"}}`, a second top-level key or malformed JSON is refused.
        /// </summary>
        private bool FirmwareAllowsCommand(string json)
        {
            if (_firmwareProfile != null) return true;
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                if (document.RootElement.ValueKind != JsonValueKind.Object) return false;
                // The properties are counted by enumerating them, because a `JsonElement` exposes
                // no property count.
                int count = 0;
                foreach (JsonProperty ignored in document.RootElement.EnumerateObject()) count++;
                if (count != 1 ||
                    !document.RootElement.TryGetProperty("cfgReadAvi", out JsonElement command) ||
                    command.ValueKind != JsonValueKind.Object)
                {
                    return false;
                }
                string param = TryGetStringProperty(command, "param", string.Empty);
                return param == "deviceinfo" || param == "resetinfo";
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Nodes that work without a connection are always selectable. A parent is available as
        /// soon as any child is. "General Setup" needs only the serial link, because it shows basic
        /// device information even for unsupported firmware; every other leaf needs
        /// `SettingsAvailable`.
        /// </summary>
        private bool NavigationNodeAvailable(TreeNode node)
        {
            if (node == null) return true;
            if (!NavigationNodeRequiresConnection(node)) return true;
            if (node.Nodes.Count > 0)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    if (NavigationNodeAvailable(child)) return true;
                }
                return false;
            }
            return node.Name == "General Setup" ? IsSerialConnectionReady() : SettingsAvailable;
        }

        /// <summary>
        /// Only the JSON literal true is accepted. `{"sys":{"deviceinfo":true}}` passes, but
        /// `"true"`, `1` or a missing "sys" object gives false, and so does unparsable text.
        /// </summary>
        private static bool SupportsDeviceInformationRead(string ping)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(ping);
                return document.RootElement.ValueKind == JsonValueKind.Object &&
                       document.RootElement.TryGetProperty("sys", out JsonElement sys) &&
                       sys.ValueKind == JsonValueKind.Object &&
                       sys.TryGetProperty("deviceinfo", out JsonElement info) &&
                       info.ValueKind == JsonValueKind.True;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Resetting the attempt count and setting the last request time to `MinValue` lets the
        /// next `TryBeginDeviceInformationRead` pass its three-second throttle at once. The lock is
        /// reentrant, which matters because `TryHandleDeviceInformationMessage` calls this while
        /// already holding it.
        /// </summary>
        private void ScheduleDeviceInformationRefresh()
        {
            lock (_deviceInfoRefreshSync)
            {
                _deviceInfoRefreshPending = true;
                _deviceInfoRefreshAttempts = 0;
                _lastDeviceInfoRequestUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Clearing the boot id makes the next "ready" event count as new, whatever its boot id.
        /// </summary>
        private void ResetDeviceInformationRefresh()
        {
            lock (_deviceInfoRefreshSync)
            {
                _deviceInfoRefreshPending = false;
                _lastDeviceBootId = string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the message belonged to the device-information flow and was consumed,
        /// and false so other handlers can process it.
        /// </summary>
        private bool TryHandleDeviceInformationMessage(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object) return false;

            if (root.TryGetProperty("sys", out JsonElement sys) &&
                sys.ValueKind == JsonValueKind.Object &&
                string.Equals(TryGetStringProperty(sys, "event", ""), "ready", StringComparison.Ordinal))
            {
                // The same non-empty boot id arriving again is consumed without scheduling another
                // refresh. An empty boot id always schedules one.
                string bootId = TryGetStringProperty(sys, "boot_id", "");
                lock (_deviceInfoRefreshSync)
                {
                    if (!string.IsNullOrEmpty(bootId) && bootId == _lastDeviceBootId) return true;
                    _lastDeviceBootId = bootId;
                    ScheduleDeviceInformationRefresh();
                }
                TryUpdateDeviceFirmwareVersion(sys);
                AppendDebug("Device ready after reboot; refreshing device information." + Environment.NewLine);
                return true;
            }

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read) ||
                read.ValueKind != JsonValueKind.Object ||
                !string.Equals(TryGetStringProperty(read, "param", ""), "deviceinfo", StringComparison.Ordinal))
            {
                return false;
            }

            // A non-"ok" status or a reply without fw_ver is consumed but leaves the refresh
            // pending. The next poll then sends another request, until the attempt cap is reached.
            string status = TryGetStringProperty(read, "status", "");
            if (!string.Equals(status, "ok", StringComparison.Ordinal) ||
                !read.TryGetProperty("reply", out JsonElement reply) ||
                reply.ValueKind != JsonValueKind.Object ||
                string.IsNullOrWhiteSpace(TryGetStringProperty(reply, DeviceFirmwareVersionConfigKey, "")))
            {
                return true;
            }

            TryUpdateDeviceFirmwareVersion(reply);
            TryUpdateDeviceHardwareId(reply);
            // The display strings are formatted here, before marshalling, so the UI delegate only
            // assigns labels. A missing key leaves that label unchanged.
            string module = reply.TryGetProperty(ModuleVersionConfigKey, out JsonElement moduleValue)
                ? FormatModuleVersionDisplayText(moduleValue)
                : null;
            string board = reply.TryGetProperty(ConnectorBoardConfigKey, out JsonElement boardValue)
                ? FormatConnectorBoardDisplayText(boardValue)
                : null;
            // Cleared only after a complete reply, which stops further polls from requesting
            // again.
            lock (_deviceInfoRefreshSync) _deviceInfoRefreshPending = false;
            SafeInvoke(this, () =>
            {
                // Filling the hardware labels must not mark the configuration as edited, so change
                // tracking is suspended.
                ExecuteWithoutChangeTracking(() =>
                {
                    if (module != null) PanelHWModules.PCBversion.Text = module;
                    if (board != null) PanelHWModules.connectorboard.Text = board;
                    // The status is rewritten only if it still shows the refresh text, so a status
                    // set in the meantime (such as a pause or an update) is not overwritten.
                    if (COMstatus.Text == "Refreshing device information...")
                    {
                        COMstatus.Text = _firmwareProfile == null
                            ? LegacyConnectionStatusText
                            : _configReadExhausted
                                ? "Configuration failed (3/3)"
                                : ConfigReadisValid
                                    ? string.IsNullOrWhiteSpace(PortAvifound) ? "Connected" : PortAvifound
                                    : "Reading device configuration...";
                        COMstatus.BackColor = ConfigReadisValid ? Color.Green : Color.Yellow;
                    }
                });
            });
            AppendDebug("Device information refreshed; editable settings preserved." + Environment.NewLine);
            return true;
        }

        /// <summary>
        /// Touches controls directly, so it must run on the UI thread. It sends nothing while any
        /// other transfer or calibration exchange is open, so the deviceinfo reply never
        /// interleaves with it.
        /// </summary>
        private void TryRequestDeviceInformationRefresh()
        {
            if (_isShuttingDown ||
                !COMportOKtoUse ||
                _serialResetInProgress ||
                _manualComPauseActive ||
                _firmwareUpdateInProgress ||
                _configReadPending ||
                _dwoMaintenanceResetPending ||
                _pt100CalibrationSavePending ||
                _imuCalibrationWritePending ||
                !string.IsNullOrEmpty(_lastConfigWriteJson) ||
                (PanelIMU != null && PanelIMU.IsCalibrationTransferBusy))
            {
                return;
            }

            // Only checks that the port is open. The send itself happens later, outside this lock.
            lock (_serialPortSync)
            {
                if (_serialPort == null || !_serialPort.IsOpen) return;
            }

            // Traced from a schedule: the first poll sends attempt 1, and polls at least three
            // seconds apart send attempts 2 and 3. The next due poll finds three attempts, stops
            // the refresh and reports it as unavailable without sending.
            if (!TryBeginDeviceInformationRead(DateTime.UtcNow, out bool exhausted)) return;

            COMstatus.UseVisualStyleBackColor = false;
            COMstatus.BackColor = Color.Yellow;
            COMstatus.Text = exhausted ? "Device information unavailable" : "Refreshing device information...";
            if (exhausted)
            {
                AppendDebug("Device information refresh timed out after three attempts." + Environment.NewLine);
                return;
            }
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"deviceinfo\"}}");
        }

        /// <summary>
        /// Returns false when no refresh is pending or the last request is under three seconds old.
        /// Otherwise it either counts a new attempt and returns true, or, once the cap is reached,
        /// clears pending and returns true with `exhausted` set so the caller reports the timeout
        /// exactly once.
        /// </summary>
        private bool TryBeginDeviceInformationRead(DateTime nowUtc, out bool exhausted)
        {
            exhausted = false;
            lock (_deviceInfoRefreshSync)
            {
                if (!_deviceInfoRefreshPending ||
                    nowUtc - _lastDeviceInfoRequestUtc < TimeSpan.FromSeconds(3))
                {
                    return false;
                }

                exhausted = _deviceInfoRefreshAttempts >= MaxConfigReadAttempts;
                if (exhausted)
                {
                    _deviceInfoRefreshPending = false;
                    return true;
                }

                _deviceInfoRefreshAttempts++;
                _lastDeviceInfoRequestUtc = nowUtc;
                return true;
            }
        }

        /// <summary>
        /// Must run after all panels exist, because the forced update below enables and disables
        /// them.
        /// </summary>
        private void InitializeNavigationConnection()
        {
            _navigationConnectionInitialized = true;
            treeView1.ShowNodeToolTips = true;
            treeView1.BeforeSelect += NavigationConnectionBeforeSelect;
            UpdateNavigationConnectionState(force: true);
        }

        /// <summary>
        /// The checks and the port release happen under the lifecycle lock, so a reset or a second
        /// update cannot start in between. A refusal throws before any state is changed. After that
        /// point, every failure (closing app or the five-second wait) runs
        /// `EndFirmwareSerialAccess` and rethrows. The returned manual-pause state must be passed
        /// to `EndFirmwareSerialAccess` when the update finishes.
        /// </summary>
        private bool BeginFirmwareSerialAccess()
        {
            bool wasManuallyPaused;
            lock (_serialLifecycleSync)
            {
                if (_isShuttingDown ||
                    _serialResetInProgress ||
                    _firmwareUpdateInProgress)
                {
                    throw new InvalidOperationException("The serial connection is already busy.");
                }

                wasManuallyPaused = _manualComPauseActive;
                _firmwareUpdateInProgress = true;
                // Pausing before the release keeps automatic reconnect from taking the port back
                // while the update runs.
                _pause = true;
                ReleaseSerialPort(null);
            }

            try
            {
                LogSerialEvent("Firmware update: exclusive COM access requested");
                CompleteSerialDisconnect();
                SetComStatusAsync("Firmware update...", Color.Yellow, enableButton: true);

                Stopwatch wait = Stopwatch.StartNew();
                // The update starts only after every port being closed has finished closing. The
                // loop polls every 10 ms for up to 5000 ms.
                while (!_serialClosingPorts.IsEmpty)
                {
                    if (_isShuttingDown)
                        throw new OperationCanceledException("The application is closing.");
                    if (wait.ElapsedMilliseconds >= 5000)
                        throw new TimeoutException("The COM port has not been released. Firmware update was not started.");
                    Thread.Sleep(10);
                }

                return wasManuallyPaused;
            }
            catch
            {
                EndFirmwareSerialAccess(wasManuallyPaused);
                throw;
            }
        }

        /// <summary>
        /// A manual pause that existed before the update, or was requested during it, is kept.
        /// `_pause` then follows it, so automatic reconnect resumes only when no manual pause is
        /// active.
        /// </summary>
        private void EndFirmwareSerialAccess(bool wasManuallyPaused)
        {
            lock (_serialLifecycleSync)
            {
                _firmwareUpdateInProgress = false;
                _manualComPauseActive = wasManuallyPaused || _manualComPauseActive;
                _pause = _manualComPauseActive;
            }
            LogSerialEvent("Firmware update: exclusive COM access released; " +
                           (_manualComPauseActive ? "manual pause retained" : "automatic reconnect enabled"));
            if (_manualComPauseActive)
                SafeInvoke(this, UpdateComPauseAppearance);
            else
                SetComStatusAsync("Reconnect...", Color.Yellow, enableButton: true);
        }
        /// <summary>
        /// A leaf needs a connection unless it is "Firmware", "Resources" or "Debugging". A parent
        /// needs one only if all its children do. Null needs none.
        /// </summary>
        private static bool NavigationNodeRequiresConnection(TreeNode node)
        {
            if (node == null) return false;
            if (node.Nodes.Count > 0)
            {
                foreach (TreeNode child in node.Nodes)
                {
                    if (!NavigationNodeRequiresConnection(child)) return false;
                }
                return true;
            }
            return node.Name != "Firmware" &&
                node.Name != "Resources" &&
                node.Name != "Debugging";
        }

        /// <summary>
        /// Programmatic selection while the tree is being updated bypasses the check. A refused
        /// click forces a refresh so greying and tooltips catch up with the state that caused the
        /// refusal.
        /// </summary>
        private void NavigationConnectionBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (_isUpdatingNavigationTree || NavigationNodeAvailable(e.Node)) return;
            e.Cancel = true;
            UpdateNavigationConnectionState(force: true);
        }

        /// <summary>
        /// Returns early when the connection state, settings state and notice text all match the
        /// last applied values, unless forced or awaiting a configuration read, which also keeps an
        /// unavailable selection in place.
        /// </summary>
        private void UpdateNavigationConnectionState(bool force = false, bool awaitingConfigRead = false)
        {
            if (!_navigationConnectionInitialized || IsDisposed) return;
            bool ready = IsSerialConnectionReady();
            bool settingsReady = SettingsAvailable;
            string availabilityText = SettingsUnavailableText;
            if (!force && !awaitingConfigRead && _navigationConnectionReady == ready &&
                _navigationSettingsReady == settingsReady &&
                _navigationAvailabilityText == availabilityText)
            {
                return;
            }
            // True only on a change from not ready (or never applied) to ready;
            // `settingsBecameReady` works the same way for settings. Example: on the first call
            // after a logger connects, `_navigationConnectionReady` is null, so this is true and
            // the last panel is restored.
            bool becameReady = ready && !(_navigationConnectionReady ?? false);
            bool settingsBecameReady = settingsReady && !(_navigationSettingsReady ?? false);
            _navigationConnectionReady = ready;
            _navigationSettingsReady = settingsReady;
            _navigationAvailabilityText = availabilityText;
            UpdateNavigationNodeAppearance(treeView1.Nodes, ready);
            Control[] settingsPanels =
            {
                PanelHWModules, PanelNetwork, PanelStorage, PanelDateTime, PanelUI, PanelRS232,
                PanelCAN, PanelAnalog, PanelPT100, PanelIMU, PanelAWSS3, PanelMQTT, PanelSFTP,
                PanelCORA, PanelMqttCora, PanelDWO, PanelHUG, PanelConfiguration,
                PanelUserRawInput
            };
            foreach (Control panel in settingsPanels) panel.Enabled = settingsReady;
            // The device page works with the connection alone, but its name field and global
            // function stay locked until settings are available.
            PanelDevice.Enabled = ready;
            PanelDevice.DeviceName.ReadOnly = !settingsReady;
            PanelDevice.globalfct.Enabled = settingsReady;
            WriteCFG.Enabled = settingsReady;
            RevertChanges.Enabled = settingsReady;
            PanelDebugging.SetConfigurationAccess(settingsReady);
            if (_firmwareCompatibilityNotice == null)
            {
                _firmwareCompatibilityNotice = new Label
                {
                    Dock = DockStyle.Bottom,
                    Height = 70,
                    Padding = new Padding(12),
                    ForeColor = SystemColors.GrayText
                };
                PanelDevice.Controls.Add(_firmwareCompatibilityNotice);
            }
            _firmwareCompatibilityNotice.Text = availabilityText;
            _firmwareCompatibilityNotice.Visible = !settingsReady;
            PanelIdle.label1.Text = settingsReady ? string.Empty : availabilityText;

            // On a transition to ready, when nothing is selected while ready, or when settings
            // arrive while "General Setup" is shown (the fallback page), the last panel is
            // reopened. Otherwise, a selection that has become unavailable is dropped and the idle
            // panel is shown.
            bool shouldRestoreLastPanel = becameReady ||
                (ready && treeView1.SelectedNode == null) ||
                (settingsBecameReady && treeView1.SelectedNode?.Name == "General Setup");
            if (shouldRestoreLastPanel)
            {
                RestoreLastNavigationPanel();
            }
            else if (!awaitingConfigRead && !NavigationNodeAvailable(treeView1.SelectedNode))
            {
                treeView1.SelectedNode = null;
                HideNavigationPanels();
                SetFirmwareUpdatePanelActive(false);
                PanelIdle.Visible = true;
            }
            else if (treeView1.SelectedNode == null)
            {
                HideNavigationPanels();
                PanelIdle.Visible = true;
            }
            treeView1.Invalidate();
        }

        /// <summary>
        /// Falls back to "General Setup" when the remembered panel is missing or unavailable.
        /// `_lastNavigationPanelName` keeps pointing at the wanted panel, so it can still be
        /// reopened once settings become available.
        /// </summary>
        private void RestoreLastNavigationPanel()
        {
            TreeNode target = FindNodeByName(treeView1.Nodes, _lastNavigationPanelName) ??
                FindNodeByName(treeView1.Nodes, "General Setup");
            string unavailablePanelName = null;
            if (!NavigationNodeAvailable(target))
            {
                unavailablePanelName = _lastNavigationPanelName;
                target = FindNodeByName(treeView1.Nodes, "General Setup");
            }
            if (target == null) return;
            for (TreeNode parent = target.Parent; parent != null; parent = parent.Parent) parent.Expand();
            // Assigning the node that is already selected raises no selection event, so the
            // handler is called directly to show its panel again.
            if (ReferenceEquals(treeView1.SelectedNode, target)) treeView1_AfterSelect(treeView1, new TreeViewEventArgs(target));
            else treeView1.SelectedNode = target;
            target.EnsureVisible();
            if (unavailablePanelName != null) _lastNavigationPanelName = unavailablePanelName;
        }

        /// <summary>
        /// Every panel is hidden before another is shown. The RS232 flag is cleared because its
        /// panel is no longer visible.
        /// </summary>
        private void HideNavigationPanels()
        {
            PanelIdle.Visible = false;
            PanelNotAvailable.Visible = false;
            PanelDevice.Visible = false;
            PanelNetwork.Visible = false;
            PanelStorage.Visible = false;
            PanelAWSS3.Visible = false;
            PanelStorage.Visible = false;
            PanelMQTT.Visible = false;
            PanelMqttCora.Visible = false;
            PanelFWUpdate.Visible = false;
            PanelHWModules.Visible = false;
            PanelDebugging.Visible = false;
            PanelSFTP.Visible = false;
            PanelRS232.Visible = false;
            PanelCAN.Visible = false;
            PanelIMU.Visible = false;
            PanelPT100.Visible = false;
            PanelAnalog.Visible = false;
            PanelUI.Visible = false;
            PanelCORA.Visible = false;
            PanelDWO.Visible = false;
            PanelHUG.Visible = false;
            PanelResources.Visible = false;
            PanelDateTime.Visible = false;
            PanelUserRawInput.Visible = false;
            PanelConfiguration.Visible = false;
            _isRs232PanelActive = false;
        }

        /// <summary>
        /// Walks the whole tree recursively, greying each unavailable node and giving it the
        /// current reason as its tooltip. Available nodes get an empty tooltip.
        /// </summary>
        private void UpdateNavigationNodeAppearance(TreeNodeCollection nodes, bool ready)
        {
            foreach (TreeNode node in nodes)
            {
                bool unavailable = !NavigationNodeAvailable(node);
                node.ForeColor = unavailable ? SystemColors.GrayText : SystemColors.WindowText;
                node.ToolTipText = unavailable ? SettingsUnavailableText : string.Empty;
                UpdateNavigationNodeAppearance(node.Nodes, ready);
            }
        }

        /// <summary>
        /// Set when a resetinfo request is sent, together with a deadline five seconds later.
        /// </summary>
        private volatile bool _resetDiagnosticsPending;
        private DateTime _resetDiagnosticsDeadlineUtc;

        /// <summary>
        /// A second request while one is pending is ignored. The request is refused with a message
        /// when there is no connection, communication is paused, a firmware update runs, or a
        /// configuration read or unacknowledged write is open. The resetinfo command passes
        /// `FirmwareAllowsCommand` even without a firmware profile, so diagnostics also work on
        /// unsupported firmware.
        /// </summary>
        private void PanelDebugging_ResetDiagnosticsReadRequested(object sender, EventArgs e)
        {
            if (_resetDiagnosticsPending) return;
            if (!IsSerialConnectionReady() || _pause || _firmwareUpdateInProgress)
            {
                PanelDebugging.SetResetDiagnostics(
                    "Connect the logger and resume communication first.", false);
                return;
            }
            if (_configReadPending || !string.IsNullOrEmpty(_lastConfigWriteJson))
            {
                PanelDebugging.SetResetDiagnostics(
                    "Wait until the configuration transfer has finished, then try again.", false);
                return;
            }

            _resetDiagnosticsPending = true;
            _resetDiagnosticsDeadlineUtc = DateTime.UtcNow.AddSeconds(5);
            PanelDebugging.SetResetDiagnostics("Reading reset diagnostics...", true);
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"resetinfo\"}}");
        }
    }
}
