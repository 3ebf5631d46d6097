/*
 * Gathers the settings from every configuration panel, checks them, builds one ConfigStruct,
 * serializes it as JSON and sends it over the open serial port. It also switches which settings
 * panel is visible from the navigation tree, and converts between device config values and panel
 * display texts. The write path depends on ConfigReadisValid having been set by an earlier
 * configuration read. It shares _serialPort, _serialPortSync, _lastConfigWriteJson and
 * _configWriteRetryCount with the rest of the serial code. The Format* helpers turn JSON values
 * read from the device into display texts, and the Convert* helpers turn display texts back into
 * the values that get written.
 */
using CyteTo.Properties;
using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The checks run in a fixed order, and each failure shows a warning and returns before the
        /// JSON is built. A rejected input therefore never sends part of a configuration. Once
        /// everything passes, the config is wrapped, serialized and written while holding the
        /// serial lock, and the write button is then reset.
        /// </summary>
        private void WriteCFG_Click(object sender, EventArgs e)
        {
            // Nothing is checked or sent until a full configuration read has set
            // ConfigReadisValid. The message asks the user to reconnect and wait for the green
            // status.
            if (!ConfigReadisValid)
            {
                MessageBox.Show(
                    "The device configuration has not been read completely. No configuration was written. Please reconnect the device and wait until the connection status is green.",
                    "Configuration not loaded",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The rate and the two offset/slope pairs come back through out parameters. They are
            // copied into analog_rate_hz and the analog_offset_1/2 and analog_slope_1/2 fields.
            if (!PanelAnalog.TryGetConfiguration(out double realrate, out double real_offset, out double real_slope, out double real2_offset, out double real2_slope))
            {
                MessageBox.Show(this, "Please enter valid analog sampling rate, offset and slope values.", "Analog configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The PT100 values feed pt100_rate_hz, pt100_offset and pt100_slope, and are echoed
            // again in the debug line after a successful write.
            if (!PanelPT100.TryGetMeasurementConfiguration(out double pt100rate, out double pt100_offset, out double pt100_slope))
            {
                MessageBox.Show(this, "Please enter valid PT100 sampling rate, offset and slope values.", "PT100 configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The trimmed text must be one of ValidGlobalFunctionDisplayNames. On failure, focus
            // moves to the combo box so the user can correct it at once.
            string selectedGlobalFunction = PanelDevice.globalfct.Text?.Trim() ?? string.Empty;
            if (!ValidGlobalFunctionDisplayNames.Contains(selectedGlobalFunction))
            {
                MessageBox.Show("The Lorsatec article number is not valid.", "Invalid article number", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                PanelDevice.globalfct.Focus();
                return;
            }

            // The IMU acceleration offsets and gains are not checked here. They go into the
            // imu_acc_* fields exactly as the panel returns them.
            PanelIMU.GetCurrentAccelerationCalibration(
                out var acc_offset_x,
                out var acc_offset_y,
                out var acc_offset_z,
                out var acc_gain_x,
                out var acc_gain_y,
                out var acc_gain_z);

            // The CAN1 storage format must match a known display name before it is converted to
            // its numeric value.
            string selectedInternalCanStorageFormat = PanelCAN.CAN_1_format.Text?.Trim() ?? string.Empty;
            if (!ValidCan1StorageFormatDisplayNames.Contains(selectedInternalCanStorageFormat))
            {
                MessageBox.Show("The CAN1 storage format is not valid.", "Invalid CAN1 storage format", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                PanelCAN.CAN_1_format.Focus();
                return;
            }

            // Besides the numeric format, GetCanStorageFormatValue returns a logging destination
            // through its out parameter. CAN1 values land in the can1_* and *_int_* fields.
            int can1StorageFormat = GetCanStorageFormatValue(selectedInternalCanStorageFormat, out var log_can_int_dest);

            // The CAN2 text is tested against the same set of names as CAN1. Unlike the CAN1
            // check, focus does not move on failure.
            string selectedExternalCanStorageFormat = PanelCAN.CAN_2_format.Text?.Trim() ?? string.Empty;
            if (!ValidCan1StorageFormatDisplayNames.Contains(selectedExternalCanStorageFormat))
            {
                MessageBox.Show("The CAN2 storage format is not valid.", "Invalid CAN2 storage format", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // CAN2 settings are written to the can0_*, can_ext_* and log_can_ext_dest fields, with
            // the bitrate going to mcp_speed.
            int can0StorageFormat = GetCanStorageFormatValue(selectedExternalCanStorageFormat, out var log_can_ext_dest);
            // TryGetCan2Speed turns the baud text into the value stored in mcp_speed. Text it does
            // not support aborts the write.
            if (!Panel_CAN.TryGetCan2Speed(PanelCAN.CAN_2_Baud.Text, out var can_ext_speed_value))
            {
                MessageBox.Show("Unsupported CAN2 bitrate.", "Invalid CAN2 bitrate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The CAN2 filter is only on when the selector text is exactly "Range", ignoring case.
            bool can0_filter_en = string.Equals(PanelCAN.CAN2_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            uint can0_id_start = 0;
            uint can0_id_end = LorsatecCanIdModel.ExtendedIdMax;
            // The range counts as valid only if both IDs parse as hex and the start is not above
            // the end. For example, 100 to 7FF is valid, but 7FF to 100 is not.
            bool can2RangeValid = TryParseCanIdHex(PanelCAN.CAN2_RangeStart.Text, out can0_id_start)
                && TryParseCanIdHex(PanelCAN.CAN2_RangeEnd.Text, out can0_id_end)
                && can0_id_start <= can0_id_end;
            // A bad range only blocks the write while the filter is on. With the filter off, it is
            // replaced below.
            if (can0_filter_en && !can2RangeValid)
            {
                MessageBox.Show("CAN2 requires hexadecimal IDs between 00000000 and 1FFFFFFF, start <= end.", "Invalid CAN2 filter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // With the filter off and the range invalid, the span is reset to 0..ExtendedIdMax,
            // overriding whatever the failed parse left in the out variables.
            if (!can2RangeValid)
            {
                can0_id_start = 0;
                can0_id_end = LorsatecCanIdModel.ExtendedIdMax;
            }

            // CAN1 parses its range like CAN2, but checks the start/end order separately further
            // down so it can show its own message.
            bool can1_filter_en = string.Equals(PanelCAN.CAN1_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            uint can1_id_start = 0;
            uint can1_id_end = LorsatecCanIdModel.ExtendedIdMax;
            bool can1RangeValid = TryParseCanIdHex(PanelCAN.CAN1_RangeStart.Text, out can1_id_start)
                && TryParseCanIdHex(PanelCAN.CAN1_RangeEnd.Text, out can1_id_end);
            if (can1_filter_en && !can1RangeValid)
            {
                MessageBox.Show("The CAN1 filter range must contain hexadecimal CAN IDs between 00000000 and 1FFFFFFF.", "Invalid CAN1 filter range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An unparseable CAN1 range is reset to the full span, the same as for CAN2.
            if (!can1RangeValid)
            {
                can1_id_start = 0;
                can1_id_end = LorsatecCanIdModel.ExtendedIdMax;
            }
            // The order check only applies with the filter on. With the filter off, a parseable
            // range whose start is above its end is sent as entered.
            if (can1_filter_en && can1_id_start > can1_id_end)
            {
                MessageBox.Show("The CAN1 filter start ID must not be greater than the end ID.", "Invalid CAN1 filter range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The broker is required whether or not the MQTT checkbox is ticked. This check does
            // not look at SysMQTTAWS.
            string mqttBroker = PanelMQTT.MQTTBroker.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(mqttBroker))
            {
                MessageBox.Show("The MQTT broker address must not be empty.", "Invalid MQTT broker", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                PanelMQTT.MQTTBroker.Focus();
                return;
            }

            // A non-numeric port fails TryParse and is rejected. For example, "0" and "70000" are
            // refused, while "1883" passes.
            if (!int.TryParse(PanelMQTT.MQTTPort.Text, out int mqttPort) || mqttPort < 1 || mqttPort > 65535)
            {
                MessageBox.Show("The MQTT port must be a number between 1 and 65535.", "Invalid MQTT port", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                PanelMQTT.MQTTPort.Focus();
                return;
            }

            // Both mode flags compare the global-function text ignoring case. They decide which
            // customer block is built and whether the CORA fields are filled (they are null in DWO
            // or HUG mode).
            bool isDwoMode = string.Equals(
                PanelDevice.globalfct.Text?.Trim(),
                GlobalFunctionDwoDisplayName,
                StringComparison.OrdinalIgnoreCase);
            bool isHugMode = string.Equals(
                PanelDevice.globalfct.Text?.Trim(),
                GlobalFunctionHugDisplayName,
                StringComparison.OrdinalIgnoreCase);
            // In HUG mode, the panel either fills hugSettings or returns a message, which is shown
            // to the user unchanged.
            HugSettings hugSettings = null;
            if (isHugMode && !PanelHUG.TryGetConfiguration(out hugSettings, out var hugMessage))
            {
                MessageBox.Show(hugMessage, "Invalid HUG configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // In DWO mode, the limits must parse as whole numbers in the unsigned 32-bit range, 0
            // to 4294967295.
            DwoSettings dwoSettings = null;
            if (isDwoMode && !PanelDWO.TryGetConfiguration(out dwoSettings))
            {
                MessageBox.Show("DWO limits must be whole numbers from 0 to 4294967295.", "Invalid DWO configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Many fields fall back to a default instead of rejecting bad input: LED brightness,
            // IMU values and FTP port fall back to 0, RS232 baud to 9600, data bits to 8, and CAN1
            // speed to 250000. Dots are stripped before baud parsing, so "250.000" becomes 250000.
            // Parity "odd" maps to 1, "even" to 2, and anything else to 0. Stop bits "1.5" map to
            // 2, "2" to 3, and anything else to 1. The SPI log level is clamped to 0..5 (so -1
            // becomes 0 and 7 becomes 5), and a WiFi power index of -1 becomes 1. can1_filter_mode
            // is 2 for "ID to File (HUG)", 1 for "Range", and otherwise 0.
            ConfigStruct config = new ConfigStruct
            {
                dev_nm = PanelDevice.DeviceName.Text,
                module_ver = ConvertModuleVersionDisplayNameToConfigValue(PanelHWModules.PCBversion.Text),
                connector_board = ConvertConnectorBoardDisplayNameToConfigValue(PanelHWModules.connectorboard.Text),
                wifi_pwr = PanelHWModules.SysWifionoff.Checked,
                lte_pwr = PanelHWModules.SysLTEonoff.Checked,
                usb_pwr = PanelHWModules.SysUSBonoff.Checked,
                sftp_en = PanelHWModules.SysSFTP.Checked,
                aws_s3_upload_en = PanelHWModules.SysS3AWS.Checked,
                aws_mqtt_en = PanelHWModules.SysMQTTAWS.Checked,
                aws_broker = mqttBroker,
                aws_port = mqttPort,
                led_src = ConvertLedSignalDisplayNameToConfigValue(PanelUI.LEDsignal.Text),
                led_brt = int.TryParse(PanelUI.LEDbrtness.Text, out var parsedLedBrightness) ? parsedLedBrightness : 0,
                imu_en = PanelHWModules.I2C_IMU9250.Text,
                analog_input_mode = PanelAnalog.InputMode,
                ads1115_en = PanelHWModules.I2C_ADS1115.Text,
                analog_rate_hz = realrate,
                analog_offset_1 = real_offset,
                analog_slope_1 = real_slope,
                analog_offset_2 = real2_offset,
                analog_slope_2 = real2_slope,
                pt100_en = PanelHWModules.I2C_MAX31865.Text,
                sc18is606_en = PanelHWModules.I2C_SC18IS606.Text,
                pt100_sensor_type = PanelPT100.SensorType,
                pt100_rate_hz = pt100rate,
                pt100_offset = pt100_offset,
                pt100_slope = pt100_slope,
                pt100_store_format = GetRs232StorageFormatValue(PanelPT100.PT100_store_format.Text),
                imu_sleep_en = PanelIMU.NoMotionSleep.Text,
                imu_store_format = GetRs232StorageFormatValue(PanelIMU.IMU_store_format.Text),
                imu_acc_g = int.TryParse(PanelIMU.imu_rate.Text, out var parsedIMUrate) ? parsedIMUrate : 0,
                imu_rate_hz = int.TryParse(PanelIMU.comboBox1.Text, out var parsedIMUsampleRate) ? parsedIMUsampleRate : 0,
                imu_lpf_hz = int.TryParse(PanelIMU.RS232_1_Baud.Text, out var parsedIMU_LPF) ? parsedIMU_LPF : 0,
                imu_acc_offset_x = acc_offset_x,
                imu_acc_offset_y = acc_offset_y,
                imu_acc_offset_z = acc_offset_z,
                imu_acc_gain_x = acc_gain_x,
                imu_acc_gain_y = acc_gain_y,
                imu_acc_gain_z = acc_gain_z,
                sys_pca9538_en = PanelHWModules.SysIOselect.Text,
                sys_rv3032_en = PanelHWModules.SysRTCselect.Text,
                rs232a_en = PanelHWModules.portRS232x1.Checked,
                rs232b_en = PanelHWModules.portRS232x2.Checked,
                rs232a_loopback = PanelDebugging.Rs232Loopback1Enabled,
                rs232b_loopback = PanelDebugging.Rs232Loopback2Enabled,
                can_ext_en = PanelHWModules.checkBox2.Checked,
                can_int_en = PanelHWModules.checkBox1.Checked,
                can_int_term = string.Equals(PanelCAN.CAN_1_Termination.Text, "120 Ohm", StringComparison.OrdinalIgnoreCase) ? 1 : 0,
                twai_speed = (uint)(uint.TryParse(PanelCAN.CAN_1_Baud.Text.Replace(".", ""), out var parsedCan1Speed) ? parsedCan1Speed : 250000),
                mcp_speed = can_ext_speed_value,
                can0_filter_en = can0_filter_en,
                can0_id_start = can0_id_start,
                can0_id_end = can0_id_end,
                can_ext_term = string.Equals(PanelCAN.CAN_2_Termination.Text, "120 Ohm", StringComparison.OrdinalIgnoreCase),
                can_ext_listen_only = PanelCAN.CAN2_ListenOnly.Checked,
                can_ext_no_ack = PanelCAN.CAN2_NoAck.Checked,
                can0_protocol = string.Equals(PanelCAN.CAN_2_prot.Text, "R117 Display", StringComparison.OrdinalIgnoreCase) ? 1 : 0,
                can0_format = can0StorageFormat,
                can1_format = can1StorageFormat,
                can1_filter_en = can1_filter_en,
                can1_filter_mode = string.Equals(PanelCAN.CAN1_Filter.Text, "ID to File (HUG)", StringComparison.OrdinalIgnoreCase)
                    ? 2
                    : can1_filter_en ? 1 : 0,
                can1_id_start = can1_id_start,
                can1_id_end = can1_id_end,
                log_can_ext_dest = log_can_ext_dest,
                log_can_int_dest = log_can_int_dest,
                rs232a_baud = (uint)(uint.TryParse(PanelRS232.RS232_1_Baud.Text.Replace(".", ""), out var parsedRS1baudrate) ? parsedRS1baudrate : 9600),
                rs232a_data_bits = byte.TryParse(PanelRS232.RS232_1_Bits.Text, out var parsedRS1DataBits) ? parsedRS1DataBits : (byte)8,
                rs232a_parity = (byte)(PanelRS232.RS232_1_Parity.Text == "odd" ? 1 : PanelRS232.RS232_1_Parity.Text == "even" ? 2 : 0),
                rs232a_stop_bits = (byte)(PanelRS232.RS232_1_stop.Text == "1.5" ? 2 : PanelRS232.RS232_1_stop.Text == "2" ? 3 : 1),
                rs232a_protocol = GetRs232ProtocolValue(PanelRS232.RS232_1_prot.Text),
                rs232a_storage_format = GetRs232StorageFormatValue(PanelRS232.RS232_1_format.Text),
                rs232a_agg_delay_ms = GetRs232AggregationDelayMilliseconds(PanelRS232.collecttime1.Text),
                rs232a_gps_sample_rate_ms = GetGpsSampleRateMilliseconds(PanelRS232.GPSsamplerate1.Text),
                rs232b_baud = (uint)(uint.TryParse(PanelRS232.RS232_2_Baud.Text.Replace(".", ""), out var parsedRS2BaudRate) ? parsedRS2BaudRate : 9600),
                rs232b_data_bits = byte.TryParse(PanelRS232.RS232_2_Bits.Text, out var parsedRS2DataBits) ? parsedRS2DataBits : (byte)8,
                rs232b_parity = (byte)(PanelRS232.RS232_2_Parity.Text == "odd" ? 1 : PanelRS232.RS232_2_Parity.Text == "even" ? 2 : 0),
                rs232b_stop_bits = (byte)(PanelRS232.RS232_2_stop.Text == "1.5" ? 2 : PanelRS232.RS232_2_stop.Text == "2" ? 3 : 1),
                rs232b_protocol = GetRs232ProtocolValue(PanelRS232.RS232_2_prot.Text),
                rs232b_storage_format = GetRs232StorageFormatValue(PanelRS232.RS232_2_format.Text),
                rs232b_agg_delay_ms = GetRs232AggregationDelayMilliseconds(PanelRS232.collecttime2.Text),
                rs232b_gps_sample_rate_ms = GetGpsSampleRateMilliseconds(PanelRS232.GPSsamplerate2.Text),
                log_master_level = PanelDebugging.LogMaster.SelectedIndex,
                log_dac_i2c_level = PanelDebugging.LogI2C.SelectedIndex,
                log_spi_level = PanelDebugging.LogSPI.SelectedIndex > 5 ? 5 : Math.Max(0, PanelDebugging.LogSPI.SelectedIndex),
                log_rtc_level = PanelDebugging.LogRTC.SelectedIndex,
                log_dac_rs232_level = PanelDebugging.LogRS232.SelectedIndex,
                log_dast_level = PanelDebugging.LogDAST.SelectedIndex,
                log_main_level = PanelDebugging.LogMaster.SelectedIndex,
                log_sftp_level = PanelDebugging.LogSFTP.SelectedIndex,
                log_firmware_update_level = PanelDebugging.LogFWUpdate.SelectedIndex,
                log_buffer_level = PanelDebugging.LogBuffer.SelectedIndex,
                log_serial_console_thread_level = PanelDebugging.LogSerialConsole.SelectedIndex,
                log_dac_spi_can_level = PanelDebugging.comboBox1.SelectedIndex,
                log_thread3_level = PanelDebugging.LogThread3.SelectedIndex,
                log_avi_configuration_level = PanelDebugging.LogConfiguration.SelectedIndex,
                log_led_strip_level = PanelDebugging.LogLED.SelectedIndex,
                log_aws_iot_mqtts_level = PanelDebugging.LogAWSMQTT.SelectedIndex,
                log_mqtt_level = PanelDebugging.LogMQTT.SelectedIndex,
                log_transport_base_level = PanelDebugging.LogTransportBase.SelectedIndex,
                log_esp_tls_level = PanelDebugging.LogESPTLS.SelectedIndex,
                log_mqtt_client_level = PanelDebugging.LogMQTT.SelectedIndex,
                log_wifi_manager_level = PanelDebugging.LogWiFiMgmt.SelectedIndex,
                log_https_handle_file_upload_level = PanelDebugging.LogHTTPs.SelectedIndex,
                f1_mtd = GetFileMethodValue(PanelStorage.file1_method.Text),
                folder_name = PanelStorage.folder_name.Text.Trim(),
                log_ringbuffer_en = PanelStorage.usb_ringbuffer.Checked,
                log_usb_serial_en = PanelDebugging.DebugUsbSerialEnabled,
                log_file_storage_en = PanelDebugging.DebugFileStorageEnabled,
                log_wifi_en = PanelDebugging.DebugWifiEnabled,
                log_bluetooth_en = PanelDebugging.DebugBluetoothEnabled,
                wifi_ssid = PanelNetwork.WiFiSSID.Text,
                wifi_pass = PanelNetwork.WiFipass.Text,
                wifi_power_mode = PanelNetwork.WifiPower.SelectedIndex < 0 ? 1 : PanelNetwork.WifiPower.SelectedIndex,
                wifi_encrypt = ConvertWiFiEncryptDisplayNameToConfigValue(PanelNetwork.WiFiencrypt.Text),
                wifi_mdns_enabled = PanelNetwork.mDNSonoff.Checked,
                en_st_ip = PanelNetwork.StaticIPEnable.Checked,
                st_ip = PanelNetwork.StaticIPAdress.Text,
                st_gw = PanelNetwork.StaticIPGW.Text,
                st_msk = PanelNetwork.StaticIPMask.Text,
                st_dns = PanelNetwork.StaticIPDNS.Text,
                customer = isHugMode
                    ? new CustomerConfiguration { type = "HUG", version = 3, settings = hugSettings }
                    : isDwoMode
                        ? new CustomerConfiguration { settings = dwoSettings }
                        : null,
                cora_id = isDwoMode || isHugMode ? null : PanelCORA.CoraID.Text,
                driver = isDwoMode || isHugMode ? null : PanelCORA.CoraDriver.Text,
                testplan = isDwoMode || isHugMode ? null : PanelCORA.CoraTestplan.Text,
                vehicle = isDwoMode || isHugMode ? null : PanelCORA.CoraVehicle.Text,
                notes = isDwoMode || isHugMode ? null : PanelCORA.CoraNotes.Text,
                global_fn = ConvertGlobalFunctionDisplayNameToConfigValue(PanelDevice.globalfct.Text),
                time_sntp_en = PanelDateTime.TimeSyncSntpEnabled,
                time_gps_en = PanelDateTime.TimeSyncGpsEnabled,
                time_slew_en = PanelDateTime.UseTimeSlewEnabled,
                time_sntp_server = PanelDateTime.NtpServer,
                time_tz_offset_min = PanelDateTime.TimeOffsetMinutes,
                ftp_upload_mode = PanelSFTP.FtpUploadMode.SelectedIndex < 0 ? 0 : PanelSFTP.FtpUploadMode.SelectedIndex,
                ftp_server = PanelSFTP.FtpServer.Text,
                ftp_port = int.TryParse(PanelSFTP.FtpPort.Text, out var parsedFtpPort) ? parsedFtpPort : 0,
                ftp_user = PanelSFTP.FtpUser.Text,
                ftp_pass = PanelSFTP.FtpPass.Text,
                ftp_protocol = PanelSFTP.FtpProtocol.SelectedIndex < 0 ? 0 : PanelSFTP.FtpProtocol.SelectedIndex,
                ftp_fw_update_en = PanelHWModules.OTAupdateEn.Checked,
                ftp_include_dbg_en = PanelSFTP.IncludeDebugOutputEnabled
            };

            // The wrapper puts the whole configuration under its cfgWriteAvi member, so the device
            // receives it as one keyed object.
            var wrapper = new ConfigWrapper { cfgWriteAvi = config };

            // The serializer runs with default options, and the resulting string is later written
            // to the port without any extra terminator added here.
            string json = JsonSerializer.Serialize(wrapper); // schreibt JSON in Variable

            // With no port object, nothing is stored or sent and the button keeps its pending
            // look.
            if (_serialPort != null)
            {
                // The JSON is kept and the retry count is zeroed even if the port then turns out
                // to be closed or mid-reset. This way the most recent requested config is what
                // stays stored.
                _lastConfigWriteJson = json;
                _configWriteRetryCount = 0;
                // The shared lock keeps this write from overlapping other port users. The
                // open/reset check is repeated inside the lock so the state cannot change between
                // the check and the write.
                lock (_serialPortSync)
                {
                    // During a reset, or with the port closed, nothing is written, but execution
                    // still continues to the button reset below.
                    if (!_serialResetInProgress && _serialPort != null && _serialPort.IsOpen)
                    {
                        try
                        {
                            // A timeout, closed port, I/O error or access error is logged and
                            // returns before the button reset, so the button still shows that
                            // changes are unsent.
                            _serialPort.Write(json);
                        }
                        catch (Exception ex) when (ex is TimeoutException || ex is InvalidOperationException || ex is System.IO.IOException || ex is UnauthorizedAccessException)
                        {
                            AppendDebug("Configuration write failed: " + ex.Message + Environment.NewLine);
                            return;
                        }
                        // Invariant culture keeps the decimal point as "." in the log whatever the
                        // PC locale, and G prints the shortest round-trip form of each double.
                        AppendDebug(string.Format(CultureInfo.InvariantCulture, "PC PT100 write: enable={0}, type={1}, rate={2:G} Hz, offset={3:G}, slope={4:G}{5}", config.pt100_en, config.pt100_sensor_type, pt100rate, pt100_offset, pt100_slope, Environment.NewLine));
                    }
                }

                // Restoring the button text and color and hiding RevertChanges marks the settings
                // as no longer pending.
                WriteCFG.Text = "Write Config";
                WriteCFG.BackColor = Color.Transparent;
                RevertChanges.Visible = false;
            }
        }

        /// <summary>
        /// The pending buffer is emptied under its lock before the text box, so queued output
        /// cannot be flushed back in right after clearing.
        /// </summary>
        private void ClearLog_Click(object sender, EventArgs e)
        {
            lock (_debugOutputSync)
            {
                _pendingDebugOutput.Clear();
            }

            // SafeInvoke runs the clear on the control's thread, so this handler can clear the log
            // no matter which thread raised it.
            SafeInvoke(DebugOutput, () => DebugOutput.Clear());
        }

        /// <summary>
        /// Hides every settings panel and then shows only the one whose node Name matches, so one
        /// panel is visible at a time.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selection changes made while the tree is being rebuilt in code are ignored, so
            // panels do not flicker or trigger reads.
            if (_isUpdatingNavigationTree)
            {
                return;
            }

            // Bei einem Hauptknoten (Level 0) -> erstes Kind automatisch auswählen
            if (e.Node.Level == 0 && e.Node.FirstNode != null)
            {
                e.Node.Expand();   // optional: aufklappen
                // Setting SelectedNode raises AfterSelect again for the child, and that second
                // call does the panel switch. Returning here skips the hide/show pass for the
                // parent node.
                treeView1.SelectedNode = e.Node.FirstNode;
                return; // wichtig!
            }

            // Standard: alle Panels aus
            PanelIdle.Visible = false;
            // All panels are hidden first, so whichever one the switch shows ends up alone on
            // screen. Unknown names fall through to PanelIdle.
            PanelNotAvailable.Visible = false;
            PanelDevice.Visible = false;
            PanelNetwork.Visible = false;
            PanelStorage.Visible = false;
            PanelAWSS3.Visible = false;
            PanelStorage.Visible = false;
            PanelMQTT.Visible = false;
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
            // The RS232 flag is cleared on every selection and set again only in the RS232 case.
            _isRs232PanelActive = false;

            // The switch matches the node's Name, not its displayed Text, so renaming a node's
            // label does not change which panel it opens.
            switch (e.Node.Name)
            {
                case "General Setup": PanelDevice.Visible = true; break;
                case "HW Modules": PanelHWModules.Visible = true; break;
                case "WiFi Network": PanelNetwork.Visible = true; break;
                case "USB Storage":
                    PanelStorage.Visible = true;
                    // USB stick information is only requested when the storage panel opens on its
                    // USB memory tab.
                    if (PanelStorage.IsUsbMemoryTabActive())
                    {
                        RequestUsbStickInfoRead();
                    }
                    break;
                case "Time and Date":
                    // Loaded date and time values are pushed into the panel before it becomes
                    // visible, so it opens already showing the last read settings.
                    ApplyLoadedDateTimeSettingsToPanel();
                    PanelDateTime.Visible = true;
                    break;
                case "RS232":
                    PanelRS232.Visible = true;
                    _isRs232PanelActive = true;
                    // DateTime.MinValue makes the GNSS status poll overdue at once, and clearing
                    // the awaiting flag drops any answer still outstanding from an earlier visit.
                    _lastGpsGnssStatusPollUtc = DateTime.MinValue;
                    _awaitingGpsGnssStatusResponse = false;
                    break;
                // The CAN tabs are adjusted first. Loaded CAN1 settings are only reapplied once a
                // full configuration read is valid, so unread defaults do not overwrite the panel.
                case HardwareFeatureCan:
                    UpdateCanBusTabVisibility();
                    if (ConfigReadisValid)
                    {
                        ApplyLoadedCan1SettingsToPanel();
                    }
                    PanelCAN.Visible = true;
                    break;
                case "Analog": PanelAnalog.Visible = true; break;
                case "PT100": PanelPT100.Visible = true; break;
                case "IMU": PanelIMU.Visible = true; break;
                case "UI-LED-Key": PanelUI.Visible = true; break;
                case "AWSS3": PanelAWSS3.Visible = true; break;
                case "MQTT": PanelMQTT.Visible = true; break;
                case "sFTP": PanelSFTP.Visible = true; break;
                case "CORA": PanelCORA.Visible = true; break;
                case "DWO": PanelDWO.Visible = true; break;
                case "HUG": PanelHUG.Visible = true; break;
                case "Configuration": PanelConfiguration.Visible = true; break;
                case "Debugging": PanelDebugging.Visible = true; break;
                case "Resources": PanelResources.Visible = true; break;
                case "UserCommands": PanelUserRawInput.Visible = true; break;
                case "Firmware": PanelFWUpdate.Visible = true; break;
                default: PanelIdle.Visible = true; break;
            }

            // This call runs on every selection, so choosing any node other than Firmware turns
            // firmware-update mode off.
            SetFirmwareUpdatePanelActive(e.Node.Name == "Firmware");
        }


        /// <summary>
        /// Does nothing when the state is unchanged, so moving between non-firmware nodes does not
        /// trigger a reconnect. Entering the firmware panel pauses normal COM traffic. Leaving it
        /// marks the port unusable and shows a "Reconnect..." overlay.
        /// </summary>
        private void SetFirmwareUpdatePanelActive(bool active)
        {
            if (_firmwareUpdatePanelActive == active)
            {
                return;
            }

            _firmwareUpdatePanelActive = active;

            // While a manual COM pause is active, only the panel state is recorded, and _pause is
            // left alone.
            if (_manualComPauseActive)
            {
                return;
            }

            _pause = active;
            if (!active)
            {
                // After the firmware panel is left, the port is marked not ready, so it is
                // unusable until the reconnect shown in the status completes.
                COMportOKtoUse = false;
                SetComStatusAsync("Reconnect...", Color.Yellow, showOverlay: true);
            }
        }

        private static string ConvertGlobalFunctionDisplayNameToConfigValue(string displayName)
        {
            if (string.Equals(displayName, GlobalFunctionHugDisplayName, StringComparison.OrdinalIgnoreCase))
            {
                return "HUG";
            }

            if (string.Equals(displayName, GlobalFunctionGenericDisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(displayName, "<none>", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(displayName, "Default", StringComparison.OrdinalIgnoreCase))
            {
                return "0";
            }

            if (string.Equals(displayName, GlobalFunctionCoraDisplayName, StringComparison.Ordinal))
            {
                return "CORA";
            }

            if (string.Equals(displayName, GlobalFunctionDwoDisplayName, StringComparison.Ordinal))
            {
                return "DWO";
            }

            return displayName;
        }

        /// <summary>
        /// Blank or unrecognized text gives 0, any of the three TCP aliases gives 1, and "LED Test"
        /// gives 2, all after trimming and ignoring case. For example, " tcp gateway " becomes 1.
        /// </summary>
        private static int ConvertLedSignalDisplayNameToConfigValue(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return 0;
            }

            string normalized = displayName.Trim();
            if (string.Equals(normalized, "TCP/IP Link", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalized, "TCP Connection", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalized, "TCP Gateway", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }

            if (string.Equals(normalized, "LED Test", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// This is the reverse of the LED conversion for values read from the device. A number, or
        /// text holding an integer such as "2", goes through GetLedSignalDisplayName. Blank text
        /// becomes "USB Stick", both TCP aliases become "TCP/IP Link", and other text is returned
        /// trimmed.
        /// </summary>
        private static string FormatLedSignalDisplayText(JsonElement element)
        {
            // TryGetInt32 fails for fractions such as 1.5 and for out-of-range numbers, which then
            // take the text path below.
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int numericValue))
            {
                return GetLedSignalDisplayName(numericValue);
            }

            string text = GetJsonElementDisplayText(element, "USB Stick");
            if (string.IsNullOrWhiteSpace(text))
            {
                return "USB Stick";
            }

            text = text.Trim();
            if (int.TryParse(text, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out numericValue))
            {
                return GetLedSignalDisplayName(numericValue);
            }

            if (string.Equals(text, "TCP Connection", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, "TCP Gateway", StringComparison.OrdinalIgnoreCase))
            {
                return "TCP/IP Link";
            }

            if (string.Equals(text, "LED Test", StringComparison.OrdinalIgnoreCase))
            {
                return "LED Test";
            }

            return text;
        }

        /// <summary>
        /// The encryption setting is written in its canonical display form, such as "WPA2 PSK", not
        /// as a number.
        /// </summary>
        private static string ConvertWiFiEncryptDisplayNameToConfigValue(string displayName)
        {
            return NormalizeWiFiEncryptDisplayText(displayName);
        }

        /// <summary>
        /// A numeric JSON value is looked up by number. Anything else is read as text, defaulting
        /// to "WPA2 PSK", and then normalized.
        /// </summary>
        private static string FormatWiFiEncryptDisplayText(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int numericValue))
            {
                return GetWiFiEncryptDisplayName(numericValue);
            }

            return NormalizeWiFiEncryptDisplayText(GetJsonElementDisplayText(element, "WPA2 PSK"));
        }

        /// <summary>
        /// Blank input gives "WPA2 PSK", and integer text is looked up by number. Otherwise,
        /// underscores become spaces and the text is matched ignoring case, so "wpa_wpa2_psk"
        /// becomes "wpa wpa2 psk" and matches "WPA/WPA2 PSK".
        /// </summary>
        private static string NormalizeWiFiEncryptDisplayText(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "WPA2 PSK";
            }

            string trimmed = displayName.Trim();
            if (int.TryParse(trimmed, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out var numericValue))
            {
                return GetWiFiEncryptDisplayName(numericValue);
            }

            // The underscore-free copy is only used for matching. Unmatched input is returned
            // trimmed, with its underscores kept.
            string normalized = trimmed.Replace('_', ' ');

            if (string.Equals(normalized, "OPEN", StringComparison.OrdinalIgnoreCase))
            {
                return "OPEN";
            }

            if (string.Equals(normalized, "WEP", StringComparison.OrdinalIgnoreCase))
            {
                return "WEP";
            }

            if (string.Equals(normalized, "WPA PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WPA PSK";
            }

            if (string.Equals(normalized, "WPA2 PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WPA2 PSK";
            }

            if (string.Equals(normalized, "WPA/WPA2 PSK", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalized, "WPA WPA2 PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WPA/WPA2 PSK";
            }

            if (string.Equals(normalized, "WPA3 PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WPA3 PSK";
            }

            if (string.Equals(normalized, "WPA2/WPA3 PSK", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalized, "WPA2 WPA3 PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WPA2/WPA3 PSK";
            }

            if (string.Equals(normalized, "WAPI PSK", StringComparison.OrdinalIgnoreCase))
            {
                return "WAPI PSK";
            }

            return trimmed;
        }

        /// <summary>
        /// Blank input gives "4.0 legacy". Any other text is passed through trimmed, without
        /// checking it against known boards.
        /// </summary>
        private static string ConvertConnectorBoardDisplayNameToConfigValue(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "4.0 legacy";
            }

            return displayName.Trim();
        }

        /// <summary>
        /// Both the number 0 and the text "0" give "4.0 legacy", and 1 or "1" give "5.0 generic".
        /// Other numbers also give "4.0 legacy", while other text such as "2" is returned trimmed.
        /// </summary>
        private static string FormatConnectorBoardDisplayText(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int numericValue))
            {
                return numericValue switch
                {
                    0 => "4.0 legacy",
                    1 => "5.0 generic",
                    _ => "4.0 legacy"
                };
            }

            string text = GetJsonElementDisplayText(element, "4.0 legacy");
            if (string.IsNullOrWhiteSpace(text))
            {
                return "4.0 legacy";
            }

            text = text.Trim();
            if (string.Equals(text, "0", StringComparison.OrdinalIgnoreCase))
            {
                return "4.0 legacy";
            }

            if (string.Equals(text, "1", StringComparison.OrdinalIgnoreCase))
            {
                return "5.0 generic";
            }

            return text;
        }
    }
}
