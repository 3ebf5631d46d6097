/*
 * Drives the settings window: picking a tree node shows exactly one settings panel, and Write
 * Config turns every panel's entries into one configuration object, serializes it and queues it on
 * the serial link. The write path checks, in a fixed order, that no other transfer is running,
 * that the device configuration was fully read, and then each panel's inputs; the first failure
 * stops the write with a warning. Shared state ties the paths together: ConfigReadisValid gates
 * both filling the CAN panel and writing, and _lastConfigWriteJson marks a write in flight.
 * Helpers at the end map display names to config values and JSON values back to display names.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;


namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>Runs whenever the tree selection changes and hides all panels before showing the selection.</summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selection changes made while the tree is being rebuilt are ignored, so building the
            // tree never switches panels.
            if (_isUpdatingNavigationTree) return;
            // An unavailable node leaves the current panel in place and only refreshes the
            // connection state, with awaitingConfigRead set to true.
            if (!NavigationNodeAvailable(e.Node))
            {
                UpdateNavigationConnectionState(awaitingConfigRead: true);
                return;
            }

            // A top-level group node with children is not a page itself; its selection is
            // redirected to its first child.
            if (e.Node.Level == 0 && e.Node.FirstNode != null)
            {
                e.Node.Expand();
                // Setting SelectedNode raises this handler again for the child, which then shows
                // the child's panel; the return below keeps the parent from hiding panels a second
                // time.
                treeView1.SelectedNode = e.Node.FirstNode;
                return;
            }

            // The chosen name is recorded before any panel changes, even for names that fall
            // through to the idle panel.
            _lastNavigationPanelName = e.Node.Name;
            // All panels are hidden first, so after the switch only the panel for this node is
            // visible.
            HideNavigationPanels();

            switch (e.Node.Name)
            {
                case "General Setup":
                    PanelDevice.Visible = true;
                    break;
                case "HW Modules":
                    PanelHWModules.Visible = true;
                    break;
                case "WiFi Network":
                    PanelNetwork.Visible = true;
                    break;
                case "USB Storage":
                    PanelStorage.Visible = true;
                    // Stick information is requested only when the USB memory tab is already the
                    // active tab of the storage panel.
                    if (PanelStorage.IsUsbMemoryTabActive())
                        RequestUsbStickInfoRead();
                    break;
                case "Time and Date":
                    // Loaded date and time values are written into the panel before it is shown,
                    // so it never appears with stale fields.
                    ApplyLoadedDateTimeSettingsToPanel();
                    PanelDateTime.Visible = true;
                    break;
                case "RS232":
                    // The port tabs are updated before the panel becomes visible.
                    UpdateRs232PortTabVisibility();
                    PanelRS232.Visible = true;
                    // Entering the RS232 page marks it active, sets the GPS/GNSS poll timestamp to
                    // DateTime.MinValue and clears the awaiting-response flag, so no earlier
                    // status request is treated as still outstanding.
                    _isRs232PanelActive = true;
                    _lastGpsGnssStatusPollUtc = DateTime.MinValue;
                    _awaitingGpsGnssStatusResponse = false;
                    break;
                case HardwareFeatureCan:
                    UpdateCanBusTabVisibility();
                    // CAN1 settings are copied into the panel only after a complete configuration
                    // read, so the panel is never filled from a partial read.
                    if (ConfigReadisValid)
                    {
                        ApplyLoadedCan1SettingsToPanel();
                    }
                    PanelCAN.Visible = true;
                    break;
                case "Analog":
                    PanelAnalog.Visible = true;
                    break;
                case "PT100":
                    PanelPT100.Visible = true;
                    break;
                case "IMU":
                    PanelIMU.Visible = true;
                    break;
                case "UI-LED-Key":
                    PanelUI.Visible = true;
                    break;
                case "AWSS3":
                    PanelAWSS3.Visible = true;
                    break;
                case "MQTT":
                    PanelMQTT.Visible = true;
                    break;
                case "MqttCora":
                    // CORA MQTT credentials are refreshed each time before this panel is shown.
                    UpdateCoraMqttCredentials();
                    PanelMqttCora.Visible = true;
                    break;
                case "sFTP":
                    PanelSFTP.Visible = true;
                    break;
                case "CORA":
                    PanelCORA.Visible = true;
                    break;
                case "DWO":
                    PanelDWO.Visible = true;
                    break;
                case "HUG":
                    PanelHUG.Visible = true;
                    break;
                case "Configuration":
                    PanelConfiguration.Visible = true;
                    break;
                case "Debugging":
                    PanelDebugging.Visible = true;
                    break;
                case "Resources":
                    PanelResources.Visible = true;
                    break;
                case "UserCommands":
                    PanelUserRawInput.Visible = true;
                    break;
                case "Firmware":
                    PanelFWUpdate.Visible = true;
                    break;
                // Any node name not listed here, including one added to the tree without a case,
                // shows the idle panel.
                default:
                    PanelIdle.Visible = true;
                    break;
            }
            // This runs for every selection that reaches the switch, so leaving the Firmware page
            // from any node reports the deactivation.
            SetFirmwareUpdatePanelActive(e.Node.Name == "Firmware");
        }

        /// <summary>
        /// Tracks whether the firmware update page is showing and reports only the change from
        /// active to inactive. Example: Firmware then WiFi Network changes true to false and calls
        /// NotifyPanelDeactivated once; WiFi Network then Analog keeps false and does nothing;
        /// returning to Firmware only sets the flag.
        /// </summary>
        private void SetFirmwareUpdatePanelActive(bool active)
        {
            // Repeated calls with the same value return here, so the panel is not notified twice.
            if (_firmwareUpdatePanelActive == active) return;
            _firmwareUpdatePanelActive = active;
            if (!active)
                PanelFWUpdate.NotifyPanelDeactivated();
        }

        /// <summary>
        /// Serializes the form settings and sends them as cfgWriteAvi when Write Config is clicked.
        /// </summary>
        private void WriteCFG_Click(object sender, EventArgs e)
        {
            // A write that the device has not yet confirmed blocks a new one; the log explains why
            // the click did nothing.
            if (_configurationWriteAwaitingAck)
            {
                AppendDebug("Wait for the device to confirm the current configuration write." + Environment.NewLine);
                return;
            }

            // A non-empty _lastConfigWriteJson, which is set further down when a write starts,
            // counts as a transfer still in progress, as do pending PT100, IMU, DWO reset or
            // restore transfers.
            if (!string.IsNullOrEmpty(_lastConfigWriteJson)
                || _pt100CalibrationSavePending
                || _imuCalibrationWritePending
                || _dwoMaintenanceResetPending
                || IsConfigurationRestorePending())
            {
                AppendDebug("Wait for the current configuration transfer before Write Config." + Environment.NewLine);
                return;
            }
            // The null check lets this guard pass when there is no IMU panel; later code still
            // reads PanelIMU.
            if (PanelIMU != null && PanelIMU.IsCalibrationTransferBusy)
            {
                AppendDebug("Wait for the IMU calibration transfer before Write Config." + Environment.NewLine);
                return;
            }

            // Nothing is written until the device configuration has been read completely, so
            // values the device never sent cannot overwrite its settings.
            if (!ConfigReadisValid)
            {
                MessageBox.Show(
                    "The device configuration has not been read completely. No configuration was written. Please reconnect the device and wait until the connection status is green.",
                    "Configuration not loaded",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // The FTP server check runs before the panel values are read further down for
            // ftp_srv_port, ftp_srv_user and ftp_srv_pass.
            if (!PanelSFTP.ValidateServerSettings())
            {
                MessageBox.Show(
                    this,
                    "Please enter a port from 1 to 65535 and, when enabled, a username and password (maximum 63 UTF-8 bytes each).",
                    "FTP server settings",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // Both baud rates come back as out values and are written unchanged to rs232a_baud and
            // rs232b_baud.
            if (!TryGetRs232BaudRatesForWrite(out uint rs232aBaud, out uint rs232bBaud))
            {
                MessageBox.Show(
                    this,
                    "Both RS232 baud rates must be read from the device and any changes must be valid positive numbers. No configuration was written.",
                    "RS232 configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // All nine parsed analog values are used as they are in the configuration; on failure
            // none of them are used.
            if (!PanelAnalog.TryGetConfiguration(
                out double analogRateHz,
                out double analogOffset1,
                out double analogSlope1,
                out double analogOffset2,
                out double analogSlope2,
                out double analogOffset3,
                out double analogSlope3,
                out double analogOffset4,
                out double analogSlope4))
            {
                MessageBox.Show(
                    this,
                    "Please enter valid analog sampling rate, offset and slope values.",
                    "Analog configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // Rate, offset and slope for PT100 are parsed here; the sensor type and storage format
            // are read later without a check.
            if (!PanelPT100.TryGetMeasurementConfiguration(
                out double pt100RateHz,
                out double pt100Offset,
                out double pt100Slope))
            {
                MessageBox.Show(
                    this,
                    "Please enter valid PT100 sampling rate, offset and slope values.",
                    "PT100 configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // Null text becomes an empty string and surrounding spaces are removed before the
            // lookup, so " DWO " is checked as "DWO".
            string globalFn = PanelDevice.globalfct.Text?.Trim() ?? string.Empty;
            if (!ValidGlobalFunctionDisplayNames.Contains(globalFn))
            {
                MessageBox.Show(
                    "The Lorsatec article number is not valid.",
                    "Invalid article number",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                PanelDevice.globalfct.Focus();
                return;
            }
            // The allowed range stated to the user is -720 to 840 whole minutes; the parsed value
            // goes to time_tz_offset_min.
            if (!PanelDateTime.TryGetTimeOffsetMinutes(out int timeOffsetMinutes))
            {
                MessageBox.Show(
                    this,
                    "Please enter a time zone offset in whole minutes from -720 to 840.",
                    "Invalid time zone offset",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // The IMU calibration has no failure path here; whatever the panel holds is sent as
            // offsets and gains.
            PanelIMU.GetCurrentAccelerationCalibration(out int imuOffsetX, out int imuOffsetY, out int imuOffsetZ,
                out double imuGainX, out double imuGainY, out double imuGainZ);
            // can1: true reads the CAN1 storage settings, which are written as can1_format and
            // log_can_int_dest; the false call below feeds can0_format and log_can_ext_dest.
            if (!TryGetCanStorageConfiguration(can1: true, out int canInternalFormat, out int canInternalDest))
            {
                MessageBox.Show(
                    "The CAN1 storage format is not valid.",
                    "Invalid CAN1 storage format",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                PanelCAN.CAN_1_format.Focus();
                return;
            }
            if (!TryGetCanStorageConfiguration(can1: false, out int canExternalFormat, out int canExternalDest))
            {
                MessageBox.Show(
                    "The CAN2 storage format is not valid.",
                    "Invalid CAN2 storage format",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // mcpSpeed is nullable; a successful result may be null and is passed to mcp_speed as
            // it is.
            if (!TryGetCan2BitrateForWrite(out int? mcpSpeed))
            {
                MessageBox.Show(
                    "Unsupported CAN2 bitrate.",
                    "Invalid CAN2 bitrate",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // CAN2 mirrors CAN1 filter rows: IDs up to 0x1FFFFFFF.
            bool can2UseRange = string.Equals(PanelCAN.CAN2_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            // Defaults cover the full 29-bit extended ID space, 0 to 0x1FFFFFFF.
            uint can2RangeStart = 0;
            uint can2RangeEnd = 0x1FFFFFFF;
            // For CAN2 the start <= end rule is part of the parse result. Example: start 100 and
            // end 7FF parse to 0x100..0x7FF; start 800 and end 100 count as unparsed.
            bool can2RangeParsed =
                TryParseCanIdHex(PanelCAN.CAN2_RangeStart.Text, out can2RangeStart)
                && TryParseCanIdHex(PanelCAN.CAN2_RangeEnd.Text, out can2RangeEnd)
                && can2RangeStart <= can2RangeEnd;
            // Only Range mode rejects a bad pair; in other modes the entry is ignored.
            if (can2UseRange && !can2RangeParsed)
            {
                MessageBox.Show(
                    "CAN2 requires hexadecimal IDs between 00000000 and 1FFFFFFF, start <= end.",
                    "Invalid CAN2 filter",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // The out parameters may already hold partial results when parsing fails, so the full
            // range is restored explicitly instead of relying on the initial values.
            if (!can2RangeParsed)
            {
                can2RangeStart = 0;
                can2RangeEnd = 0x1FFFFFFF;
            }

            bool can1UseRange = string.Equals(PanelCAN.CAN1_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            uint can1RangeStart = 0;
            uint can1RangeEnd = 0x1FFFFFFF;
            // Unlike CAN2, the CAN1 parse result covers only the hex format; the order of start
            // and end is checked further down.
            bool can1RangeParsed =
                TryParseCanIdHex(PanelCAN.CAN1_RangeStart.Text, out can1RangeStart)
                && TryParseCanIdHex(PanelCAN.CAN1_RangeEnd.Text, out can1RangeEnd);
            if (can1UseRange && !can1RangeParsed)
            {
                MessageBox.Show(
                    "The CAN1 filter range must contain hexadecimal CAN IDs between 00000000 and 1FFFFFFF.",
                    "Invalid CAN1 filter range",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }
            // Outside Range mode an unreadable pair is replaced by the full range, as for CAN2.
            if (!can1RangeParsed)
            {
                can1RangeStart = 0;
                can1RangeEnd = 0x1FFFFFFF;
            }

            // The order check applies only in Range mode; otherwise a parsed pair is sent as
            // entered.
            if (can1UseRange && can1RangeStart > can1RangeEnd)
            {
                MessageBox.Show(
                    "The CAN1 filter start ID must not be greater than the end ID.",
                    "Invalid CAN1 filter range",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Surrounding spaces are removed from the broker, and that trimmed text is what
            // aws_broker receives.
            string mqttBroker = PanelMQTT.MQTTBroker.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(mqttBroker))
            {
                MessageBox.Show(
                    "The MQTT broker address must not be empty.",
                    "Invalid MQTT broker",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                PanelMQTT.MQTTBroker.Focus();
                return;
            }
            // The port must parse as an int in the current culture and fall inside 1 to 65535; for
            // example 1883 passes, while 0 and 70000 show the warning.
            if (!int.TryParse(PanelMQTT.MQTTPort.Text, out int mqttPort) || mqttPort < 1 || mqttPort > 65535)
            {
                MessageBox.Show(
                    "The MQTT port must be a number between 1 and 65535.",
                    "Invalid MQTT port",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                PanelMQTT.MQTTPort.Focus();
                return;
            }
            // CORA MQTT is validated and sent only for a CORA article with the MqttCora module
            // checked; otherwise cora_mqtt_interval stays null.
            bool sendCoraMqtt = IsCoraArticle && PanelHWModules.SysMqttCora.Checked;
            // ValidationError returns null when the settings are acceptable and a message
            // otherwise, and it is called only when CORA MQTT is being sent.
            string coraMqttError = sendCoraMqtt ? PanelMqttCora.ValidationError(PanelCORA.CoraID.Text) : null;
            if (coraMqttError != null)
            {
                MessageBox.Show(this, coraMqttError, "Invalid CORA MQTT configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // DWO and HUG are detected case-insensitively on the trimmed function text, and these
            // two flags decide which customer block and CORA fields are built.
            bool isDwoFunction = string.Equals(PanelDevice.globalfct.Text?.Trim(), GlobalFunctionDwoDisplayName,
                StringComparison.OrdinalIgnoreCase);
            bool isHugFunction = string.Equals(PanelDevice.globalfct.Text?.Trim(), GlobalFunctionHugDisplayName,
                StringComparison.OrdinalIgnoreCase);
            HugSettings hugSettings = null;
            // hugSettings stays null unless the HUG function is selected and its panel returns a
            // valid configuration.
            if (isHugFunction && !PanelHUG.TryGetConfiguration(out hugSettings, out string hugError))
            {
                MessageBox.Show(hugError, "Invalid HUG configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DwoSettings dwoSettings = null;
            // dwoSettings is read only for the DWO function; the message lists every DWO rule,
            // because a failure does not say which rule was broken.
            if (isDwoFunction && !PanelDWO.TryGetConfiguration(out dwoSettings))
            {
                MessageBox.Show(
                    "DWO limits must be whole numbers from 0 to 4294967295. " +
                    "Wiper detection interval must be a whole number from 1 to 3600 seconds. " +
                    "Mounting angles must be between -180 and 180 degrees. " +
                    "Forward and bargraph must use different X/Y axes, including inverted settings. " +
                    "PT100 and wiper sensor IDs must not exceed 16 UTF-8 bytes.",
                    "Invalid DWO configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

                // Builds the full cfgWriteAvi payload from the values checked above plus direct
                // control reads with fallbacks. Parity "odd" maps to 1 and "even" to 2, anything
                // else to 0. Stop bits "1.5" map to 2 and "2" to 3, otherwise 1. CAN1 filter mode
                // "ID to File (HUG)" maps to 2, Range to 1, else 0. The CAN1 baud has its dots
                // removed, so "250.000" becomes 250000, and text that does not parse falls back to
                // 250000. An unparsed LED brightness becomes 0, and unparsed data bits become 8.
                // HUG or DWO adds a customer block and nulls the CORA fields.
                var cfg = new ConfigStruct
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
                    cora_mqtt_interval = sendCoraMqtt ? (int?)PanelMqttCora.Interval : null,
                    aws_broker = mqttBroker,
                    aws_port = mqttPort,

                    buzzer_en = PanelUI.BuzzerAction.SelectedIndex == 1,
                    button_action = PanelUI.ButtonAction,
                    led_src = ConvertLedSignalDisplayNameToConfigValue(PanelUI.LEDsignal.Text),
                    led_brt = int.TryParse(PanelUI.LEDbrtness.Text, out int ledBrightness) ? ledBrightness : 0,

                    imu_en = PanelHWModules.I2C_IMU9250.Text,
                    analog_input_mode = PanelAnalog.InputMode,
                    analog_slope_4 = analogSlope4,
                    analog_offset_4 = analogOffset4,
                    analog_gain_4 = PanelAnalog.Gain4,
                    analog_slope_3 = analogSlope3,
                    analog_offset_3 = analogOffset3,
                    analog_gain_3 = PanelAnalog.Gain3,
                    analog_gain_1 = PanelAnalog.Gain1,
                    analog_gain_2 = PanelAnalog.Gain2,
                    ads1115_en = PanelHWModules.I2C_ADS1115.Text,
                    analog_rate_hz = analogRateHz,
                    analog_store_format = PanelAnalog.StorageFormat,
                    analog_offset_1 = analogOffset1,
                    analog_slope_1 = analogSlope1,
                    analog_offset_2 = analogOffset2,
                    analog_slope_2 = analogSlope2,

                    pt100_en = PanelHWModules.I2C_MAX31865.Text,
                    sc18is606_en = PanelHWModules.I2C_SC18IS606.Text,
                    pt100_sensor_type = PanelPT100.SensorType,
                    pt100_rate_hz = pt100RateHz,
                    pt100_offset = pt100Offset,
                    pt100_slope = pt100Slope,
                    pt100_store_format = GetRs232StorageFormatValue(PanelPT100.PT100_store_format.Text),

                    // cfgWriteAvi keys imu_sleep_en, imu_store_format, imu_acc_g, imu_rate_hz, imu_lpf_hz
                    imu_sleep_en = PanelIMU.NoMotionSleep.Text,
                    imu_store_format = GetRs232StorageFormatValue(PanelIMU.IMU_store_format.Text),
                    imu_acc_g = int.TryParse(PanelIMU.ImuAccelerationRangeG.Text, out int imuAccRange)
                        ? imuAccRange
                        : 0,
                    imu_rate_hz = int.TryParse(PanelIMU.ImuSampleRateHz.Text, out int imuSmpRate)
                        ? imuSmpRate
                        : 0,
                    imu_lpf_hz = int.TryParse(PanelIMU.ImuLowPassFilter.Text, out int imuLpfHz)
                        ? imuLpfHz
                        : 0,
                    imu_acc_offset_x = imuOffsetX,
                    imu_acc_offset_y = imuOffsetY,
                    imu_acc_offset_z = imuOffsetZ,
                    imu_acc_gain_x = imuGainX,
                    imu_acc_gain_y = imuGainY,
                    imu_acc_gain_z = imuGainZ,

                    sys_pca9538_en = PanelHWModules.SysIOselect.Text,
                    sys_rv3032_en = PanelHWModules.SysRTCselect.Text,
                    rs232a_en = PanelHWModules.portRS232x1.Checked,
                    rs232b_en = PanelHWModules.portRS232x2.Checked,
                    rs232a_loopback = PanelDebugging.Rs232Loopback1Enabled,
                    rs232b_loopback = PanelDebugging.Rs232Loopback2Enabled,
                    can_ext_en = PanelHWModules.checkBox2.Checked,
                    can_int_en = PanelHWModules.checkBox1.Checked,
                    can_int_term = string.Equals(PanelCAN.CAN_1_Termination.Text, "120 Ohm", StringComparison.OrdinalIgnoreCase) ? 1 : 0,
                    twai_speed = uint.TryParse(PanelCAN.CAN_1_Baud.Text.Replace(".", ""), out uint canSpeed) ? canSpeed : 250000u,
                    mcp_speed = mcpSpeed,
                    can0_id_start = can2RangeStart,
                    can0_id_end = can2RangeEnd,
                    can0_format = canExternalFormat,
                    can1_format = canInternalFormat,
                    can1_filter_en = can1UseRange,
                    can1_filter_mode = string.Equals(PanelCAN.CAN1_Filter.Text, "ID to File (HUG)", StringComparison.OrdinalIgnoreCase) ? 2 : can1UseRange ? 1 : 0,
                    can1_id_start = can1RangeStart,
                    can1_id_end = can1RangeEnd,
                    log_can_ext_dest = canExternalDest,
                    log_can_int_dest = canInternalDest,
                    rs232a_baud = rs232aBaud,
                    rs232a_data_bits = byte.TryParse(PanelRS232.RS232_1_Bits.Text, out byte bits1) ? bits1 : (byte)8,
                    rs232a_parity = (byte)(PanelRS232.RS232_1_Parity.Text == "odd" ? 1 : PanelRS232.RS232_1_Parity.Text == "even" ? 2 : 0),
                    rs232a_stop_bits = (byte)(PanelRS232.RS232_1_stop.Text == "1.5" ? 2 : PanelRS232.RS232_1_stop.Text == "2" ? 3 : 1),
                    rs232a_protocol = GetRs232ProtocolValue(PanelRS232.RS232_1_prot.Text),
                    rs232a_storage_format = GetRs232StorageFormatValue(PanelRS232.RS232_1_format.Text),
                    rs232a_agg_delay_ms = GetRs232AggregationDelayMilliseconds(PanelRS232.collecttime1.Text),
                    rs232a_gps_sample_rate_ms = GetGpsSampleRateMilliseconds(PanelRS232.GPSsamplerate1.Text),
                    rs232b_baud = rs232bBaud,
                    rs232b_data_bits = byte.TryParse(PanelRS232.RS232_2_Bits.Text, out byte bits2) ? bits2 : (byte)8,
                    rs232b_parity = (byte)(PanelRS232.RS232_2_Parity.Text == "odd" ? 1 : PanelRS232.RS232_2_Parity.Text == "even" ? 2 : 0),
                    rs232b_stop_bits = (byte)(PanelRS232.RS232_2_stop.Text == "1.5" ? 2 : PanelRS232.RS232_2_stop.Text == "2" ? 3 : 1),
                    rs232b_protocol = GetRs232ProtocolValue(PanelRS232.RS232_2_prot.Text),
                    rs232b_storage_format = GetRs232StorageFormatValue(PanelRS232.RS232_2_format.Text),
                    rs232b_agg_delay_ms = GetRs232AggregationDelayMilliseconds(PanelRS232.collecttime2.Text),
                    rs232b_gps_sample_rate_ms = GetGpsSampleRateMilliseconds(PanelRS232.GPSsamplerate2.Text),

                    log_master_level = PanelDebugging.LogMaster.SelectedIndex,
                    log_dac_i2c_level = PanelDebugging.LogI2C.SelectedIndex,
                    log_spi_level = Math.Max(0, Math.Min(5, PanelDebugging.LogSPI.SelectedIndex)),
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
                    fastmount = PanelStorage.fastmount.Checked,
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

                    customer = isHugFunction
                        ? new CustomerConfiguration
                        {
                            type = "HUG",
                            version = 3,
                            settings = hugSettings
                        }
                        : isDwoFunction
                        ? new CustomerConfiguration { settings = dwoSettings }
                        : null,
                    cora_id = isDwoFunction || isHugFunction ? null : PanelCORA.CoraID.Text,
                    driver = isDwoFunction || isHugFunction ? null : PanelCORA.CoraDriver.Text,
                    testplan = isDwoFunction || isHugFunction ? null : PanelCORA.CoraTestplan.Text,
                    vehicle = isDwoFunction || isHugFunction ? null : PanelCORA.CoraVehicle.Text,
                    notes = isDwoFunction || isHugFunction ? null : PanelCORA.CoraNotes.Text,
                    global_fn = ConvertGlobalFunctionDisplayNameToConfigValue(globalFn),

                    time_sntp_en = PanelDateTime.TimeSyncSntpEnabled,
                    time_gps_en = PanelDateTime.TimeSyncGpsEnabled,
                    time_slew_en = PanelDateTime.UseTimeSlewEnabled,
                    time_sntp_server = PanelDateTime.NtpServer,
                    time_tz_offset_min = timeOffsetMinutes,

                    ftp_upload_mode = PanelSFTP.FtpUploadMode.SelectedIndex < 0 ? 0 : PanelSFTP.FtpUploadMode.SelectedIndex,
                    ftp_server = PanelSFTP.FtpServer.Text,
                    ftp_port = int.TryParse(PanelSFTP.FtpPort.Text, out int port) ? port : 0,
                    ftp_user = PanelSFTP.FtpUser.Text,
                    ftp_pass = PanelSFTP.FtpPass.Text,
                    ftp_protocol = PanelSFTP.FtpProtocol.SelectedIndex < 0 ? 0 : PanelSFTP.FtpProtocol.SelectedIndex,
                    ftp_fw_update_en = PanelHWModules.OTAupdateEn.Checked,
                    ftp_include_dbg_en = PanelSFTP.IncludeDebugOutputEnabled,
                    ftp_srv_en = !IsCoraFtpServerManaged && PanelSFTP.ServerEnabled,
                    ftp_srv_port = PanelSFTP.ServerPort,
                    ftp_srv_user = PanelSFTP.ServerUser,
                    ftp_srv_pass = PanelSFTP.ServerPassword
                };
                // The returned object replaces cfg, so any CAN2 changes made there are part of
                // what gets serialized.
                cfg = ApplyOptionalCan2SettingsForWrite(cfg);

                // The settings are nested under cfgWriteAvi, which names the command for the
                // device.
                ConfigWrapper wrap = new ConfigWrapper { cfgWriteAvi = cfg };
                // The serializer is called without options, so property names appear in the JSON
                // exactly as declared.
                string json = JsonSerializer.Serialize(wrap);
                // Keeping the JSON makes later Write Config clicks wait at the transfer guard
                // above while this write is in flight.
                _lastConfigWriteJson = json;
                // A new write starts with its retry count reset to zero.
                _configWriteRetryCount = 0;
                // The write state is entered before the data is queued.
                BeginNormalConfigurationWrite();
                // A false result from queueing is treated as a lost device: the disconnect is
                // handled first and the log records the cancelled write.
                if (!QueueSerialWrite(json))
                {
                    HandleSerialDisconnect();
                    AppendDebug("Configuration write cancelled: device disconnected." + Environment.NewLine);
                    return;
                }

        }

        /// <summary>Clears the debug output window.</summary>
        private void ClearLog_Click(object sender, EventArgs e)
        {
            // Buffered debug text that has not reached the text box yet is discarded under the
            // same lock used for buffering, so it cannot reappear after the clear.
            lock (_debugOutputSync)
            {
                _pendingDebugOutput.Clear();
            }
            // The text box itself is cleared through SafeInvoke, so the call works from any
            // thread; the buffer is emptied first.
            SafeInvoke(DebugOutput, new Action(() => DebugOutput.Clear()));
        }

        private static string ConvertGlobalFunctionDisplayNameToConfigValue(string displayName)
        {
            if (string.Equals(displayName, GlobalFunctionHugDisplayName, StringComparison.OrdinalIgnoreCase))
                return "HUG";
            // The generic name and its two aliases all give "0", compared case-insensitively.
            if (string.Equals(displayName, GlobalFunctionGenericDisplayName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(displayName, "<none>", StringComparison.OrdinalIgnoreCase)
                || string.Equals(displayName, "Default", StringComparison.OrdinalIgnoreCase))
                return "0";
            // CORA and DWO use case-insensitive comparison, like HUG and the generic names above.
            if (string.Equals(displayName, GlobalFunctionCoraDisplayName, StringComparison.OrdinalIgnoreCase))
                return "CORA";
            if (string.Equals(displayName, GlobalFunctionDwoDisplayName, StringComparison.OrdinalIgnoreCase))
                return "DWO";
            // No trimming happens in this method, so a name with surrounding spaces reaches this
            // pass-through.
            return displayName;
        }
        /// <summary>
        /// Maps the LED signal display text to the led_src code: 1 for the TCP link names, 2 for
        /// LED Test, 0 for everything else. Example: " TCP Gateway " is trimmed and gives 1.
        /// </summary>
        private static int ConvertLedSignalDisplayNameToConfigValue(string displayName)
        {
            // Null, empty and whitespace-only text give 0, which is the same code as any unknown
            // name.
            if (string.IsNullOrWhiteSpace(displayName))
                return 0;

            string normalized = displayName.Trim();
            // The current name "TCP/IP Link" and the two other TCP names all give code 1, so text
            // shown under any of them writes back the same value.
            if (string.Equals(normalized, "TCP/IP Link", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, "TCP Connection", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, "TCP Gateway", StringComparison.OrdinalIgnoreCase))
                return 1;

            if (string.Equals(normalized, "LED Test", StringComparison.OrdinalIgnoreCase))
                return 2;

            // Any other text, including an unrecognised name, falls back to code 0.
            return 0;
        }

        /// <summary>Formats a JSON LED signal value for the UI.</summary>
        private static string FormatLedSignalDisplayText(JsonElement element)
        {
            // A numeric JSON value that fits an int is treated as a signal code and turned into
            // its display name.
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int codeValue))
                return GetLedSignalDisplayName(codeValue);

            // "USB Stick" is passed as the fallback, and a blank result also becomes "USB Stick",
            // so the field is never empty.
            string raw = GetJsonElementDisplayText(element, "USB Stick");
            if (string.IsNullOrWhiteSpace(raw))
                return "USB Stick";

            raw = raw.Trim();
            // A string holding a number is parsed with the invariant culture and handled like a
            // numeric code. Example: "2" gives the same display name as the number 2.
            if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedCode))
                return GetLedSignalDisplayName(parsedCode);
            // The other TCP names are shown as "TCP/IP Link", the name that
            // ConvertLedSignalDisplayNameToConfigValue maps back to 1.
            if (string.Equals(raw, "TCP Connection", StringComparison.OrdinalIgnoreCase)
                || string.Equals(raw, "TCP Gateway", StringComparison.OrdinalIgnoreCase))
                return "TCP/IP Link";
            // Returning the constant gives the canonical spelling whatever case the device used.
            if (string.Equals(raw, "LED Test", StringComparison.OrdinalIgnoreCase))
                return "LED Test";
            // Unknown text is shown trimmed but otherwise as the device sent it.
            return raw;
        }

        /// <summary>Converts Lorsatec 50 WiFi encryption display names to cfgWriteAvi token strings.</summary>
        private static string ConvertWiFiEncryptDisplayNameToConfigValue(string displayName) =>
            NormalizeWiFiEncryptDisplayText(displayName);

        /// <summary>Formats wifi_encrypt from JSON (string token or legacy C enum integer).</summary>
        private static string FormatWiFiEncryptDisplayText(JsonElement element)
        {
            // A numeric value that fits an int is looked up as an encryption code and shown by its
            // display name.
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int numeric))
                return GetWiFiEncryptDisplayName(numeric);
            // String values go through the same normalization used when writing wifi_encrypt, with
            // "WPA2 PSK" as the fallback for a missing value, so read and write stay consistent.
            return NormalizeWiFiEncryptDisplayText(GetJsonElementDisplayText(element, "WPA2 PSK"));
        }

    } /*Class*/

} /*Namespace*/
