/*
 * Holds the form's shared static state and the data shapes behind its configuration screens:
 * locks, a set of closing ports, a debug text buffer and a queue of received JSON strings for the
 * serial link; fixed poll intervals and timeouts; lists of setting and display names; and a
 * navigation tree with per-variant hidden nodes. The tree is declared once from immutable
 * NavigationNodeDefinition values whose fluent methods return filtered copies. ConfigStruct
 * mirrors the device configuration for System.Text.Json, and each write wrapper nests its payload
 * under a cfgWriteAvi key. TryGetRs232BaudRate decides whether a baud rate comes from the loaded
 * configuration or from text the user typed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// All these fields are static, so every Form1 instance shares one set of locks, one debug
        /// buffer and one JSON queue.
        /// </summary>
        private static readonly object _serialLifecycleSync = new object();
        /// <summary>
        /// ConcurrentDictionary lets several threads add and remove entries without an outside
        /// lock; with a byte value it can serve as a thread-safe set of connections keyed by
        /// reference or by the type's own equality.
        /// </summary>
        private static readonly ConcurrentDictionary<SerialPortConnection, byte> _serialClosingPorts = new ConcurrentDictionary<SerialPortConnection, byte>();
        /// <summary>
        /// StringBuilder is not thread-safe, so writers on different threads must agree on a lock
        /// before appending or reading it.
        /// </summary>
        private static readonly StringBuilder _serialDebugBuffer = new StringBuilder();
        private static readonly object _serialPortSync = new object();
        private static readonly object _serialInputSync = new object();
        private static readonly object _receivedJsonSync = new object();
        /// <summary>
        /// Queue&lt;string&gt; is not thread-safe; enqueues from a receiving thread and dequeues on
        /// the UI thread must both go through _receivedJsonSync.
        /// </summary>
        private static readonly Queue<string> _receivedJsonMessages = new Queue<string>();
        private static readonly object _debugOutputSync = new object();
        /// <summary>
        /// Matches an ANSI CSI escape sequence: ESC, '[', any run of digits, ';' or '?', optional
        /// intermediate bytes from space to '/', and one final byte from '@' to '~'. In
        /// "\x1B[0;32mI (12) main: ok\x1B[0m" it matches "\x1B[0;32m" and "\x1B[0m", leaving the
        /// log text between them.
        /// </summary>
        private static readonly Regex _ansiEscapeSequenceRegex = new Regex(@"\x1B\[[0-9;?]*[ -/]*[@-~]", RegexOptions.Compiled);

        /// <summary>
        /// Poll cadences for the live status views; the IMU is sampled ten times a second, most
        /// other readouts once every one or two seconds.
        /// </summary>
        private static readonly TimeSpan _imuPollInterval = TimeSpan.FromMilliseconds(100);
        private static readonly TimeSpan _usbStickInfoPollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan _usbMscDiagnosticPollInterval = TimeSpan.FromSeconds(2);
        /// <summary>
        /// At the 2 s diagnostic poll interval, this 10 minute limit allows up to 300 polls.
        /// </summary>
        private static readonly TimeSpan _usbMscDiagnosticTimeout = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan _wifiInfoPollInterval = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan _internetPingPollInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// At the 1 s ping interval, this 25 s limit spans 25 polls.
        /// </summary>
        private static readonly TimeSpan _internetPingTimeout = TimeSpan.FromSeconds(25);
        private static readonly TimeSpan _bufferInfoPollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan _can1LossInfoPollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan _deviceTimePollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan _gpsGnssStatusPollInterval = TimeSpan.FromSeconds(2);
        /// <summary>
        /// A configuration read is re-requested every 3 s, and 30 s covers ten such intervals
        /// before the reply counts as overdue.
        /// </summary>
        private static readonly TimeSpan _configReadRetryInterval = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan _configReadReplyTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// A reply counts as complete after 750 ms with no new input, but the wait for that silence
        /// is capped at 4 s so a chatty device cannot hold it open.
        /// </summary>
        private static readonly TimeSpan _configReadQuietPeriod = TimeSpan.FromMilliseconds(750);
        private static readonly TimeSpan _configReadMaximumQuietWait = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Delays that give the device time to restart after a hardware reset or a configuration
        /// restore before it is read again.
        /// </summary>
        private static readonly TimeSpan _hardwareResetConfigReadDelay = TimeSpan.FromSeconds(4);
        private static readonly TimeSpan _configurationRestoreRebootDelay = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan _configurationRestoreReadScheduleDelay = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Holds the CAN 2 settings that ConfigStruct declares as nullable with WhenWritingNull, so
        /// they are left out of written JSON while null. nameof yields the C# property name, which
        /// is also the JSON key only because none of these carries a JsonPropertyName attribute.
        /// Comparison is ordinal and case-sensitive.
        /// </summary>
        private static readonly HashSet<string> OptionalCan2Settings = new HashSet<string>(StringComparer.Ordinal)
        {
            nameof(ConfigStruct.can_ext_term),
            nameof(ConfigStruct.can0_filter_en),
            nameof(ConfigStruct.can_ext_listen_only),
            nameof(ConfigStruct.can_ext_no_ack)
        };

        /// <summary>
        /// All ten CAN 2 setting names, including the four optional ones above plus mcp_speed,
        /// which is nullable, and the non-nullable ID range and format fields.
        /// </summary>
        private static readonly string[] Can2ConfigurationSettings =
        {
            nameof(ConfigStruct.can_ext_en),
            nameof(ConfigStruct.mcp_speed),
            nameof(ConfigStruct.can0_format),
            nameof(ConfigStruct.log_can_ext_dest),
            nameof(ConfigStruct.can_ext_term),
            nameof(ConfigStruct.can0_filter_en),
            nameof(ConfigStruct.can0_id_start),
            nameof(ConfigStruct.can0_id_end),
            nameof(ConfigStruct.can_ext_listen_only),
            nameof(ConfigStruct.can_ext_no_ack)
        };

        /// <summary>
        /// Plain strings rather than nameof, because none of these keys is a ConfigStruct property;
        /// the default System.Text.Json deserializer skips unknown keys, so these values cannot be
        /// bound through that struct.
        /// </summary>
        private static readonly string[] DeviceHardwareIdConfigKeys =
        {
            "hw_id",
            "hardware_id",
            "hw_mac"
        };

        /// <summary>
        /// Case-insensitive, so "hug 5.0" and "HUG 5.0" both count as valid. Some names here, such
        /// as "M53766", have no entry in NavigationVisibilityProfiles, and that dictionary also has
        /// keys, "CORA" and "DWO", that are not in this set.
        /// </summary>
        private static readonly HashSet<string> ValidGlobalFunctionDisplayNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "generic",
            "C51076",
            "C51014",
            "M53766",
            "M53766-HUG",
            "HUG 5.0",
            "CORA 5.0",
            "DWO 5.0"
        };

        /// <summary>
        /// CAN 1 storage format labels, compared case-insensitively.
        /// </summary>
        private static readonly HashSet<string> ValidCan1StorageFormatDisplayNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "OFF",
            "CSV (Text)",
            "Vector (ASC)",
            "Lorsatec (HEX)",
            "NMEA0183",
            "NMEA alike",
            "CSV (Text)(HUG)"
        };

        /// <summary>
        /// Built once when the type is initialized; Path.Combine only joins the parts and does not
        /// create the CyteTo folder.
        /// </summary>
        private static readonly string DebugLogFilePath = Path.Combine(Path.GetTempPath(), "CyteTo", "CyteTo-debug.log");
        /// <summary>
        /// Splits a device log line into a level letter (I, W, E, V or D), the number in
        /// parentheses, and the rest. For "W (5120) wifi: retry" the groups are "W", "5120" and
        /// "wifi: retry". Without RegexOptions.Multiline, ^ and $ anchor the whole string, so a
        /// multi-line chunk does not match.
        /// </summary>
        private static readonly Regex _espLogTimestampRegex = new Regex(@"^([IWEVD]) \((\d+)\) (.*)$", RegexOptions.Compiled);

        /// <summary>
        /// Top-level groups hold child pages. The first argument is the Name that visibility
        /// profiles refer to, and the second is the Text. ForHardwareFeatures and ForArticles
        /// attach filters to a child, and HideIfEmpty marks a group that may disappear once all of
        /// its children are filtered out. Core Settings and Support are not marked this way.
        /// Because each fluent call copies every other field, the MQTT (Light) node keeps both its
        /// article filter and its feature filter.
        /// </summary>
        private static readonly IReadOnlyList<NavigationNodeDefinition> NavigationTreeDefinitions = new[]
        {
                new NavigationNodeDefinition("Core Settings", "Core settings",
                    new NavigationNodeDefinition("General Setup", "General Setup"),
                    new NavigationNodeDefinition("HW Modules", "System Modules"),
                    new NavigationNodeDefinition("WiFi Network", "WiFi Network")
                        .ForHardwareFeatures("WiFi"),
                    new NavigationNodeDefinition("USB Storage", "USB Storage"),
                    new NavigationNodeDefinition("Time and Date", "Time Date"),
                    new NavigationNodeDefinition("UI-LED-Key", "UI (Key, LED)")),

                new NavigationNodeDefinition("Interfaces", "Interfaces",
                    new NavigationNodeDefinition("RS232", "RS232/RS485")
                        .ForHardwareFeatures("RS232/RS485"),
                    new NavigationNodeDefinition("CAN", "CAN-Bus")
                        .ForHardwareFeatures("CAN"),
                    new NavigationNodeDefinition("Analog", "Analog")
                        .ForHardwareFeatures("ADS1115"))
                    .HideIfEmpty(),

                new NavigationNodeDefinition("Sensors", "Sensors",
                    new NavigationNodeDefinition("IMU", "IMU")
                        .ForHardwareFeatures("MPU9250"),
                    new NavigationNodeDefinition("PT100", "PT100")
                        .ForHardwareFeatures("MAX31865"))
                    .HideIfEmpty(),

                new NavigationNodeDefinition("CloudService", "Cloud services",
                    new NavigationNodeDefinition("AWSS3", "S3 (AWS)")
                        .ForHardwareFeatures("AWS S3"),
                    new NavigationNodeDefinition("MQTT", "MQTT (AWS)")
                        .ForHardwareFeatures("AWS MQTT"),
                    new NavigationNodeDefinition("MqttCora", "MQTT (Light)")
                        .ForArticles("CORA 5.0")
                        .ForHardwareFeatures("CORA MQTT"),
                    new NavigationNodeDefinition("sFTP", "FTP / sFTP")
                        .ForHardwareFeatures("FTP/SFTP"))
                    .HideIfEmpty(),

                new NavigationNodeDefinition("Customer", "Customer specific",
                    new NavigationNodeDefinition("CORA", "Northwind CORA")
                        .ForArticles("CORA 5.0"),
                    new NavigationNodeDefinition("DWO", "Northwind DWO")
                        .ForArticles("DWO 5.0"),
                    new NavigationNodeDefinition("HUG", "HUG 5.0")
                        .ForArticles("HUG 5.0"))
                    .HideIfEmpty(),

                new NavigationNodeDefinition("Support", "Support",
                    new NavigationNodeDefinition("Configuration", "Configuration"),
                    new NavigationNodeDefinition("Resources", "Resources"),
                    new NavigationNodeDefinition("Debugging", "Debugging"),
                    new NavigationNodeDefinition("UserCommands", "Manual commands"),
                    new NavigationNodeDefinition("Firmware", "Firmware"))
        };

        /// <summary>
        /// Maps a variant name, matched case-insensitively, to node Names it hides. The hidden
        /// names are matched ordinally, so they must match the tree's Name casing exactly. For
        /// example, "C51076" hides the "CAN" page and the whole "Customer" group, while "generic"
        /// hides nothing.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, NavigationVisibilityProfile> NavigationVisibilityProfiles =
            new Dictionary<string, NavigationVisibilityProfile>(StringComparer.OrdinalIgnoreCase)
            {
                ["generic"] = new NavigationVisibilityProfile(
                ),
                ["C51076"] = new NavigationVisibilityProfile(
                    "CAN", "Customer"),
                ["C51014"] = new NavigationVisibilityProfile(
                    "CAN", "Customer"),
                ["CORA"] = new NavigationVisibilityProfile(
                    "AWSS3", "DWO"),
                ["CORA 5.0"] = new NavigationVisibilityProfile(
                    "AWSS3", "DWO"),
                ["DWO"] = new NavigationVisibilityProfile(
                    "CORA"),
                ["DWO 5.0"] = new NavigationVisibilityProfile(
                    "CORA")
            };

        /// <summary>
        /// Sits beside DebugLogFilePath in the same temp folder, with its own lock so serial
        /// logging and debug logging do not block each other.
        /// </summary>
        private static readonly string SerialLogFilePath = Path.Combine(Path.GetTempPath(), "CyteTo", "CyteTo-serial.log");
        private static readonly object _serialLogSync = new object();

        /// <summary>
        /// Looks up the loaded value for key first; with none it returns false, even if the user
        /// has typed in the box. When box is not in _rs232BaudEditedControls, it returns the loaded
        /// value unchanged. Otherwise it parses the box text after removing '.', ',', spaces,
        /// no-break spaces and narrow no-break spaces, so "115.200" and "1 000 000" give 115200 and
        /// 1000000. NumberStyles.None accepts digits only, so "-9600", "9600 baud" and values above
        /// uint.MaxValue fail, and a parsed 0 is rejected.
        /// </summary>
        private bool TryGetRs232BaudRate(string key, ComboBox box, out uint baud)
        {
            // An out parameter must be assigned on every path; this keeps baud at 0 on the early
            // false return.
            baud = 0;
            if (!_loadedRs232BaudRates.ContainsKey(key))
                return false;

            if (!_rs232BaudEditedControls.Contains(box))
                return _loadedRs232BaudRates.TryGetValue(key, out baud);

            return uint.TryParse(box.Text.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("\u00A0", "").Replace("\u202F", ""), NumberStyles.None, CultureInfo.InvariantCulture, out baud) && baud != 0;
        }

        #region GPS system status sample
        /// <summary>
        /// A JsonElement stays usable only while its JsonDocument is undisposed, unless it came
        /// from Clone(). ReceivedUtc records when the sample arrived.
        /// </summary>
        private sealed class GpsSystemStatusSample
        {
            public JsonElement Status { get; set; }
            public DateTime ReceivedUtc { get; set; }
        }
        #endregion

        /// <summary>
        /// Immutable node description; each fluent method returns a new instance, so the static
        /// tree is built from copies and never changes after type initialization.
        /// </summary>
        private sealed class NavigationNodeDefinition
        {
            public string Name { get; }
            public string Text { get; }
            public IReadOnlyList<NavigationNodeDefinition> Children { get; }
            public IReadOnlyCollection<string> ArticleNumbers { get; }
            public IReadOnlyCollection<string> HardwareFeatures { get; }
            public bool HideWhenEmpty { get; }

            /// <summary>
            /// With this constructor a node starts with no article or feature filters and is not
            /// hidden when empty; the filters can only be added through the fluent methods.
            /// </summary>
            public NavigationNodeDefinition(string name, string text, params NavigationNodeDefinition[] children)
                : this(name, text, children, Array.Empty<string>(), Array.Empty<string>(), false)
            {
            }

            /// <summary>
            /// Private, so the fluent methods are the only way to set filters or the hide flag.
            /// </summary>
            private NavigationNodeDefinition(
                string name,
                string text,
                IReadOnlyList<NavigationNodeDefinition> children,
                IReadOnlyCollection<string> articleNumbers,
                IReadOnlyCollection<string> hardwareFeatures,
                bool hideWhenEmpty)
            {
                Name = name;
                Text = text;
                // Passing an explicit null to a params parameter gives a null array; substituting
                // empty collections means tree walks never need null checks.
                Children = children ?? Array.Empty<NavigationNodeDefinition>();
                ArticleNumbers = articleNumbers ?? Array.Empty<string>();
                HardwareFeatures = hardwareFeatures ?? Array.Empty<string>();
                HideWhenEmpty = hideWhenEmpty;
            }

            /// <summary>
            /// Replaces the article list instead of appending to it, so calling it twice keeps only
            /// the second list, and calling it with no arguments clears the list.
            /// </summary>
            public NavigationNodeDefinition ForArticles(params string[] articleNumbers)
                => new NavigationNodeDefinition(Name, Text, Children, articleNumbers, HardwareFeatures, HideWhenEmpty);

            /// <summary>
            /// Same replacement rule as ForArticles, applied to the hardware feature list.
            /// </summary>
            public NavigationNodeDefinition ForHardwareFeatures(params string[] hardwareFeatures)
                => new NavigationNodeDefinition(Name, Text, Children, ArticleNumbers, hardwareFeatures, HideWhenEmpty);

            /// <summary>
            /// Only sets the flag; no member can clear it again.
            /// </summary>
            public NavigationNodeDefinition HideIfEmpty()
                => new NavigationNodeDefinition(Name, Text, Children, ArticleNumbers, HardwareFeatures, true);
        }

        /// <summary>
        /// Lists the node Names a variant hides.
        /// </summary>
        private sealed class NavigationVisibilityProfile
        {
            public HashSet<string> HiddenNodeNames { get; }

            public NavigationVisibilityProfile(params string[] hiddenNodeNames)
            {
                // Duplicate names collapse into one entry, and a call with no names gives an empty
                // set, which hides nothing.
                HiddenNodeNames = new HashSet<string>(hiddenNodeNames ?? Array.Empty<string>(), StringComparer.Ordinal);
            }
        }

        /// <summary>
        /// The lowercase property names become JSON keys as written. The defaults "DWO" and 1
        /// remain when the JSON omits those keys, because the deserializer constructs the object
        /// first and then sets only the keys that are present. A property typed object deserializes
        /// to a JsonElement and serializes using its runtime type.
        /// </summary>
        public sealed class CustomerConfiguration
        {
            public string type { get; set; } = "DWO";
            public int version { get; set; } = 1;
            public object settings { get; set; }
        }

        /// <summary>
        /// A value type, so assigning it copies every field, but strings and the
        /// CustomerConfiguration reference stay shared between copies. Properties without
        /// attributes are always written, even at their default value. Only the nullable ones
        /// marked WhenWritingNull can be left out of a write.
        /// </summary>
        public struct ConfigStruct
        {
            //--------------- Device (DevName/HWID/Version/DevConfig) ---------------- 
            public string dev_nm {get; set;}
            public string module_ver {get; set;}
            public string connector_board {get; set;}
            public bool wifi_pwr {get; set;}
            public bool lte_pwr {get; set;}
            public bool usb_pwr {get; set;}
            public int led_src {get; set;}
            public int led_brt {get; set;}
            public bool buzzer_en {get; set;} 
            public string button_action {get; set;}
            public string imu_en {get;set;}
            public int analog_input_mode {get; set;}

            // analog sensors
            public double analog_slope_4 {get; set;}
            public double analog_offset_4 {get; set;}
            public int analog_gain_4 {get; set;}
            public double analog_slope_3 {get; set;}
            public double analog_offset_3 {get; set;}
            public int analog_gain_3 {get; set;}
            public int analog_gain_1 {get; set;}
            public int analog_gain_2 {get; set;}
            public string ads1115_en {get; set;}
            public double analog_rate_hz {get; set;}
            public int analog_store_format {get; set;}
            public double analog_offset_1 {get; set;}
            public double analog_slope_1 {get; set;}
            public double analog_offset_2 {get; set;}
            public double analog_slope_2 {get; set;}

            // PT100 sensors
            public string pt100_en {get; set;}
            public string sc18is606_en {get; set;}
            public string pt100_sensor_type {get; set;}
            public double pt100_rate_hz {get; set;}
            public double pt100_offset {get; set;}
            public double pt100_slope {get; set;}
            public int pt100_store_format {get; set;}

            // IMU sensors
            public string imu_sleep_en {get; set;}
            public string sys_rv3032_en {get; set;}
            public string sys_pca9538_en {get; set;}
            public int imu_acc_g {get; set;}
            public int imu_store_format {get; set;}
            public int imu_rate_hz {get; set;}
            public int imu_lpf_hz {get; set;}
            public int imu_acc_offset_x {get; set;}
            public int imu_acc_offset_y {get; set;}
            public int imu_acc_offset_z {get; set;}
            public double imu_acc_gain_x {get; set;}
            public double imu_acc_gain_y {get; set;}
            public double imu_acc_gain_z {get; set;}


            //---------------Interfaces (RS232 A/B, CAN internal/external) ---------------- 
            public bool rs232a_en { get; set; }
            public bool rs232b_en { get; set; }

            public bool rs232a_loopback { get; set; }
            public bool rs232b_loopback { get; set; }

            //---------------CAN-BUS Interfaces---------------- 
            public bool can_ext_en {get; set;}
            public bool can_int_en {get; set;}
            public int can_int_term { get; set; }
            public uint twai_speed {get; set;}
            //--------------------------------------------------------------------
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public int? mcp_speed { get; set; }
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public bool? can0_filter_en { get; set; }
            public uint can0_id_start {get; set;}
            public uint can0_id_end {get; set;}
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public bool? can_ext_term { get; set; }
            
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public bool? can_ext_listen_only { get; set; }
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public bool? can_ext_no_ack { get; set; }

            /// <summary>
            /// Nullable and omitted when null, but it appears in neither CAN 2 name list.
            /// </summary>
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public int? can0_protocol { get; set; }
            public int can0_format {get; set;}
            public int can1_format { get; set; }
            public bool can1_filter_en { get; set; }
            public int can1_filter_mode { get; set; }
            public uint can1_id_start { get; set; }
            public uint can1_id_end { get; set; }
            public int log_can_ext_dest {get; set;}
            public int log_can_int_dest {get; set;}

            //---------------USB Storage --------------
            public bool sys_lg {get; set;}
            public int f1_mtd {get; set;}
            public bool f1_pfx {get; set;}
            public string folder_name {get; set;}

            // Filesystem storage selection
            public bool fastmount { get; set; }

            // Host-side grouped serial-output enables.
            public bool log_ringbuffer_en { get; set; }
            public bool log_usb_serial_en { get; set; }
            public bool log_file_storage_en { get; set; }
            public bool log_wifi_en { get; set; }
            public bool log_bluetooth_en { get; set; }

            //---------------CLOUD-Services --------------

            public bool sftp_en {get; set;}
            public bool aws_s3_upload_en { get; set; }
            public bool aws_mqtt_en { get; set; }

            /// <summary>
            /// Omitted from written JSON while null.
            /// </summary>
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public int? cora_mqtt_interval { get; set; }

            public string aws_broker { get; set; }
            public int aws_port { get; set; }
            public int ftp_upload_mode {get; set;}
            public string ftp_server {get; set;}
            public int ftp_port {get; set;}
            public string ftp_user {get; set;} 
            public string ftp_pass { get; set; }
            public int ftp_protocol {get; set;}
            public bool ftp_fw_update_en {get; set;}
            public bool ftp_include_dbg_en {get; set;}
            public string ftp_remote_dir {get; set;}
            public string sftp_hostkey_fp {get; set;}
            public bool ftp_srv_en {get; set;}
            public int ftp_srv_port {get; set;}
            public string ftp_srv_user {get; set;}
            public string ftp_srv_pass {get;set;}

            //----------RS232 Configs [rs232]----(split into A & B)
            public uint rs232a_baud { get; set; }
            public uint rs232b_baud { get; set; }

            /// <summary>
            /// Byte fields accept only JSON numbers from 0 to 255; System.Text.Json throws
            /// JsonException for a value outside that range.
            /// </summary>
            public byte rs232a_data_bits { get; set; }
            public byte rs232a_parity { get; set; }
            public byte rs232a_stop_bits { get; set; }

            public int rs232a_flow_ctrl { get; set; }
            public int rs232a_protocol { get; set; }
            public int rs232a_storage_format { get; set; }
            public uint rs232a_agg_delay_ms { get; set; }
            public uint rs232a_gps_sample_rate_ms { get; set; }

            public byte rs232b_data_bits { get; set; }
            public byte rs232b_parity { get; set; }
            public byte rs232b_stop_bits { get; set; }
            public int rs232b_flow_ctrl { get; set; }
            public int rs232b_protocol { get; set; }
            public int rs232b_storage_format { get; set; }
            public uint rs232b_agg_delay_ms { get; set; }
            public uint rs232b_gps_sample_rate_ms { get; set; }

            public string global_fn { get; set; }

            /// <summary>
            /// Left out of written JSON while null, as are the string fields below that carry the
            /// same attribute.
            /// </summary>
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public CustomerConfiguration customer { get; set; }

            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string cora_id { get; set; }

            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string driver { get; set; }

            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string testplan { get; set; }

            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string vehicle { get; set; }

            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string notes { get; set; }

            // Time synchronization
            public bool time_sntp_en { get; set; }
            public bool time_gps_en { get; set; }
            public bool time_slew_en { get; set; }
            public string time_sntp_server { get; set; }
            public int time_tz_offset_min { get; set; }

            //---------------WiFi Network (SSID/passphrase and IPv4 Addr) ----------------
            public string wifi_ssid { get; set; }
            public string wifi_pass { get; set; }
            public int wifi_power_mode { get; set; }
            public string wifi_encrypt { get; set; }
            /// <summary>
            /// The JSON key is "WiFi-mDNSenabled", not the property name, so code that looks up
            /// settings by nameof would not find this one in raw JSON.
            /// </summary>
            [JsonPropertyName("WiFi-mDNSenabled")]
            public bool wifi_mdns_enabled { get; set; }

            // IPv4 Static
            public bool en_st_ip { get; set; }
            public string st_ip { get; set; }
            public string st_gw { get; set; }
            public string st_msk { get; set; }
            public string st_dns { get; set; }

            //---------------CAN frame (CAN Speed) ------------------------------------
            public int can_clock {get; set;}
            public int can_speed {get; set;}

            //---------------DataLogger levels ----------------

            //general log levels
            public int log_master_level { get; set; }
            public int log_dac_i2c_level { get; set; }
            public int log_spi_level { get; set; }
            public int log_rtc_level { get; set; }
            public int log_dac_rs232_level { get; set; }
            public int log_dast_level { get; set; }
            public int log_main_level { get; set; }

            public int log_sftp_level { get; set; }
            public int log_firmware_update_level { get; set; }
            public int log_buffer_level { get; set; }
            public int log_serial_console_thread_level { get; set; }
            public int log_dac_spi_can_level { get; set; }
            public int log_thread3_level { get; set; }
            public int log_avi_configuration_level { get; set; }
            public int log_led_strip_level { get; set; }

            public int log_aws_iot_mqtts_level { get; set; }
            public int log_mqtt_level { get; set; }
            public int log_transport_base_level { get; set; }
            public int log_esp_tls_level { get; set; }
            public int log_mqtt_client_level { get; set; }

            public int log_wifi_manager_level { get; set; }
            public int log_https_handle_file_upload_level { get; set; }
        } //End of Struct~ConfigStruct

        // Wrapper for device configuration
        public struct ConfigWrapper
        {
            /// <summary>
            /// Serializes as an object with a single cfgWriteAvi key holding the full
            /// configuration.
            /// </summary>
            public ConfigStruct cfgWriteAvi { get; set; }
        }

        // Calibration-only values: IMU accelerometer offsets and gains.
        public struct ImuCalibrationConfigStruct
        {
            /// <summary>
            /// Same names and types as the IMU calibration fields in ConfigStruct, so the device
            /// sees the same keys whichever wrapper sends them.
            /// </summary>
            public int imu_acc_offset_x { get; set; }
            public int imu_acc_offset_y { get; set; }
            public int imu_acc_offset_z { get; set; }
            public double imu_acc_gain_x { get; set; }
            public double imu_acc_gain_y { get; set; }
            public double imu_acc_gain_z { get; set; }
        }

        // Wrapper for calibration-only writes
        public struct ImuCalibrationConfigWrapper
        {
            /// <summary>
            /// Uses the same cfgWriteAvi key as ConfigWrapper, but only these six values are sent.
            /// </summary>
            public ImuCalibrationConfigStruct cfgWriteAvi { get; set; }
        }

        /// <summary>
        /// Sequential layout keeps X before Y as two 32-bit integers, matching the Win32 POINT
        /// structure for interop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
