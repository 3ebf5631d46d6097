using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;  // Für Serial Communication
using System.Text.Json; // for .NET Framework 4.2 or lower use: using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Management;
using System.Text.RegularExpressions;
using CyteTo.Properties;
using System.Net.Http;            // Updateprüfung
using System.Xml.Linq;
using SysThreading = System.Threading;


using static CyteTo.UpdateChecker;
using ESP32SerialUpload;       // Für eigenständige Serielle Firmware Updateris Updateprüfung
using System.Runtime.InteropServices; // TrackBars
using System.Media;           // sirene
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;

namespace CyteTo
{
    // ------------------------------------------------------------
    // Main application window for the Lorsatec 50 Companion.
    // ------------------------------------------------------------
    public partial class Form1 : Form
    {
        // Append every serial debug line until we can safely flush the ring buffer.
        private static readonly StringBuilder _serialDebugBuffer = new StringBuilder();
        // Guard every SerialPort operation because UI events and reader work share the same instance.
        private static readonly object _serialPortSync = new object();
        // Guard incoming serial byte reads separately from command writes for ESP32 firmware flashing.
        private static readonly object _serialInputSync = new object();
        // Keep every completed JSON line until the user or processing thread consumes it.
        private static readonly object _receivedJsonSync = new object();
        // Preserve received JSON command/status lines in case a full line lands mid-read.
        private static readonly Queue<string> _receivedJsonMessages = new Queue<string>();
        // Keep diagnostic console/debug output from being written concurrently.
        private static readonly object _debugOutputSync = new object();
        // Removes console ANSI color and movement sequences before debug/log display.
        private static readonly Regex _ansiEscapeSequenceRegex = new Regex(
            @"\x1B\[[0-9;?]*[ -/]*[@-~]",
            RegexOptions.Compiled);
        // IMU polling is delayed after text commands so JSON responses are not interleaved.
        private static readonly TimeSpan _imuPollInterval = TimeSpan.FromMilliseconds(100);
        // USB stick metadata is polled slowly; device commands intentionally wait for responses.
        private static readonly TimeSpan _usbStickInfoPollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan _usbMscDiagnosticPollInterval = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan _usbMscDiagnosticTimeout = TimeSpan.FromMinutes(10);
        // Wi-Fi status is polled slowly to show SSID/RSSI without flooding the serial console.
        private static readonly TimeSpan _wifiInfoPollInterval = TimeSpan.FromSeconds(2);
        // Internet connectivity is rechecked periodically while the device is connected.
        private static readonly TimeSpan _internetPingPollInterval = TimeSpan.FromSeconds(1);
        // Service-side ping/DNS checks need extra time before the UI reports a failure.
        private static readonly TimeSpan _internetPingTimeout = TimeSpan.FromSeconds(25);
        // Buffer limits are shown from firmware status and refreshed about once per second.
        private static readonly TimeSpan _bufferInfoPollInterval = TimeSpan.FromSeconds(1);
        // CAN1 frame-loss status is polled until the device time is configured.
        private static readonly TimeSpan _can1LossInfoPollInterval = TimeSpan.FromSeconds(1);
        // GPS/time-sync status is visible all the time so operators can confirm device time health.
        private static readonly TimeSpan _deviceTimePollInterval = TimeSpan.FromSeconds(1);
        // GNSS satellite/signal counters are lightweight and are refreshed with the visible clock.
        private static readonly TimeSpan _gpsGnssStatusPollInterval = TimeSpan.FromSeconds(1);
        // msg_get_param may fail while time sync still reports IN_PROGRESS, so retry before showing a controlled error.
        private static readonly TimeSpan _configReadRetryInterval = TimeSpan.FromSeconds(3);
        // Config reads extend their quiet deadline while serial bytes are still arriving.
        private static readonly TimeSpan _configReadQuietPeriod = TimeSpan.FromMilliseconds(750);
        private static readonly TimeSpan _configReadMaximumQuietWait = TimeSpan.FromSeconds(4);
        // Hardware resets shown as standby can delay management JSON briefly; recover without touching boot DTE.
        private static readonly TimeSpan _hardwareResetConfigReadDelay = TimeSpan.FromSeconds(4);
        // Give the destructive uploaded-file restore one persisted write plus device log/USB settling time.
        private static readonly TimeSpan _configurationRestoreRebootDelay = TimeSpan.FromSeconds(2);
        // Let the destructive uploaded-file restore, its reset, and boot logging finish before the first read.
        private static readonly TimeSpan _configurationRestoreReadScheduleDelay = TimeSpan.FromMilliseconds(500);

        // Device-originated alias/canonical hardware keys used only when host editing has no value yet.
        private static readonly string[] DeviceHardwareIdConfigKeys = new string[]
        {
            "hw_id",
            "hardware_id",
            "hw_mac"
        };

        // Curated option sets for the Global Function and CAN1 storage format selections.
        private static readonly HashSet<string> ValidGlobalFunctionDisplayNames = new HashSet<string>(
            new[] { "generic", "C51076", "C51014", "M53766", "M53766-HUG", "HUG 5.0", "CORA 5.0", "DWO 5.0" },
            StringComparer.OrdinalIgnoreCase);

        private static readonly HashSet<string> ValidCan1StorageFormatDisplayNames = new HashSet<string>(
            new[] { "OFF", "CSV (Text)", "Vector (ASC)", "Lorsatec (HEX)", "NMEA0183", "NMEA alike", "CSV (Text)(HUG)" },
            StringComparer.OrdinalIgnoreCase);

        // Every serial debug line is also persisted here so Advanced packet captures survive app restarts.
        private static readonly string DebugLogFilePath = Path.Combine(Path.GetTempPath(), "CyteTo", "CyteTo-debug.log");
        // ESP-IDF writes one log line per written chunk, so merge consecutive lines with the same level.
        private static readonly Regex _espLogTimestampRegex = new Regex(
            @"^([IWEVD]) \((\d+)\) (.*)$",
            RegexOptions.Compiled);

        // NavigationTreeView Data node definitions (immutable structure: Name, Text, Children)
        private static readonly IReadOnlyList<NavigationNodeDefinition> NavigationTreeDefinitions = new[]
        {
            // "Core Settings", "Core settings"
            new NavigationNodeDefinition(
                "Core Settings",
                "Core settings",
                new NavigationNodeDefinition("General Setup", "General Setup"),
                new NavigationNodeDefinition("HW Modules", "System Modules"),
                new NavigationNodeDefinition("WiFi Network", "WiFi Network").ForHardwareFeatures("WiFi"),
                new NavigationNodeDefinition("USB Storage", "USB Storage"),
                new NavigationNodeDefinition("Time and Date", "Time Date"),
                new NavigationNodeDefinition("UI-LED-Key", "UI (Key, LED)")
            ),
            // "Interfaces", "Interfaces"
            new NavigationNodeDefinition(
                "Interfaces",
                "Interfaces",
                new NavigationNodeDefinition("RS232", "RS232/RS485").ForHardwareFeatures("RS232/RS485"),
                new NavigationNodeDefinition("CAN", "CAN-Bus").ForHardwareFeatures("CAN"),
                new NavigationNodeDefinition("Analog", "Analog").ForHardwareFeatures("ADS1115")
            ).HideIfEmpty(),
            // "Sensors", "Sensors"
            new NavigationNodeDefinition(
                "Sensors",
                "Sensors",
                new NavigationNodeDefinition("IMU", "IMU").ForHardwareFeatures("MPU9250"),
                new NavigationNodeDefinition("PT100", "PT100").ForHardwareFeatures("MAX31865")
            ).HideIfEmpty(),
            // "CloudService", "Cloud services"
            new NavigationNodeDefinition(
                "CloudService",
                "Cloud services",
                new NavigationNodeDefinition("AWSS3", "S3 (AWS)").ForHardwareFeatures("AWS S3"),
                new NavigationNodeDefinition("MQTT", "MQTT (AWS)").ForHardwareFeatures("AWS MQTT"),
                new NavigationNodeDefinition("sFTP", "FTP / sFTP").ForHardwareFeatures("FTP/SFTP")
            ).HideIfEmpty(),
            // "Customer", "Customer specific"
            new NavigationNodeDefinition(
                "Customer",
                "Customer specific",
                new NavigationNodeDefinition("CORA", "Kestrel CORA").ForArticles("CORA 5.0"),
                new NavigationNodeDefinition("DWO", "Kestrel DWO").ForArticles("DWO 5.0"),
                new NavigationNodeDefinition("HUG", "HUG 5.0").ForArticles("HUG 5.0")
            ).HideIfEmpty(),
            // "Support", "Support"
            new NavigationNodeDefinition(
                "Support",
                "Support",
                new NavigationNodeDefinition("Configuration", "Configuration"),
                new NavigationNodeDefinition("Resources", "Resources"),
                new NavigationNodeDefinition("Debugging", "Debugging"),
                new NavigationNodeDefinition("UserCommands", "Manual commands"),
                new NavigationNodeDefinition("Firmware", "Firmware")
            )
        };

        private static readonly IReadOnlyDictionary<string, NavigationVisibilityProfile> NavigationVisibilityProfiles =
            new Dictionary<string, NavigationVisibilityProfile>(StringComparer.OrdinalIgnoreCase)
            {
                ["generic"] = new NavigationVisibilityProfile(),
                ["C51076"] = new NavigationVisibilityProfile("CAN", "Customer"),
                ["C51014"] = new NavigationVisibilityProfile("CAN", "Customer"),
                ["CORA"] = new NavigationVisibilityProfile("AWSS3", "DWO"),
                ["CORA 5.0"] = new NavigationVisibilityProfile("AWSS3", "DWO"),
                ["DWO"] = new NavigationVisibilityProfile("CORA"),
                ["DWO 5.0"] = new NavigationVisibilityProfile("CORA")
            };

        // Immutable navigation definition used to create native TreeNodes.
        // Articles and hardware features define explicit visibility requirements; Children make containers
        // non-selectable. Container placement follows their visible descendants.
        private sealed class NavigationNodeDefinition
        {
            public string Name { get; }

            public string Text { get; }

            public IReadOnlyList<NavigationNodeDefinition> Children { get; }

            // Visible only for these upstream article numbers. An empty set preserves the previous visibility.
            public IReadOnlyCollection<string> ArticleNumbers { get; }

            // Hardware capability tokens, intentionally reported by firmware/module version info.
            public IReadOnlyCollection<string> HardwareFeatures { get; }

            public bool HideWhenEmpty { get; }

            public NavigationNodeDefinition(string name, string text, params NavigationNodeDefinition[] children)
                : this(name, text, children, Array.Empty<string>(), Array.Empty<string>(), false)
            {
            }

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
                Children = children ?? Array.Empty<NavigationNodeDefinition>();
                ArticleNumbers = articleNumbers ?? Array.Empty<string>();
                HardwareFeatures = hardwareFeatures ?? Array.Empty<string>();
                HideWhenEmpty = hideWhenEmpty;
            }

            public NavigationNodeDefinition ForArticles(params string[] articleNumbers)
                => new NavigationNodeDefinition(Name, Text, Children, articleNumbers, HardwareFeatures, HideWhenEmpty);

            public NavigationNodeDefinition ForHardwareFeatures(params string[] hardwareFeatures)
                => new NavigationNodeDefinition(Name, Text, Children, ArticleNumbers, hardwareFeatures, HideWhenEmpty);

            public NavigationNodeDefinition HideIfEmpty()
                => new NavigationNodeDefinition(Name, Text, Children, ArticleNumbers, HardwareFeatures, true);
        }

        // Node names hidden for a given article / global function. Generic variants hide nothing.
        private sealed class NavigationVisibilityProfile
        {
            public HashSet<string> HiddenNodeNames { get; }

            public NavigationVisibilityProfile(params string[] hiddenNodeNames)
            {
                HiddenNodeNames = new HashSet<string>(hiddenNodeNames ?? Array.Empty<string>(), StringComparer.Ordinal);
            }
        }

        public sealed class CustomerConfiguration
        {
            public object settings { get; set; }

            public string type { get; set; } = "DWO";

            public int version { get; set; } = 1;
        }
        // declarate Device Config:
        // Device Config: Struct für das Deserialisierungsergebnis:
        // Direct CLI v3 response shape; property names are the firmware keys.
        public struct ConfigStruct
        {
            public string dev_nm { get; set; }          // Device Name
            public string module_ver { get; set; }      // Firmware Version
            public string connector_board { get; set; } // Backpanel Revision
            public bool wifi_pwr { get; set; }          // Wi-Fi power enabled
            public bool lte_pwr { get; set; }           // LTE power enabled
            public bool usb_pwr { get; set; }           // external USB power enabled
            public int led_src { get; set; }     // internal / external LED source
            public int led_brt { get; set; }  // internal / external LED brigthness
            public string imu_en { get; set; }  // IMU Overall Enable
            public int analog_input_mode { get; set; }
            public string ads1115_en { get; set; } // ADS1115 module installed
            public double analog_rate_hz { get; set; }
            public double analog_offset_1 { get; set; }
            public double analog_slope_1 { get; set; }
            public double analog_offset_2 { get; set; }
            public double analog_slope_2 { get; set; }
            public string pt100_en { get; set; } // MAX31865 PT100 module installed
            public string sc18is606_en { get; set; } // SC18IS606 UART expander installed
            public string pt100_sensor_type { get; set; }
            public double pt100_rate_hz { get; set; }
            public double pt100_offset { get; set; }
            public double pt100_slope { get; set; }
            public int pt100_store_format { get; set; }
            public string imu_sleep_en { get; set; } // MPU-9250 accelerometer standby enabled
            public string sys_rv3032_en { get; set; } // RV3032 real-time clock installed
            public string sys_pca9538_en { get; set; } // PCA9538 I/O expander installed
            public int imu_acc_g { get; set; } // IMU Accelerometer Strength
            public int imu_store_format { get; set; } // Store Format
            public int imu_rate_hz { get; set; } // IMU Sample Rate in Hz
            public int imu_lpf_hz { get; set; } // IMU Low-Pass-Filter in Hz

            // calibrated xyz offsets (raw 16‑bit counts), may be negative.
            public int imu_acc_offset_x { get; set; } // e.g. -17
            public int imu_acc_offset_y { get; set; } //  e.g. -82
            public int imu_acc_offset_z { get; set; }  // e.g. -43

            // gain factors for each accelerometer axis.
            public double imu_acc_gain_x { get; set; } // 1.009683
            public double imu_acc_gain_y { get; set; } // 0.996532
            public double imu_acc_gain_z { get; set; } // 0.997196

            public bool rs232a_en { get; set; } // Int-Ext Enable

            public bool rs232b_en { get; set; }// Int-Ext Enable

            public bool rs232a_loopback { get; set; }

            public bool rs232b_loopback { get; set; }

            public bool can_ext_en { get; set; } // CAN Ext Enable

            public bool can_int_en { get; set; } // CAN Int Enable

            public int can_int_term { get; set; } // CAN Int Term Mode

            // CAN controller speeds:
            public uint twai_speed { get; set; }        // Standard Baudrate
            public int mcp_speed { get; set; }       // Internal Baudrate


            public bool can0_filter_en { get; set; } // CAN0 Filter
            public uint can0_id_start { get; set; } // CAN0 ID Start
            public uint can0_id_end { get; set; } // CAN0 ID End

            public bool can_ext_term { get; set; } // CAN Ext Term Mode
            public bool can_ext_listen_only { get; set; } // CAN Ext Listen Mode
            public bool can_ext_no_ack { get; set; } // CAN Ext No ACK Mode
            public int can0_protocol { get; set; } // CAN0 DMX use
            public int can0_format { get; set; } // CAN0 Format
            public int can1_format { get; set; } // CAN1 Format
            public bool can1_filter_en { get; set; } // CAN1 Filter
            public int can1_filter_mode { get; set; } // CAN1 Filter Modus: {0 = Include , 1 = Exclude}
            public uint can1_id_start { get; set; } // CAN1 ID Start
            public uint can1_id_end { get; set; } // CAN1 ID End
            public int log_can_ext_dest { get; set; } // External CAN Log Destination
            public int log_can_int_dest { get; set; } // Internal CAN Log Destination

            public bool sys_lg { get; set; } // System Log Mode ON/OFF

            public int f1_mtd { get; set; } // File  Name Method

            public bool f1_pfx { get; set; } // File  Name Prefix

            public string folder_name { get; set; } // default

            public bool log_ringbuffer_en { get; set; } // enable primary RAM logging

            public bool log_usb_serial_en { get; set; } // enable USB serial log output

            public bool log_file_storage_en { get; set; } // enable storing logs to files

            public bool log_wifi_en { get; set; } // enable WiFi log output

            public bool log_bluetooth_en { get; set; } // enable Bluetooth log output (placeholder)

            public bool sftp_en { get; set; } // SFTP enable

            public bool aws_s3_upload_en { get; set; } // AWS S3 upload enable

            public bool aws_mqtt_en { get; set; } // AWS MQTT client enable

            public string aws_broker { get; set; } // AWS_MQTT_Broker

            public int aws_port { get; set; } // AWS_MQTT_Port

            public int ftp_upload_mode { get; set; } // 0=OFF,2=UPL/DEL,3=COPY/NDEL

            public string ftp_server { get; set; }        // FTP-server host
            public int ftp_port { get; set; }               // FTP(S) port
            public string ftp_user { get; set; }            // FTP(S) username
            public string ftp_pass { get; set; }        // FTP(S) password
            public int ftp_protocol { get; set; }          // 0=none, 1=sFTP, 2=FTPS Explicit, 3=FTPS Implicit
            public bool ftp_fw_update_en { get; set; }     // FTP firmware update include firmware.bin
            public bool ftp_include_dbg_en { get; set; }// FTP debug logs upload enable
            public string ftp_remote_dir { get; set; } // FTP/SFTP remote base folder
            public string sftp_hostkey_fp { get; set; } // sFTP SHA-256 Fingerprint
            public bool ftp_srv_en { get; set; } // FTP/FTPS-Server on the device
            public string ftp_srv_user { get; set; } // Device-server username
            public string ftp_srv_pass { get; set; } // Device-server password

            // Port Setting for COM1 (232A) and COM2 (232B) baudrates:
            public uint rs232a_baud { get; set; } // Baudrate
            public uint rs232b_baud { get; set; } // Baudrate

            // Port Setting for COM1 (232A):
            public byte rs232a_data_bits { get; set; } // Data Bits
            public byte rs232a_parity { get; set; } // Parity
            public byte rs232a_stop_bits { get; set; } // Stop Bits
            public int rs232a_flow_ctrl { get; set; } // Flow Control
            public int rs232a_protocol { get; set; } // Silicon application mode
            public int rs232a_storage_format { get; set; } // Per-port storage/export format
            public uint rs232a_agg_delay_ms { get; set; } // Silicon aggregation delay in ms
            public uint rs232a_gps_sample_rate_ms { get; set; } // NMEA/GNSS normalization sample rate in ms (1000 == 1 Hz)

            // Port Setting for COM2 (232B):
            public byte rs232b_data_bits { get; set; } // Data Bits
            public byte rs232b_parity { get; set; } // Parity
            public byte rs232b_stop_bits { get; set; } // Stop Bits
            public int rs232b_flow_ctrl { get; set; } // Flow Control
            public int rs232b_protocol { get; set; } // Silicon application mode
            public int rs232b_storage_format { get; set; } // Per-port storage/export format
            public uint rs232b_agg_delay_ms { get; set; } // Silicon aggregation delay in ms
            public uint rs232b_gps_sample_rate_ms { get; set; } // NMEA/GNSS normalization sample rate in ms

            // Global Function:
            public string global_fn { get; set; }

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

            public bool time_sntp_en { get; set; } // SNTP Time Sync
            public bool time_gps_en { get; set; } // GPS Time Sync
            public bool time_slew_en { get; set; } // Slew-in instead of direct time set
            public string time_sntp_server { get; set; } // Time Server DNS Name
            public int time_tz_offset_min { get; set; } // Local timezone offset in minutes

            // WiFi Connection to Home- or Service network
            public string wifi_ssid { get; set; }

            public string wifi_pass { get; set; }

            public int wifi_power_mode { get; set; } // Normal/Minimum-Emission WiFi radio power mode

            public string wifi_encrypt { get; set; }

            [JsonPropertyName("WiFi-mDNSenabled")] public bool wifi_mdns_enabled { get; set; } // Enables Apple Bonjour mDNS/DNS-SD name advertising and lookups

            public bool en_st_ip { get; set; } // enable fixed Station IP instead of DHCP

            public string st_ip { get; set; }

            public string st_gw { get; set; }

            public string st_msk { get; set; }

            public string st_dns { get; set; }

            // Chip Clock Speed Properties:
            public int can_clock { get; set; }

            // CAN Bus Speed Properties:
            public int can_speed { get; set; }

            // Log Level Properties:
            public int log_master_level { get; set; } // e.g. 5: ESP_LOG_VERBOSE + PRIO1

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
            
        }

        // Direct cfg_write command envelope; do not add msg_set_param/value wrappers.
        public struct ConfigWrapper
        {
            public ConfigStruct cfgWriteAvi { get; set; }
        }

        // Direct cfg_write IMU calibration envelope. Only accelerometer offset/gain values
        // are submitted; all other live IMU settings must stay untouched.
        public struct ImuCalibrationConfigStruct
        {
            public int imu_acc_offset_x { get; set; }
            public int imu_acc_offset_y { get; set; }
            public int imu_acc_offset_z { get; set; }
            public double imu_acc_gain_x { get; set; }
            public double imu_acc_gain_y { get; set; }
            public double imu_acc_gain_z { get; set; }
        }

        public struct ImuCalibrationConfigWrapper
        {
            public ImuCalibrationConfigStruct cfgWriteAvi { get; set; }
        }
        // end of device configuration struct

        private struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
