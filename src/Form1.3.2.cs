/*
 * Runs a background polling loop for a serial-connected device. Each pass checks the connection
 * and reset flags, triggers a reboot command or a full configuration read, and then turns every
 * queued JSON reply into updates on the form's panels. Replies waiting in _receivedJsonMessages
 * are drained under _receivedJsonSync in one locked step and parsed outside the lock. Each reply
 * first goes to the TryHandle… handlers, then its config object is matched key by key against the
 * panel controls. CAN1 values are not shown straight away. They are buffered in _loaded… fields
 * and applied only when a reply carrying "end":"final" proves that all of them arrived.
 */
using System;
 using System.Windows.Forms;
 using System.Text;
 using System.Drawing;
 using System.Collections.Generic;
 using System.IO.Ports;
 using System.Globalization;
 using System.Reflection;
 using System.Linq;
 using System.Threading;
 using System.Net.Http;
 using System.Net.Http.Headers;
 using System.Text.Json;
 using System.Text.Json.Serialization;
 using System.Management;
 
 namespace CyteTo
 {
     public partial class Form1 : Form
     {
         /// <summary>
         /// Loops until _isShuttingDown is set, sleeping at least 250 ms per pass, so it has to run
         /// on its own thread and not on the UI thread. A connected pass adds a further 10 ms,
         /// which gives a little under four passes per second. Every outcome of a pass is expressed
         /// through shared fields: ConfigReadisValid, _configReadPending, the _loaded… CAN1 and
         /// time values, COMoutString and the COMstatus button.
         /// </summary>
         public void ThreadReadCOM()
         {
             // The three certificate accumulators are declared outside the loop. Chunks therefore
             // keep building up across passes and across separate messages until an aws_port key
             // clears all three, so one certificate may be spread over several replies.
             string awsClientCertificateText = "";
             string awsClientKeyText = "";
             string awsRootCertificateText = "";
 
 
             // Starting invalid makes the first connected pass call TryRequestFullConfigRead. Only
             // a final reply that carries all six CAN1 fields sets this flag back to true.
             ConfigReadisValid = false;
             Console.WriteLine("start thread");
             while (true)
             {
                // Shutdown is checked at the top and again at the bottom of each pass, so the
                // thread returns within one pass of the flag being raised.
                if (_isShuttingDown) return;
                Thread.Sleep(250);
                // While a serial reset is in progress the whole pass is skipped: no queue
                // draining, no config request and no status update competes with the reset.
                if (_serialResetInProgress)
                    continue;
 
                // A manual pause adds 50 ms on top of the 250 ms sleep and skips all work. The
                // continue also skips the bottom shutdown check, but the top check still runs on
                // the next pass.
                if (_manualComPauseActive)
                {
                    Thread.Sleep(50);
                    continue;
                }
 
                 // Disconnected branch: every piece of partial state is discarded so that a
                 // reconnect starts a fresh read. The outgoing string, the raw collect buffer and
                 // the parsed-message queue are each cleared under their own lock, so replies from
                 // an earlier connection can never be applied later.
                 if (COMportOKtoUse == false)
                 {
                    InvalidateConfigReadState();

                    COMoutString = "";
                    lock (_serialInputSync)
                    {
                        COMinStringCollect = "";
                    }

                    lock (_receivedJsonSync)
                    {
                        _receivedJsonMessages.Clear();
                    }

                     // The placeholder text marks these fields as awaiting a new read. It is
                     // rewritten on every disconnected pass, about four times per second, and not
                     // only when the connection drops.
                     SafeInvoke(PanelDevice.DeviceName, () => PanelDevice.DeviceName.Text = "reading ...");
                     SafeInvoke(PanelDevice.DeviceFW, () => PanelDevice.DeviceFW.Text = "reading ...");
                     SafeInvoke(PanelDevice.hardwareID, () => PanelDevice.hardwareID.Text = "reading ...");
                    SafeInvoke(PanelUI.LEDbrtness, () => PanelUI.LEDbrtness.Text = "reading ...");
                    SafeInvoke(PanelNetwork.WiFiSSID, () => PanelNetwork.WiFiSSID.Text = "reading ...");
                    SafeInvoke(PanelNetwork.WiFipass, () => PanelNetwork.WiFipass.Text = "reading ...");
                }
                else
                {
                    try
                    { 
                        // A pending reboot takes priority over the config read. The command text
                        // is placed in COMoutString, and both input buffers are emptied so that no
                        // reply from before the reboot gets parsed. _configReadPending is dropped,
                        // and the reboot flag is cleared so the command is issued once.
                        // ConfigReadisValid is left as it is.
                        if (_RebootLorsatec == true)
                        {
                            COMoutString = "{\"cfgRebootAvi\":{\"param\":\"all\"}}";
                            lock (_serialInputSync)
                            {
                                COMinStringCollect = "";
                            }
                            lock (_receivedJsonSync)
                            {
                                _receivedJsonMessages.Clear();
                            }
                            _configReadPending = false;
                            _RebootLorsatec = false;
                        }
                        else if (ConfigReadisValid == false)
                        {
                            // Called on every connected pass while ConfigReadisValid is false.
                            // That includes the passes after a final reply that lacked one or more
                            // CAN1 fields.
                            TryRequestFullConfigRead();
                        }

                    // A short pause between issuing a request and looking at the reply queue.
                    Thread.Sleep(10);

                    // The count is checked under the lock first, so the usual empty case costs
                    // neither a list allocation nor a try block.
                    bool hasJsonMessage;
                    lock (_receivedJsonSync)
                    {
                        hasJsonMessage = _receivedJsonMessages.Count > 0;
                    }

                    if (hasJsonMessage)
                    {
                        try
                        {
                            // Snapshot: every queued message is moved into a local list inside one
                            // lock and parsed after the lock is released. Parsing and the UI
                            // invokes below can take a while, and holding _receivedJsonSync that
                            // long would block anything that enqueues replies. Dequeue keeps the
                            // messages in arrival order.
                            List<string> jsonMessagesToParse = new List<string>();
                            lock (_receivedJsonSync)
                            {
                                while (_receivedJsonMessages.Count > 0)
                                    jsonMessagesToParse.Add(_receivedJsonMessages.Dequeue());
                            }

                            foreach (string receivedJsonMessage in jsonMessagesToParse)
                            {
                                // Each message has its own try. A malformed reply, or one whose
                                // field has an unexpected JSON type, is logged together with its
                                // payload and skipped, and the remaining messages in the snapshot
                                // are still processed.
                                try
                                {
                                    using JsonDocument responseDocument = JsonDocument.Parse(receivedJsonMessage);

                                    // The using declaration disposes the JsonDocument at the end
                                    // of this iteration, and any JsonElement taken from it is only
                                    // valid until then. For that reason, every value handed to a
                                    // UI lambda below is first extracted into a string, number or
                                    // settings object.
                                    JsonElement responseRoot = responseDocument.RootElement;
                                    // Replies arrive either bare or wrapped as
                                    // {"cfgReply-Avi":{...}}. config points at the inner object
                                    // when the wrapper exists and at the root otherwise, so the
                                    // key lookups below work for both shapes. For example,
                                    // {"dev_nm":"A"} and {"cfgReply-Avi":{"dev_nm":"A"}} both set
                                    // the device name to A.
                                    JsonElement config = responseRoot;
                                    if (responseRoot.ValueKind == JsonValueKind.Object &&
                                              responseRoot.TryGetProperty("cfgReply-Avi", out JsonElement wrappedConfig))
                                    {
                                        config = wrappedConfig;
                                    }

                                    // The debug echo prints the whole root, wrapper included, as
                                    // formatted JSON text.
                                    if (ShowPCDebug.Checked)
                                    {
                                        AppendDebug(responseRoot.ToString());
                                    }

                                  // These handlers run for every message and receive the unwrapped
                                  // root, most of them also the raw text. Each one decides
                                  // internally whether the message concerns it. They run before
                                  // the generic field mapping, so an exception from any of them
                                  // skips the whole mapping for this message through the
                                  // per-message catch.
                                  TryHandleConfigWriteResponse(responseRoot);
                                  TryHandleUsbWriteBenchmarkResponse(receivedJsonMessage, responseRoot);
                                  TryHandleUsbMscDiagnosticResponse(receivedJsonMessage, responseRoot);
                                  TryHandleImuAccelerationSample(receivedJsonMessage, responseRoot);
                                  TryHandlePt100Sample(responseRoot);
                                  TryHandleAnalogSample(responseRoot);
                                  TryHandleUsbStickInfoResponse(receivedJsonMessage, responseRoot);
                                  TryHandleWiFiInfoResponse(receivedJsonMessage, responseRoot);
                                  TryHandleInternetPingResponse(receivedJsonMessage, responseRoot);
                                  TryHandleBufferInfoResponse(receivedJsonMessage, responseRoot);
                                  TryHandleCan1LossInfoResponse(receivedJsonMessage, responseRoot);
                                  TryHandleDeviceTimeResponse(receivedJsonMessage, responseRoot);
                                  TryHandleGpsGnssSystemStatusResponse(receivedJsonMessage, responseRoot);
 
                                 // The raw text is kept for the substring tests below. When a key
                                 // is found with Contains, it is then read with GetProperty on
                                 // config, which throws if config itself lacks that exact key.
                                 // Keys tested with TryGetProperty or TryGetBooleanProperty are
                                 // simply ignored when they are absent.
                                 string receivedMsg = receivedJsonMessage;
                                
                                 // Config-level helpers run on every message. Each receives the
                                 // whole unwrapped object and picks out the keys it handles.
                                 CaptureConfigurationSaveData(config);
                                 ApplyPt100Configuration(config);
                                ApplyAnalogConfiguration(config);
                                TryUpdateDeviceFirmwareVersion(config);
                                TryUpdateDeviceHardwareId(config);
                                 // dev_nm must be a JSON string, because GetString throws for
                                 // numbers and booleans. A JSON null gives a null device name,
                                 // which the label shows as empty.
                                 if (receivedMsg.Contains("dev_nm"))
                                 {
                                     var data = config.GetProperty("dev_nm");
                                     string dev_name = data.GetString();

                                     SafeInvoke(PanelDevice.DeviceName, () =>
                                         PanelDevice.DeviceName.Text = dev_name);
                                 }

                                 // Module version, connector board and LED source are looked up
                                 // through key constants, and their display text comes from the
                                 // matching Format… helper. The accepted value shapes are decided
                                 // there, and a missing key leaves its label untouched.
                                 if (config.TryGetProperty(ModuleVersionConfigKey, out JsonElement mod_ver))
                                 {
                                     string modVer = FormatModuleVersionDisplayText(mod_ver);
                                     SafeInvoke(PanelHWModules.PCBversion, () =>
                                         PanelHWModules.PCBversion.Text = modVer);
                                 }

                                if (config.TryGetProperty(ConnectorBoardConfigKey, out JsonElement plugVerValue))
                                {
                                    string plugVer = FormatConnectorBoardDisplayText(plugVerValue);
                                    SafeInvoke(PanelHWModules.connectorboard, () =>
                                        PanelHWModules.connectorboard.Text = plugVer);

                                }

                                if (config.TryGetProperty(LedSourceConfigKey, out JsonElement ledSigVer))
                                 {
                                    string ledState = FormatLedSignalDisplayText(ledSigVer);
                                    SafeInvoke(PanelUI.LEDsignal, () =>
                                         PanelUI.LEDsignal.Text = ledState);
                                 }
 
                                 // led_brt is read with GetInt16, so it must be an integer from
                                 // -32768 to 32767. A value such as 12.5 or a string throws and
                                 // ends processing of this message.
                                 if (receivedMsg.Contains("led_brt"))
                                 {
                                    var data = config.GetProperty("led_brt");
                                    int led_brt = data.GetInt16();
                                    SafeInvoke(PanelUI.LEDbrtness, () =>
                                        PanelUI.LEDbrtness.Text = led_brt.ToString()); 
                                 }

                                 // imu_en must be a JSON string, and its text is shown verbatim in
                                 // I2C_IMU9250.
                                 if (config.TryGetProperty("imu_en", out JsonElement imuen))
                                 {
                                     string ledState = imuen.GetString();

                                     SafeInvoke(PanelHWModules.I2C_IMU9250, () =>
                                         PanelHWModules.I2C_IMU9250.Text = ledState);
                                 }

                                // JsonElement.ToString gives the raw text for numbers and the
                                // unquoted text for strings, so 300 and "300" both display as 300.
                                if (config.TryGetProperty(ImuSleepConfigKey, out JsonElement imusleep))
                                {
                                    string imuSleepText = imusleep.ToString();
                                    SafeInvoke(PanelIMU.NoMotionSleep, () =>
                                        PanelIMU.NoMotionSleep.Text = imuSleepText);

                                }

                                // Only integer values are mapped. A string or fractional value
                                // fails TryGetInt32 and leaves the label as it was. The IMU
                                // storage format uses the same display-name table as the RS232
                                // storage formats.
                                if (config.TryGetProperty("imu_store_format", out JsonElement imustoreformat) &&
                                    imustoreformat.TryGetInt32(out int imuStorageFormatValue))
                                {
                                    string imuStorageFormatText = GetRs232StorageFormatDisplayName(imuStorageFormatValue);
                                    SafeInvoke(PanelIMU.IMU_store_format, () =>
                                        PanelIMU.IMU_store_format.Text = imuStorageFormatText);
                                }

                                // The rate's raw JSON text is written to PanelIMU.comboBox1's
                                // Text. The call is marshalled by hand with Invoke when it is made
                                // off the control's thread, and assigned directly otherwise.
                                if (config.TryGetProperty("imu_rate_hz", out JsonElement imurate))
                                 {
                                    string imuRateText = imurate.ToString();

                                    if (PanelIMU.comboBox1.InvokeRequired == true)
                                    {
                                        PanelIMU.comboBox1.Invoke(new Action(() =>
                                            PanelIMU.comboBox1.Text = imuRateText)); //  hz
                                    }
                                    else
                                    {
                                        PanelIMU.comboBox1.Text = imuRateText; // hz
                                    }
                                }

                                // imu_acc_g feeds two places. A numeric copy goes to
                                // SetAccelerationSensitivityG only when it converts to double. The
                                // raw text goes to the imu_rate label in every case, so an
                                // unconvertible value is still displayed but leaves the panel's
                                // scaling unchanged.
                                if (config.TryGetProperty("imu_acc_g", out JsonElement imuacc))
                                 {
                                    string imuSensitivityText = imuacc.ToString();
                                    if (TryConvertJsonValueToDouble(imuacc, out double imuSensitivityG))
                                    {
                                        PanelIMU.SetAccelerationSensitivityG(imuSensitivityG);
                                    }

                                    SafeInvoke(PanelIMU.imu_rate, () =>
                                        PanelIMU.imu_rate.Text = imuSensitivityText);
                                }

                                 // The low-pass filter value is written into
                                 // PanelIMU.RS232_1_Baud, using the same Invoke-or-direct pattern
                                 // as the rate above.
                                 if (config.TryGetProperty("imu_lpf_hz", out JsonElement imulpf))
                                 {
                                     string imuLpfText = imulpf.ToString();
                                    if (PanelIMU.RS232_1_Baud.InvokeRequired == true)
                                    {
                                        PanelIMU.RS232_1_Baud.Invoke(new Action(() =>
                                            PanelIMU.RS232_1_Baud.Text = imuLpfText));
                                    }
                                    else
                                    {
                                        PanelIMU.RS232_1_Baud.Text = imuLpfText;
                                    }
                                 }

                                // All six calibration keys share one helper. Each call passes the
                                // key, the target label, the offset or gain formatter and a setter
                                // whose first argument is the axis index: 0 for X, 1 for Y and 2
                                // for Z. These calls are what tie, for example, imu_acc_gain_y to
                                // gain index 1.
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_offset_x",
                                    PanelIMU.Xoffset,
                                    FormatImuCalibrationOffsetText,
                                    value => PanelIMU.SetAccelerationCalibrationOffsetRaw(0, value));
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_offset_y",
                                    PanelIMU.Yoffset,
                                    FormatImuCalibrationOffsetText,
                                    value => PanelIMU.SetAccelerationCalibrationOffsetRaw(1, value));
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_offset_z",
                                    PanelIMU.Zoffset,
                                    FormatImuCalibrationOffsetText,
                                    value => PanelIMU.SetAccelerationCalibrationOffsetRaw(2, value));
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_gain_x",
                                    PanelIMU.Xgain,
                                    FormatImuCalibrationGainText,
                                    value => PanelIMU.SetAccelerationCalibrationGain(0, value));
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_gain_y",
                                    PanelIMU.Ygain,
                                    FormatImuCalibrationGainText,
                                    value => PanelIMU.SetAccelerationCalibrationGain(1, value));
                                SetImuCalibrationConfigLabel(
                                    config,
                                    "imu_acc_gain_z",
                                    PanelIMU.Zgain,
                                    FormatImuCalibrationGainText,
                                    value => PanelIMU.SetAccelerationCalibrationGain(2, value));

                                 // The RTC and IO-expander selections must be JSON strings and are
                                 // shown as-is in the selector text.
                                 if (receivedMsg.Contains("sys_rv3032_en"))
                                 {
                                     var data = config.GetProperty("sys_rv3032_en");
                                     string RTCstate = data.GetString();

                                     SafeInvoke(PanelHWModules.SysRTCselect, () =>
                                         PanelHWModules.SysRTCselect.Text = RTCstate);
                                 }
 
                                 if (receivedMsg.Contains("sys_pca9538_en"))
                                 {
                                     var data = config.GetProperty("sys_pca9538_en");
                                     string str = data.GetString();

                                     SafeInvoke(PanelHWModules.SysIOselect, () =>
                                         PanelHWModules.SysIOselect.Text = str);
                                 }

                                 // TryGetBooleanProperty gates each checkbox. An absent or
                                 // unconvertible value leaves the checkbox in its current state
                                 // rather than clearing it.
                                 if (TryGetBooleanProperty(config, "rs232a_en", out bool rs232AEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.portRS232x1, () =>
                                         PanelHWModules.portRS232x1.Checked = rs232AEnabled);
                                 }

                                 // The loopback flags are properties on PanelDebugging and not on
                                 // a single control, so the panel itself is passed as the
                                 // SafeInvoke target.
                                 if (TryGetBooleanProperty(config, "rs232a_loopback", out bool rs232ALoopbackEnabled))
                                 {
                                     SafeInvoke(PanelDebugging, () =>
                                         PanelDebugging.Rs232Loopback1Enabled = rs232ALoopbackEnabled);
                                 }

                                 if (TryGetBooleanProperty(config, "rs232b_en", out bool rs232BEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.portRS232x2, () =>
                                         PanelHWModules.portRS232x2.Checked = rs232BEnabled);
                                 }

                                 if (TryGetBooleanProperty(config, "rs232b_loopback", out bool rs232BLoopbackEnabled))
                                 {
                                     SafeInvoke(PanelDebugging, () =>
                                         PanelDebugging.Rs232Loopback2Enabled = rs232BLoopbackEnabled);
                                 }

                                 // The external CAN flag drives PanelHWModules.checkBox2, and the
                                 // internal CAN flag drives checkBox1.
                                 if (TryGetBooleanProperty(config, "can_ext_en", out bool canExternalEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.checkBox2, () =>
                                         PanelHWModules.checkBox2.Checked = canExternalEnabled);
                                 }
 
                                 if (TryGetBooleanProperty(config, "can_int_en", out bool canInternalEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.checkBox1, () =>
                                         PanelHWModules.checkBox1.Checked = canInternalEnabled);
                                 }

                                 if (TryGetBooleanProperty(config, "aws_mqtt_en", out bool awsMqttEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.SysMQTTAWS, () =>
                                         PanelHWModules.SysMQTTAWS.Checked = awsMqttEnabled);
                                 }
 
                                 if (TryGetBooleanProperty(config, "aws_s3_upload_en", out bool awsS3Enabled))
                                 {                                   
                                     SafeInvoke(PanelHWModules.SysS3AWS, () =>
                                         PanelHWModules.SysS3AWS.Checked = awsS3Enabled); 
                                 }
 
                                 if (TryGetBooleanProperty(config, "sftp_en", out bool sftpEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.SysSFTP, () =>
                                         PanelHWModules.SysSFTP.Checked = sftpEnabled);
                                 }

                                // From here on, CAN1 values are not written to controls. Each one
                                // is stored in a _loaded… field and its _configReadSaw… flag is
                                // set. They are pushed to the panel together by
                                // ApplyLoadedCan1SettingsToPanel once the final marker shows that
                                // all six flags are set, so an incomplete reply never reaches the
                                // CAN1 controls.
                                if (TryGetBooleanProperty(config, "can_int_term", out bool can1TerminationEnabled))
                                {
                                    _loadedCanInternalTermination = can1TerminationEnabled;
                                    _configReadSawCan1Termination = true;
                                }

                                 // twai_speed is grouped with invariant commas, which are then
                                 // turned into dots: 500000 becomes "500,000" and then "500.000".
                                 // A negative or non-integer value fails TryGetUInt32 and is
                                 // ignored.
                                 if (config.TryGetProperty("twai_speed", out JsonElement data1) &&
                                     data1.TryGetUInt32(out uint twaiSpeedValue))
                                 {
                                     string twaiSpeedText = twaiSpeedValue.ToString("N0", CultureInfo.InvariantCulture).Replace(",",".");
                                      SafeInvoke(PanelCAN.CAN_1_Baud, () =>
                                          PanelCAN.CAN_1_Baud.Text = twaiSpeedText);
                                 }
 
                                // Presence is tested separately from the value read. A key that is
                                // present sets its seen-flag even when its value is unusable, and
                                // in that case the current _loaded value passed as GetJsonInt32's
                                // fallback is what gets stored.
                                bool canInternalFormatReceived = config.TryGetProperty("can1_format", out _);
                                bool canInternalDestinationReceived = config.TryGetProperty("log_can_int_dest", out _);
                                if (canInternalFormatReceived)
                                {
                                    _loadedCanInternalFormat = GetJsonInt32(config, "can1_format", _loadedCanInternalFormat);
                                    _configReadSawCan1Format = true;
                                }
                                if (canInternalDestinationReceived)
                                {
                                    _loadedCanInternalDestination = GetJsonInt32(config, "log_can_int_dest", _loadedCanInternalDestination);
                                    _configReadSawCan1Destination = true;
                                }
 
                                // can1_filter_en stores the on/off flag. It also derives the mode,
                                // 1 for on and 0 for off, but only while no explicit
                                // can1_filter_mode has been seen. An explicit mode therefore wins
                                // in either order: en=true followed by mode=2 gives 2, and mode=2
                                // followed by en=true also gives 2.
                                if (TryGetBooleanProperty(config, "can1_filter_en", out bool can1FilterEnabled))
                                {
                                    _loadedCan1FilterEnabled = can1FilterEnabled;
                                    if (!_configReadSawCan1FilterMode)
                                    {
                                        _loadedCan1FilterMode = can1FilterEnabled ? 1 : 0;
                                    }
                                    _configReadSawCan1Filter = true;
                                }

                                // Only the integer modes 0, 1 and 2 are accepted. Values such as
                                // 3, -1, 1.5 or "2" are ignored and leave both the mode and its
                                // flag unchanged. An accepted mode also counts as seeing the
                                // filter, so a reply that has a mode but no can1_filter_en still
                                // completes the CAN1 set.
                                if (config.TryGetProperty("can1_filter_mode", out JsonElement can1FilterModeValue) &&
                                    can1FilterModeValue.ValueKind == JsonValueKind.Number &&
                                    can1FilterModeValue.TryGetInt32(out int can1FilterModeReceived) &&
                                    can1FilterModeReceived >= 0 && can1FilterModeReceived <= 2)
                                {
                                    _loadedCan1FilterMode = can1FilterModeReceived;
                                    _configReadSawCan1FilterMode = true;
                                    _configReadSawCan1Filter = true;
                                }

                                if (config.TryGetProperty("can1_id_start", out _))
                                {
                                    // If a bound is present but not readable as an unsigned
                                    // integer, the fallback is used instead: 0 for the start and
                                    // 0x1FFFFFFF, the largest 29-bit value, for the end. The key
                                    // still counts as seen either way.
                                    _loadedCan1RangeStart = GetJsonUInt32(config, "can1_id_start", 0U);
                                    _configReadSawCan1RangeStart = true;
                                }

                                if (config.TryGetProperty("can1_id_end", out _))
                                {
                                    _loadedCan1RangeEnd = GetJsonUInt32(config, "can1_id_end", 0x1FFFFFFFU);
                                    _configReadSawCan1RangeEnd = true;
                                }

                                // mcp_speed is an index into Panel_CAN.Can2Bitrates, not a
                                // bitrate, and indices outside the array are ignored. The
                                // looked-up bitrate is grouped with the current culture's
                                // separator, and commas are then turned into dots.
                                if (config.TryGetProperty("mcp_speed", out JsonElement data2) && data2.TryGetInt32(out int can2SpeedValue))
                                {
                                    if (can2SpeedValue >= 0 && can2SpeedValue < Panel_CAN.Can2Bitrates.Length)
                                    {
                                        SafeInvoke(PanelCAN.CAN_2_Baud, () =>
                                            PanelCAN.CAN_2_Baud.Text = Panel_CAN.Can2Bitrates[can2SpeedValue].ToString("N0").Replace(",", "."));
                                    }
                                }

                                // A protocol value of 1 selects index 1, and every other integer
                                // selects index 0.
                                if (config.TryGetProperty("can0_protocol", out JsonElement can2Protocol) && can2Protocol.TryGetInt32(out int can2ProtocolValue))
                                {
                                    SafeInvoke(PanelCAN.CAN_2_prot, () =>
                                        PanelCAN.CAN_2_prot.SelectedIndex = can2ProtocolValue == 1 ? 1 : 0);
                                }

                                // Unlike CAN1, CAN2 settings go straight to the panel as they
                                // arrive. The filter flag becomes "Range" or "Off", and the
                                // termination flag becomes "120 Ohm" or "Off".
                                if (TryGetBooleanProperty(config, "can0_filter_en", out bool can2Filter))
                                {
                                    SafeInvoke(PanelCAN.CAN2_Filter, () =>
                                        PanelCAN.CAN2_Filter.Text = can2Filter ? "Range" : "Off");
                                }

                                // Range IDs are shown as eight upper-case hex digits, so 291
                                // becomes "00000123". Negative or fractional values are skipped.
                                if (config.TryGetProperty("can0_id_start", out JsonElement can2Start) && can2Start.TryGetUInt32(out uint can2StartValue))
                                {
                                    SafeInvoke(PanelCAN.CAN2_RangeStart, () =>
                                        PanelCAN.CAN2_RangeStart.Text = can2StartValue.ToString("X8"));
                                }

                                if (config.TryGetProperty("can0_id_end", out JsonElement can2End) && can2End.TryGetUInt32(out uint can2EndValue))
                                {
                                    SafeInvoke(PanelCAN.CAN2_RangeEnd, () =>
                                        PanelCAN.CAN2_RangeEnd.Text = can2EndValue.ToString("X8"));
                                }

                                if (TryGetBooleanProperty(config, "can_ext_term", out bool can2Term))
                                {
                                    SafeInvoke(PanelCAN.CAN_2_Termination, () =>
                                        PanelCAN.CAN_2_Termination.Text = can2Term ? "120 Ohm" : "Off");
                                }

                                if (TryGetBooleanProperty(config, "can_ext_listen_only", out bool can2Listen))
                                {
                                    SafeInvoke(PanelCAN.CAN2_ListenOnly, () =>
                                        PanelCAN.CAN2_ListenOnly.Checked = can2Listen);
                                }

                                if (TryGetBooleanProperty(config, "can_ext_no_ack", out bool can2NoAck))
                                {
                                    SafeInvoke(PanelCAN.CAN2_NoAck, () =>
                                        PanelCAN.CAN2_NoAck.Checked = can2NoAck);
                                }

                                // CAN2 format and destination are kept in _loaded fields because
                                // the display name combines both. If only one of them arrives, the
                                // other keeps its last loaded value. For example, a message
                                // carrying only log_can_ext_dest still refreshes CAN_2_format,
                                // using the previously stored format.
                                bool canExternalFormatReceived = config.TryGetProperty("can0_format", out _);
                                bool canExternalDestinationReceived = config.TryGetProperty("log_can_ext_dest", out _);
                                if (canExternalFormatReceived)
                                {
                                    _loadedCanExternalFormat = GetJsonInt32(config, "can0_format", _loadedCanExternalFormat);
                                }
                                if (canExternalDestinationReceived)
                                {
                                    _loadedCanExternalDestination = GetJsonInt32(config, "log_can_ext_dest", _loadedCanExternalDestination);
                                }

                                if (canExternalFormatReceived || canExternalDestinationReceived)
                                {
                                    string canExternalFormatText = GetCanStorageFormatDisplayName(_loadedCanExternalFormat, _loadedCanExternalDestination);
                                    SafeInvoke(PanelCAN.CAN_2_format, () =>
                                        PanelCAN.CAN_2_format.Text = canExternalFormatText);
                                }
 
                                 // The baud rate is grouped with the current culture and any comma
                                 // becomes a dot. So 115200 shows as "115.200" whether the culture
                                 // groups with a comma or with a dot.
                                 if (receivedMsg.Contains("rs232a_baud"))
                                 {
                                     var data = config.GetProperty("rs232a_baud");
                                     uint rs232baud = data.GetUInt32();
                                     string baudText = rs232baud.ToString("N0").Replace(",", ".");
                                     SafeInvoke(PanelRS232.RS232_1_Baud, () =>
                                         PanelRS232.RS232_1_Baud.Text = baudText);
                                 }
 
                                 // GetByte accepts only integers from 0 to 255. Anything else
                                 // throws and is reported through the per-message catch.
                                 if (receivedMsg.Contains("rs232a_data_bits"))
                                 {
                                     var data = config.GetProperty("rs232a_data_bits");
                                     byte rs232dba = data.GetByte();
                                     string dataBitsText = rs232dba.ToString();
                                     SafeInvoke(PanelRS232.RS232_1_Bits, () =>
                                         PanelRS232.RS232_1_Bits.Text = dataBitsText);
                                 }
 
                                 // Parity code 2 shows as even and 1 as odd. Every other byte
                                 // value, including 0, shows as none.
                                 if (receivedMsg.Contains("rs232a_parity"))
                                 {
                                     var data = config.GetProperty("rs232a_parity");
                                     byte rs232parityi = data.GetByte();

                                     string rs232par = rs232parityi switch
                                     {
                                         2 => "even",
                                         1 => "odd",
                                         _ => "none"
                                   };

                                   string parityText = rs232par;
                                   SafeInvoke(PanelRS232.RS232_1_Parity, () =>
                                        PanelRS232.RS232_1_Parity.Text = parityText);
                                }

                                 // Stop-bit code 3 shows as "2" and code 2 as "1.5". Any other
                                 // byte value shows as "1".
                                 if (receivedMsg.Contains("rs232a_stop_bits"))
                                {
                                     var data = config.GetProperty("rs232a_stop_bits");
                                     byte rs232stopbit = data.GetByte();


                                     string rs232stop = rs232stopbit switch
                                     {
                                         3 => "2",
                                         2 => "1.5",
                                         _ => "1"
                                     };

                                     string stopBitsText = rs232stop;
                                     SafeInvoke(PanelRS232.RS232_1_stop, () =>
                                          PanelRS232.RS232_1_stop.Text = stopBitsText);
                                 }

                                 // The protocol and storage-format codes are turned into display
                                 // names by shared helpers, so the RS232 ports A and B always use
                                 // the same table.
                                 if (receivedMsg.Contains("rs232a_protocol"))
                                 {
                                     var data = config.GetProperty("rs232a_protocol");
                                     int rs232p1 = data.GetInt32();
                                     string displayValue = GetRs232ProtocolDisplayName(rs232p1);

                                     SafeInvoke(PanelRS232.RS232_1_prot, () =>
                                         PanelRS232.RS232_1_prot.Text = displayValue);
                                 }
 
                                 if (receivedMsg.Contains("rs232a_storage_format"))
                                 {
                                     var data = config.GetProperty("rs232a_storage_format");
                                     int rs232f1 = data.GetInt32();
                                     string displayValue = GetRs232StorageFormatDisplayName(rs232f1);

                                     SafeInvoke(PanelRS232.RS232_1_format, () =>
                                         PanelRS232.RS232_1_format.Text = displayValue);
                                 }
 
                                 // The aggregation delay, in ms, is shown as a plain invariant
                                 // integer without grouping, unlike the baud fields.
                                 if (receivedMsg.Contains("rs232a_agg_delay_ms"))
                                 {
                                     var data = config.GetProperty("rs232a_agg_delay_ms");
                                     uint rs232t1 = data.GetUInt32();
                                     string agg1Text = rs232t1.ToString(CultureInfo.InvariantCulture);
                                     SafeInvoke(PanelRS232.collecttime1, () =>
                                         PanelRS232.collecttime1.Text = agg1Text);
                                 }
 
                                 // The GPS sample rate is formatted by FormatGpsSampleRateText, so
                                 // its unit and scaling text are decided there.
                                 if (receivedMsg.Contains("rs232a_gps_sample_rate_ms"))
                                 {
                                     var data = config.GetProperty("rs232a_gps_sample_rate_ms");
                                     uint rs232g1 = data.GetUInt32();
                                     string displayValue = FormatGpsSampleRateText(rs232g1);

                                     SafeInvoke(PanelRS232.GPSsamplerate1, () =>
                                         PanelRS232.GPSsamplerate1.Text = displayValue);
                                 }
 
                                 // The port B blocks mirror port A key for key, using rs232b_ keys
                                 // and the _2, collecttime2 and GPSsamplerate2 controls. A change
                                 // to one port's mapping usually needs the same change in the
                                 // other.
                                 if (receivedMsg.Contains("rs232b_baud"))
                                 {
                                     var data = config.GetProperty("rs232b_baud");
                                     uint rs232baud = data.GetUInt32();
                                     string baudText = rs232baud.ToString("N0").Replace(",", ".");
                                     SafeInvoke(PanelRS232.RS232_2_Baud, () =>
                                         PanelRS232.RS232_2_Baud.Text = baudText);
                                 }
 
                                 if (receivedMsg.Contains("rs232b_data_bits"))
                                 {
                                     var data = config.GetProperty("rs232b_data_bits");
                                     byte rs232dba = data.GetByte();
                                     string dataBitsText = rs232dba.ToString();
                                     SafeInvoke(PanelRS232.RS232_2_Bits, () =>
                                         PanelRS232.RS232_2_Bits.Text = dataBitsText);
                                 }
 
                                 if (receivedMsg.Contains("rs232b_parity"))
                                 {
                                     var data = config.GetProperty("rs232b_parity");
                                     byte rs232parityi = data.GetByte();

                                     string rs232par = rs232parityi switch
                                     {
                                         2 => "even",
                                         1 => "odd",
                                         _ => "none"
                                   };
                                   string parityText = rs232par;
                                   SafeInvoke(PanelRS232.RS232_2_Parity, () =>
                                        PanelRS232.RS232_2_Parity.Text = parityText);
                                }

                                 if (receivedMsg.Contains("rs232b_stop_bits"))
                                {
                                     var data = config.GetProperty("rs232b_stop_bits");
                                     byte rs232stopbit = data.GetByte();

                                     string rs232stop = rs232stopbit switch
                                     {
                                         3 => "2",
                                         2 => "1.5",
                                         _ => "1"
                                     };

                                     string stopBitsText = rs232stop;
                                     SafeInvoke(PanelRS232.RS232_2_stop, () =>
                                          PanelRS232.RS232_2_stop.Text = stopBitsText);
                                 }

                                 if (receivedMsg.Contains("rs232b_protocol"))
                                 {
                                     var data = config.GetProperty("rs232b_protocol");
                                     int rs232p1 = data.GetInt32();
                                     string displayValue = GetRs232ProtocolDisplayName(rs232p1);

                                     SafeInvoke(PanelRS232.RS232_2_prot, () =>
                                         PanelRS232.RS232_2_prot.Text = displayValue);
                                 }
 
                                 if (receivedMsg.Contains("rs232b_storage_format"))
                                 {
                                     var data = config.GetProperty("rs232b_storage_format");
                                     int rs232f1 = data.GetInt32();
                                     string displayValue = GetRs232StorageFormatDisplayName(rs232f1);

                                     SafeInvoke(PanelRS232.RS232_2_format, () =>
                                         PanelRS232.RS232_2_format.Text = displayValue);
                                  }
 
                                 if (receivedMsg.Contains("rs232b_agg_delay_ms"))
                                 {
                                     var data = config.GetProperty("rs232b_agg_delay_ms");
                                     uint rs232t1 = data.GetUInt32();
                                     string agg2Text = rs232t1.ToString(CultureInfo.InvariantCulture);
                                     SafeInvoke(PanelRS232.collecttime2, () =>
                                         PanelRS232.collecttime2.Text = agg2Text);
                                 }

                                 if (receivedMsg.Contains("rs232b_gps_sample_rate_ms"))
                                {
                                     var data = config.GetProperty("rs232b_gps_sample_rate_ms");
                                     uint rs232g1 = data.GetUInt32();
                                     string displayValue = FormatGpsSampleRateText(rs232g1);

                                     SafeInvoke(PanelRS232.GPSsamplerate2, () =>
                                         PanelRS232.GPSsamplerate2.Text = displayValue);
                                }
 
                                 // wifi_pwr accepts several shapes. JSON true or false is used
                                 // directly. A number is on when it is non-zero, so 2 means on. A
                                 // string is on for "true", "on" or "1" in any case, so "ON" means
                                 // on and "yes" means off. Any other shape, including null, gives
                                 // off.
                                 if (receivedMsg.Contains("wifi_pwr"))
                                 {
                                     var data = config.GetProperty("wifi_pwr");
                                     bool wifiPowerEnabled = false;

                                     if (data.ValueKind == JsonValueKind.True)
                                     {
                                         wifiPowerEnabled = true;
                                     }
                                     else if (data.ValueKind == JsonValueKind.False)
                                     {
                                         wifiPowerEnabled = false;
                                     }
                                     else if (data.ValueKind == JsonValueKind.Number && data.TryGetInt32(out int wifiPowerInt))
                                     {
                                         wifiPowerEnabled = wifiPowerInt != 0;
                                     }
                                     else if (data.ValueKind == JsonValueKind.String)
                                     {
                                         string wifiPowerText = data.GetString();
                                         wifiPowerEnabled =
                                             string.Equals(wifiPowerText, "true", StringComparison.OrdinalIgnoreCase) ||
                                             string.Equals(wifiPowerText, "on", StringComparison.OrdinalIgnoreCase) ||
                                             string.Equals(wifiPowerText, "1", StringComparison.OrdinalIgnoreCase);
                                     }

                                     SafeInvoke(PanelHWModules.SysWifionoff, () =>
                                         PanelHWModules.SysWifionoff.Checked = wifiPowerEnabled);
                                 }

                                 // LTE and USB power use the shared boolean reader, so they are
                                 // skipped when the value is unusable instead of being forced off
                                 // as wifi_pwr is.
                                 if (TryGetBooleanProperty(config, "lte_pwr", out bool ltePowerEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.SysLTEonoff, () =>
                                         PanelHWModules.SysLTEonoff.Checked = ltePowerEnabled);
                                 }

                                 if (TryGetBooleanProperty(config, "usb_pwr", out bool usbPowerEnabled))
                                 {
                                     SafeInvoke(PanelHWModules.SysUSBonoff, () =>
                                         PanelHWModules.SysUSBonoff.Checked = usbPowerEnabled);
                                 }
 
                                 // The SSID and password must be JSON strings and are shown
                                 // verbatim. A JSON null sets a null Text, which the control shows
                                 // as empty.
                                 if (receivedMsg.Contains("wifi_ssid"))
                                 {
                                     var data = config.GetProperty("wifi_ssid");
                                     string wssid = data.GetString();
 
                                     SafeInvoke(PanelNetwork.WiFiSSID, () =>
                                         PanelNetwork.WiFiSSID.Text = wssid);
                                 }
 
                                 if (receivedMsg.Contains("wifi_pass"))
                                 {
                                     var data = config.GetProperty("wifi_pass");
                                     string wpass = data.GetString();

                                     SafeInvoke(PanelNetwork.WiFipass, () =>
                                         PanelNetwork.WiFipass.Text = wpass);
                                 }

                                 // The power mode is only accepted as an integer and is clamped to
                                 // the list's range. With three items, 5 selects index 2 and -1
                                 // selects index 0.
                                 if (config.TryGetProperty("wifi_power_mode", out JsonElement wifiPowerModeValue) && wifiPowerModeValue.ValueKind == JsonValueKind.Number && wifiPowerModeValue.TryGetInt32(out int wifiPowerMode))
                                 {
                                     SafeInvoke(PanelNetwork.WifiPower, () =>
                                         PanelNetwork.WifiPower.SelectedIndex = Math.Max(0, Math.Min(wifiPowerMode, PanelNetwork.WifiPower.Items.Count - 1)));
                                 }

                                // The encryption display text comes from
                                // FormatWiFiEncryptDisplayText, so the accepted value shapes are
                                // decided there.
                                if (config.TryGetProperty(WiFiEncryptConfigKey, out JsonElement wifiEncrypt))
                                 {
                                    string wifiEncryptText = FormatWiFiEncryptDisplayText(wifiEncrypt);
                                    SafeInvoke(PanelNetwork.WiFiencrypt, () =>
                                        PanelNetwork.WiFiencrypt.Text = wifiEncryptText);
                                 }

                                 // This key has a different naming style from the others and is
                                 // matched exactly, case included.
                                 if (TryGetBooleanProperty(config, "WiFi-mDNSenabled", out bool wifiMdnsEnabled))
                                 {
                                     SafeInvoke(PanelNetwork.mDNSonoff, () =>
                                         PanelNetwork.mDNSonoff.Checked = wifiMdnsEnabled);
                                 }

                                 // en_st_ip is read as a JSON string. The checkbox is ticked only
                                 // for exactly "true", case-sensitive, and any other text unticks
                                 // it.
                                 if (receivedMsg.Contains("en_st_ip"))
                                 {
                                     var data = config.GetProperty("en_st_ip");
                                     string wpass = data.GetString();

                                     SafeInvoke(PanelNetwork.StaticIPEnable, () =>
                                     {
                                         PanelNetwork.StaticIPEnable.Checked = wpass == "true";
                                     });
 
                                 }
 
                                 // st_ip is tested with TryGetProperty and then read with
                                 // GetProperty, so it must be a JSON string or null.
                                 if (config.TryGetProperty("st_ip", out _))
                                 {
                                     var data = config.GetProperty("st_ip");
                                     string pass2 = data.GetString();

                                     SafeInvoke(PanelNetwork.StaticIPAdress, () =>
                                         PanelNetwork.StaticIPAdress.Text = pass2);
                                 }
 
                                 if (receivedMsg.Contains("st_gw"))
                                 {
                                     var data = config.GetProperty("st_gw");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelNetwork.StaticIPGW, () =>
                                         PanelNetwork.StaticIPGW.Text = temp);
                                 }
 
                                 if (receivedMsg.Contains("st_msk"))
                                 {
                                     var data = config.GetProperty("st_msk");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelNetwork.StaticIPMask, () =>
                                         PanelNetwork.StaticIPMask.Text = temp); 
                                 }
 
                                 if (receivedMsg.Contains("st_dns"))
                                 {
                                     var data = config.GetProperty("st_dns");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelNetwork.StaticIPDNS, () =>
                                         PanelNetwork.StaticIPDNS.Text = temp);
                                 }

                                 // cora_id is read directly with GetString. testplan, vehicle and
                                 // notes go through TryGetStringProperty with an empty default.
                                 // driver is used only when it is a JSON string, and otherwise
                                 // leaves the field unchanged.
                                 if (config.TryGetProperty("cora_id", out JsonElement corainfo))
                                 {
                                     string temp = corainfo.GetString();
                                     SafeInvoke(PanelCORA.CoraID, () =>
                                         PanelCORA.CoraID.Text = temp);
                                 }

                                if (config.TryGetProperty("testplan", out JsonElement corainfo2))
                                {
                                    string temp = TryGetStringProperty(config, "testplan", string.Empty);
                                    SafeInvoke(PanelCORA.CoraTestplan, () =>
                                        PanelCORA.CoraTestplan.Text = temp);
                                }

                                 if (config.TryGetProperty("vehicle", out JsonElement corainfo3))
                                 {
                                     string temp = TryGetStringProperty(config, "vehicle", string.Empty);
                                     SafeInvoke(PanelCORA.CoraVehicle, () =>
                                         PanelCORA.CoraVehicle.Text = temp);
                                 }

                                 if (config.TryGetProperty("driver", out JsonElement coraDriver) && coraDriver.ValueKind == JsonValueKind.String)
                                 {
                                     string driver = coraDriver.GetString();
                                     SafeInvoke(PanelCORA.CoraDriver, () =>
                                         PanelCORA.CoraDriver.Text = driver);
                                 }

                                 if (config.TryGetProperty("notes", out JsonElement corainfo5))
                                 {
                                     string temp = TryGetStringProperty(config, "notes", string.Empty);
                                     SafeInvoke(PanelCORA.CoraNotes, () =>
                                         PanelCORA.CoraNotes.Text = temp);
                                 }

                                 // Customer settings are applied only for type "DWO" with version
                                 // 1 and a settings member. That object is deserialised from its
                                 // raw text into DwoSettings and handed to PanelDWO in one UI
                                 // call.
                                 if (config.TryGetProperty("customer", out JsonElement customerConfig)
                                     && customerConfig.ValueKind == JsonValueKind.Object
                                     && TryGetStringProperty(customerConfig, "type", string.Empty) == "DWO"
                                     && GetJsonInt32(customerConfig, "version", 0) == 1
                                     && customerConfig.TryGetProperty("settings", out JsonElement dwoSettingsJson))
                                 {
                                     DwoSettings dwoSettings = JsonSerializer.Deserialize<DwoSettings>(dwoSettingsJson.GetRawText());
                                     SafeInvoke(PanelDWO, () => PanelDWO.ApplyConfiguration(dwoSettings));
                                 }

                                // The HUG branch accepts versions 1, 2 and 3 and passes the
                                // version to HugSettings.FromJson, which decides how the settings
                                // object is read for each version. Both customer branches read the
                                // same key, but their type tests differ, so at most one of them
                                // applies to a message.
                                if (config.TryGetProperty("customer", out JsonElement customerConfig2)
                                    && customerConfig2.ValueKind == JsonValueKind.Object
                                    && TryGetStringProperty(customerConfig2, "type", string.Empty) == "HUG"
                                    && (GetJsonInt32(customerConfig2, "version", 0) == 1
                                        || GetJsonInt32(customerConfig2, "version", 0) == 2
                                        || GetJsonInt32(customerConfig2, "version", 0) == 3)
                                    && customerConfig2.TryGetProperty("settings", out JsonElement hugSettingsJson))
                                {
                                    HugSettings hugSettings = HugSettings.FromJson(hugSettingsJson, GetJsonInt32(customerConfig2, "version", 0));
                                    SafeInvoke(PanelHUG, () => PanelHUG.ApplyConfiguration(hugSettings));
                                }
 
                                 // global_fn may be a number or a string, and anything else, such
                                 // as null, shows the generic display name. Numbers 0 to 7 map to
                                 // fixed display names, and any other number shows its digits, so
                                 // 9 shows "9".
                                 if (config.TryGetProperty("global_fn", out JsonElement globalFn))
                                 {
                                    string temp = GlobalFunctionGenericDisplayName;
                                    if (globalFn.ValueKind == JsonValueKind.Number && globalFn.TryGetInt32(out int globalFnTyp))
                                    {
                                        temp = globalFnTyp switch
                                        {
                                            7 => GlobalFunctionHugDisplayName,
                                            6 => GlobalFunctionM53766HugDisplayName,
                                            5 => "M53766",
                                            4 => "C51014",
                                            3 => "C51076",
                                            2 => GlobalFunctionDwoDisplayName,
                                            1 => GlobalFunctionCoraDisplayName,
                                            0 => GlobalFunctionGenericDisplayName,
                                            _ => globalFnTyp.ToString()
                                        };
                                    }
                                    else if (globalFn.ValueKind == JsonValueKind.String)
                                    {
                                          // Strings "0" to "7" map exactly as the numbers do.
                                          // "HUG", the HUG display name, the generic display name
                                          // and "default" are matched case-insensitively. "CORA"
                                          // and "DWO" are matched only in that exact case. A blank
                                          // string gives the generic name, and any other text is
                                          // shown as it is.
                                          string str = globalFn.GetString();
                                          temp = str switch
                                          {
                                              "0" => GlobalFunctionGenericDisplayName,
                                              "1" => GlobalFunctionCoraDisplayName,
                                              "2" => GlobalFunctionDwoDisplayName,
                                              "3" => "C51076",
                                              "4" => "C51014",
                                              "5" => "M53766",
                                              "6" => GlobalFunctionM53766HugDisplayName,
                                              "7" => GlobalFunctionHugDisplayName,
                                              _ when string.Equals(str, "HUG", StringComparison.OrdinalIgnoreCase) ||
                                                     string.Equals(str, GlobalFunctionHugDisplayName, StringComparison.OrdinalIgnoreCase) => GlobalFunctionHugDisplayName,
                                              _ when string.Equals(str, GlobalFunctionGenericDisplayName, StringComparison.OrdinalIgnoreCase) ||
                                                     string.Equals(str, "default", StringComparison.OrdinalIgnoreCase) => GlobalFunctionGenericDisplayName,
                                              "CORA" => GlobalFunctionCoraDisplayName,
                                              "DWO" => GlobalFunctionDwoDisplayName,
                                              _ when string.IsNullOrWhiteSpace(str) => GlobalFunctionGenericDisplayName,
                                              _ => str
                                          };
                                      }

                                        SafeInvoke(PanelDevice.globalfct, () =>
                                            PanelDevice.globalfct.Text = temp);
                                  }

                                // Both flags start at false because the out assignment inside &&
                                // is skipped when the key is missing, and C# requires them to be
                                // definitely assigned before use.
                                bool timeSntpEnabled = false;
                                bool timeGpsEnabled = false;
                                bool timeSntpSeen = receivedMsg.Contains("time_sntp_en") && TryGetBooleanProperty(config, "time_sntp_en", out timeSntpEnabled);
                                bool timeGpsSeen = receivedMsg.Contains("time_gps_en") && TryGetBooleanProperty(config, "time_gps_en", out timeGpsEnabled);

                                // The stored _loaded values are updated separately from the UI, so
                                // a later message can change one flag without losing the other.
                                if (timeSntpSeen)
                                {
                                    _loadedTimeSntpEnabled = timeSntpEnabled;
                                }
                                if (timeGpsSeen)
                                {
                                    _loadedTimeGpsEnabled = timeGpsEnabled;
                                }

                                // When both flags come in the same message they are applied
                                // together through SetTimeSyncSelection. When only one comes, only
                                // that one is applied, and the panel keeps the other as it is.
                                if (timeSntpSeen && timeGpsSeen)
                                {
                                    SafeInvoke(PanelDateTime, () =>
                                        PanelDateTime.SetTimeSyncSelection(timeSntpEnabled, timeGpsEnabled));
                                }
                                else if (timeSntpSeen)
                                {
                                    SafeInvoke(PanelDateTime, () =>
                                        PanelDateTime.SetTimeSyncSntpEnabled(timeSntpEnabled));
                                }
                                else if (timeGpsSeen)
                                {
                                    SafeInvoke(PanelDateTime, () =>
                                        PanelDateTime.SetTimeSyncGpsEnabled(timeGpsEnabled));
                                }

                                // The slew flag is stored as a loaded value and also pushed to the
                                // date/time panel straight away.
                                if (receivedMsg.Contains("time_slew_en") &&
                                    TryGetBooleanProperty(config, "time_slew_en", out bool timeSlewEnabled))
                                {
                                    _loadedTimeSlewEnabled = timeSlewEnabled;
                                    SafeInvoke(PanelDateTime, () =>
                                        PanelDateTime.SetUseTimeSlewEnabled(timeSlewEnabled));
                                }

                                 // The server name falls back to an empty string when it is not a
                                 // string, and that empty value is both stored and shown.
                                 if (receivedMsg.Contains("time_sntp_server"))
                                 {
                                     string timeSntpServer = TryGetStringProperty(config, "time_sntp_server", string.Empty);
                                     _loadedTimeSntpServer = timeSntpServer;
                                     SafeInvoke(PanelDateTime, () =>
                                         PanelDateTime.SetNtpServer(timeSntpServer));
                                 }

                                // The timezone offset is in minutes and is applied only when it
                                // reads as an Int32. For example, 120 is passed straight to
                                // SetTimeOffsetMinutes.
                                if (receivedMsg.Contains("time_tz_offset_min") &&
                                    TryGetInt32Property(config, "time_tz_offset_min", out int timeOffsetMinutes))
                                {
                                    _loadedTimeOffsetMinutes = timeOffsetMinutes;
                                    SafeInvoke(PanelDateTime, () =>
                                        PanelDateTime.SetTimeOffsetMinutes(timeOffsetMinutes));
                                }
  
                                 // The file method code is turned into a display name and chosen
                                 // by SelectedItem, so the name has to equal one of file1_method's
                                 // items to select it.
                                 if (receivedMsg.Contains("f1_mtd"))
                                 {
                                     var data = config.GetProperty("f1_mtd");
                                     int temp = data.GetInt16();

                                     string displayValue = GetFileMethodDisplayName(temp);
                                     if (PanelStorage.file1_method.InvokeRequired == true)
                                     {
                                         PanelStorage.file1_method.Invoke(new Action(() =>
                                             PanelStorage.file1_method.SelectedItem = displayValue));
                                     }
                                     else
                                     {
                                         PanelStorage.file1_method.SelectedItem = displayValue;
                                     }
                                 }

                                // The folder name is used only when it is a JSON string, and the
                                // null-coalescing keeps Text a non-null string.
                                if (config.TryGetProperty("folder_name", out JsonElement folderName)
                                    && folderName.ValueKind == JsonValueKind.String)
                                {
                                    string folderNameText = folderName.GetString();
                                    SafeInvoke(PanelStorage.folder_name, () =>
                                        PanelStorage.folder_name.Text = folderNameText ?? string.Empty);
                                }

                                 if (TryGetBooleanProperty(config, "log_ringbuffer_en", out bool ringbufferEnabled))
                                 {
                                     SafeInvoke(PanelStorage.usb_ringbuffer, () =>
                                         PanelStorage.usb_ringbuffer.Checked = ringbufferEnabled);
                                 }

                                // The four debug output targets are boolean properties on
                                // PanelDebugging, looked up through key constants. Each is skipped
                                // when its value is absent or unusable.
                                if (TryGetBooleanProperty(config, DebugUsbSerialOutputConfigKey, out bool debugUsbSerialEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () =>
                                        PanelDebugging.DebugUsbSerialEnabled = debugUsbSerialEnabled);
                                }

                                if (TryGetBooleanProperty(config, DebugFileStorageOutputConfigKey, out bool debugFileStorageEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () =>
                                        PanelDebugging.DebugFileStorageEnabled = debugFileStorageEnabled);
                                }

                                if (TryGetBooleanProperty(config, DebugWifiOutputConfigKey, out bool debugWifiEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () =>
                                        PanelDebugging.DebugWifiEnabled = debugWifiEnabled);
                                }

                                if (TryGetBooleanProperty(config, DebugBluetoothOutputConfigKey, out bool debugBluetoothEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () =>
                                        PanelDebugging.DebugBluetoothEnabled = debugBluetoothEnabled);
                                }

                                 // Any non-zero upload mode selects index 1, and 0 selects index
                                 // 0.
                                 if (receivedMsg.Contains("ftp_upload_mode"))
                                 {
                                      var data = config.GetProperty("ftp_upload_mode");
                                      int temp = data.GetInt16();

                                     SafeInvoke(PanelSFTP.FtpUploadMode, () =>
                                         PanelSFTP.FtpUploadMode.SelectedIndex = temp != 0 ? 1 : 0);

                                 }

                                 // The FTP server, user and password must be JSON strings. The
                                 // port must be an Int32 and is shown in decimal without grouping.
                                 if (receivedMsg.Contains("ftp_server"))
                                 {
                                     var data = config.GetProperty("ftp_server");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelSFTP.FtpServer, () =>
                                         PanelSFTP.FtpServer.Text = temp);
                                 }
 
                                 if (receivedMsg.Contains("ftp_port"))
                                 {
                                     var data = config.GetProperty("ftp_port");
                                     int temp = data.GetInt32();

                                     SafeInvoke(PanelSFTP.FtpPort, () =>
                                         PanelSFTP.FtpPort.Text = temp.ToString());
                                 }
 
                                 if (receivedMsg.Contains("ftp_user"))
                                 {
                                     var data = config.GetProperty("ftp_user");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelSFTP.FtpUser, () =>
                                         PanelSFTP.FtpUser.Text = temp);
                                 }
 
                                 if (receivedMsg.Contains("ftp_pass"))
                                 {
                                     var data = config.GetProperty("ftp_pass");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelSFTP.FtpPass, () =>
                                         PanelSFTP.FtpPass.Text = temp);
                                 }

                                 // The protocol index is clamped to the list. With two items, 3
                                 // selects 1 and -1 selects 0.
                                 if (receivedMsg.Contains("ftp_protocol")) 
                                 {
                                     var data = config.GetProperty("ftp_protocol");
                                     int temp = data.GetInt16();

                                     SafeInvoke(PanelSFTP.FtpProtocol, () =>
                                         PanelSFTP.FtpProtocol.SelectedIndex = Math.Max(0, Math.Min(temp, PanelSFTP.FtpProtocol.Items.Count - 1)));
                               }

                                // The firmware-update-over-FTP flag is shown on the
                                // hardware-modules panel, not on the SFTP panel.
                                if (TryGetBooleanProperty(config, "ftp_fw_update_en", out bool ftpFirmwareUpdateEnabled))
                                {
                                    SafeInvoke(PanelHWModules.OTAupdateEn, () =>
                                        PanelHWModules.OTAupdateEn.Checked = ftpFirmwareUpdateEnabled);
                                }

                                // The include-debug flag is a property on PanelSFTP, so the panel
                                // itself is the SafeInvoke target.
                                if (TryGetBooleanProperty(config, FtpIncludeDebugConfigKey, out bool ftpIncludeDebugEnabled))
                                {
                                    SafeInvoke(PanelSFTP, () =>
                                        PanelSFTP.IncludeDebugOutputEnabled = ftpIncludeDebugEnabled);
                                }

                                 if (receivedMsg.Contains("aws_broker"))
                                 {
                                     var data = config.GetProperty("aws_broker");
                                     string temp = data.GetString();

                                     SafeInvoke(PanelMQTT.MQTTBroker, () =>
                                         PanelMQTT.MQTTBroker.Text = temp);
                                }
 
                                 // Receiving aws_port clears all three certificate accumulators.
                                 // The port is expected in the same reply that opens a new
                                 // certificate transfer, so chunks from an earlier read are not
                                 // appended to the new one.
                                 if (receivedMsg.Contains("aws_port"))
                                 {
                                     var data = config.GetProperty("aws_port");
                                     int temp = data.GetInt32();

                                     SafeInvoke(PanelMQTT.MQTTPort, () =>
                                         PanelMQTT.MQTTPort.Text = temp.ToString());
 
                                    awsClientCertificateText = "";
                                    awsClientKeyText = "";
                                    awsRootCertificateText = "";
                                }

                                 // The root certificate arrives as up to 30 numbered chunks,
                                 // aws_root_crt00 to aws_root_crt29, because D2 pads i, so i=5
                                 // gives "aws_root_crt05". Each chunk found is appended with a
                                 // newline and the whole text so far is shown again. Chunks
                                 // numbered 30 or higher are ignored.
                                 for (int i = 0; i < 30; i++)
                                 {
                                     string identifier = "aws_root_crt" + i.ToString("D2");
                                     if (receivedMsg.Contains(identifier))
                                     {
                                         var data = config.GetProperty(identifier);
                                         string temp = data.GetString();
                                         awsRootCertificateText = awsRootCertificateText + temp + "\n";

                                         SafeInvoke(PanelMQTT.RootCA, () =>
                                             PanelMQTT.RootCA.Text = awsRootCertificateText);
 
                                       }
                                 }

                                 // The client certificate uses the same 30-chunk scheme with
                                 // aws_client_crt00 to aws_client_crt29. Its accumulator persists
                                 // across messages until aws_port clears it.
                                 for (int i = 0; i < 30; i++)
                                 {
                                     string identifier = "aws_client_crt" + i.ToString("D2"); 
                                     if (receivedMsg.Contains(identifier)) 
                                     {
                                         var data = config.GetProperty(identifier);
                                         string temp = data.GetString();
                                         awsClientCertificateText = awsClientCertificateText + temp + "\n";

                                         SafeInvoke(PanelMQTT.ClientCRT, () =>
                                             PanelMQTT.ClientCRT.Text = awsClientCertificateText);
 
                                      }
                                 }

                                 // The client key uses the same 30-chunk scheme with
                                 // aws_client_key00 to aws_client_key29.
                                 for (int i = 0; i < 30; i++)
                                 {
                                    string identifier = "aws_client_key" + i.ToString("D2"); 
                                     if (receivedMsg.Contains(identifier))
                                     {
                                         var data = config.GetProperty(identifier);
                                         string temp = data.GetString();
                                         awsClientKeyText = awsClientKeyText + temp + "\n";

                                        SafeInvoke(PanelMQTT.ClientKey, () =>
                                            PanelMQTT.ClientKey.Text = awsClientKeyText);
 
                                     }
                                 }

                                 // Each log level is used directly as SelectedIndex, so the
                                 // device's level numbering has to match the order of the combo's
                                 // items. An index outside the list makes the assignment throw,
                                 // which ends this message through the per-message catch.
                                 if (receivedMsg.Contains("log_master_level"))
                                 {
                                     var data = config.GetProperty("log_master_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogMaster.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogMaster.Invoke(new Action(() =>
                                             PanelDebugging.LogMaster.SelectedIndex = level));
                                     }
                                 }

                                // SPI log levels are applied by a helper between the master and
                                // I2C levels.
                                ApplySpiLogConfiguration(config);

                                 if (receivedMsg.Contains("log_dac_i2c_level"))
                                 {
                                     var data = config.GetProperty("log_dac_i2c_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogI2C.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogI2C.Invoke(new Action(() =>
                                             PanelDebugging.LogI2C.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_rtc_level"))
                                 {
                                     var data = config.GetProperty("log_rtc_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogRTC.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogRTC.Invoke(new Action(() =>
                                             PanelDebugging.LogRTC.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_dac_rs232_level"))
                                 {
                                     var data = config.GetProperty("log_dac_rs232_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogRS232.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogRS232.Invoke(new Action(() =>
                                             PanelDebugging.LogRS232.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_dast_level"))
                                 {
                                     var data = config.GetProperty("log_dast_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogDAST.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogDAST.Invoke(new Action(() =>
                                             PanelDebugging.LogDAST.SelectedIndex = level));
                                     }
                                 }

                                 // log_main_level drives the same LogMaster combo as
                                 // log_master_level. Because it is handled later, its value wins
                                 // when both keys are in one message.
                                 if (receivedMsg.Contains("log_main_level"))
                                 {
                                     var data = config.GetProperty("log_main_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogMaster.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogMaster.Invoke(new Action(() =>
                                             PanelDebugging.LogMaster.SelectedIndex = level));
                                     }

                                 }

                                 // LogSFTP is the only level combo here that is also assigned
                                 // directly when no Invoke is required. The others are assigned
                                 // only through Invoke.
                                 if (receivedMsg.Contains("log_sftp_level"))
                                 {
                                     var data = config.GetProperty("log_sftp_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogSFTP.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogSFTP.Invoke(new Action(() =>
                                             PanelDebugging.LogSFTP.SelectedIndex = level));
                                     }
                                     else
                                     {
                                         PanelDebugging.LogSFTP.SelectedIndex = level;
                                     }
 
                                 }

                                 if (receivedMsg.Contains("log_firmware_update_level"))
                                 {
                                     var data = config.GetProperty("log_firmware_update_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogFWUpdate.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogFWUpdate.Invoke(new Action(() =>
                                             PanelDebugging.LogFWUpdate.SelectedIndex = level));
                                     }
                                 }
 


                                 if (receivedMsg.Contains("log_buffer_level"))
                                 {
                                     var data = config.GetProperty("log_buffer_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogBuffer.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogBuffer.Invoke(new Action(() =>
                                             PanelDebugging.LogBuffer.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_serial_console_thread_level"))
                                 {
                                     var data = config.GetProperty("log_serial_console_thread_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogSerialConsole.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogSerialConsole.Invoke(new Action(() =>
                                             PanelDebugging.LogSerialConsole.SelectedIndex = level));
                                     }
                                 }




                                 // The SPI CAN level is shown in PanelDebugging.comboBox1.
                                 if (receivedMsg.Contains("log_dac_spi_can_level"))
                                 {
                                     var data = config.GetProperty("log_dac_spi_can_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.comboBox1.InvokeRequired == true)
                                     {
                                         PanelDebugging.comboBox1.Invoke(new Action(() =>
                                             PanelDebugging.comboBox1.SelectedIndex = level));
                                     }

                                 }

                                 if (receivedMsg.Contains("log_thread3_level"))
                                 {
                                     var data = config.GetProperty("log_thread3_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogThread3.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogThread3.Invoke(new Action(() =>
                                             PanelDebugging.LogThread3.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_avi_configuration_level"))
                                 {
                                     var data = config.GetProperty("log_avi_configuration_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogConfiguration.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogConfiguration.Invoke(new Action(() =>
                                             PanelDebugging.LogConfiguration.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_led_strip_level"))
                                 {
                                     var data = config.GetProperty("log_led_strip_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogLED.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogLED.Invoke(new Action(() =>
                                             PanelDebugging.LogLED.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_aws_iot_mqtts_level"))
                                 {
                                     var data = config.GetProperty("log_aws_iot_mqtts_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogAWSMQTT.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogAWSMQTT.Invoke(new Action(() =>
                                             PanelDebugging.LogAWSMQTT.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_mqtt_level"))
                                 {
                                     var data = config.GetProperty("log_mqtt_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogMQTT.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogMQTT.Invoke(new Action(() =>
                                             PanelDebugging.LogMQTT.SelectedIndex = level));
                                     }
                                 }

                                 // log_mqtt_client_level also drives LogMQTT. Being handled after
                                 // log_mqtt_level, it wins when both arrive together.
                                 if (receivedMsg.Contains("log_mqtt_client_level"))
                                 {
                                     var data = config.GetProperty("log_mqtt_client_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogMQTT.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogMQTT.Invoke(new Action(() =>
                                             PanelDebugging.LogMQTT.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_esp_tls_level"))
                                 {
                                     var data = config.GetProperty("log_esp_tls_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogESPTLS.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogESPTLS.Invoke(new Action(() =>
                                             PanelDebugging.LogESPTLS.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_transport_base_level"))
                                 {
                                     var data = config.GetProperty("log_transport_base_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogTransportBase.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogTransportBase.Invoke(new Action(() =>
                                             PanelDebugging.LogTransportBase.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_wifi_manager_level"))
                                 {
                                     var data = config.GetProperty("log_wifi_manager_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogWiFiMgmt.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogWiFiMgmt.Invoke(new Action(() =>
                                             PanelDebugging.LogWiFiMgmt.SelectedIndex = level));
                                     }
                                 }

                                 if (receivedMsg.Contains("log_https_handle_file_upload_level"))
                                 {
                                     var data = config.GetProperty("log_https_handle_file_upload_level");
                                     int level = data.GetInt16();

                                     if (PanelDebugging.LogHTTPs.InvokeRequired == true)
                                     {
                                         PanelDebugging.LogHTTPs.Invoke(new Action(() =>
                                             PanelDebugging.LogHTTPs.SelectedIndex = level));
                                     }
                                 }

                                 // The final marker is checked after every field of this same
                                 // message has been applied, so CAN1 keys carried in the final
                                 // reply itself still count towards completeness.
                                 if (TryGetStringProperty(config, "end", string.Empty) == "final")
                                 {
                                     _configReadPending = false;
                                   // All six seen-flags must be set for the read to count as
                                   // complete. Keys may come from any of the messages in this
                                   // read, in any order.
                                   bool completeCan1Received =
                                       _configReadSawCan1Format &&
                                       _configReadSawCan1Destination &&
                                       _configReadSawCan1Termination &&
                                       _configReadSawCan1Filter &&
                                       _configReadSawCan1RangeStart &&
                                       _configReadSawCan1RangeEnd;
                                   ConfigReadisValid = completeCan1Received;
                                   if (ConfigReadisValid)
                                   {
                                       // Both steps run in one UI call: the buffered CAN1 values
                                       // are pushed to the panel first, and change tracking is
                                       // reset after that, with the panel already holding the
                                       // loaded values. The status button shows PortAvifound, or
                                       // "Connected" when that is blank.
                                       SafeInvoke(this, () =>
                                       {
                                           ApplyLoadedCan1SettingsToPanel();
                                           ResetChangeTrackingState();
                                           COMstatus.UseVisualStyleBackColor = false;
                                           COMstatus.Text = string.IsNullOrWhiteSpace(PortAvifound) ? "Connected" : PortAvifound;
                                           COMstatus.BackColor = Color.Green;
                                       });
                                   }
                                   else
                                   {
                                       // Incomplete case: ConfigReadisValid stays false, so the
                                       // next connected pass calls TryRequestFullConfigRead again,
                                       // and the status turns yellow.
                                       AppendDebug("Incomplete configuration reply: one or more CAN1 fields are missing." + Environment.NewLine);
                                       SafeInvoke(COMstatus, () =>
                                       {
                                           COMstatus.UseVisualStyleBackColor = false;
                                           COMstatus.Text = "Incomplete CAN configuration";
                                           COMstatus.BackColor = Color.Yellow;
                                       });
                                   }
                                 }

                             }
                             catch (Exception ex)
                             {
                                 // The error and the full raw payload are both logged, so the
                                 // exact reply that failed can be examined from the debug output.
                                 AppendDebug("Response parse error: " + ex.Message + Environment.NewLine);
                                 AppendDebug("Response payload: " + receivedJsonMessage + Environment.NewLine);
                             }
                            }
                        }
                        catch (TimeoutException)
                        {
                            // A timeout while handling the queue only sets _continue back to true,
                            // and the loop carries on with its next pass.
                            _continue = true;
                        }
                        catch (Exception ex)
                        {
                            // Per-message errors are caught inside the loop, so this catch mainly
                            // covers the draining step. The message goes both to the console and
                            // to the debug output.
                            Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message);
                            AppendDebug("Response handling error: " + ex.Message + Environment.NewLine);
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // The outer catch covers the reboot and request steps as well as anything
                        // thrown outside the inner blocks. It sets _continue to false and marks
                        // COMstatus red with "xxx", and the loop keeps running.
                        Console.WriteLine("Fehler beim Öffnen der seriellen Schnittstelle: " + ex.Message);
                        _continue = false;

                         // The two properties are set in separate Invoke calls when the button
                         // belongs to another thread, and set directly otherwise.
                         if (COMstatus.InvokeRequired == true)
                         {
                            COMstatus.Invoke(new Action(() =>
                                COMstatus.Text = "xxx"));
                            COMstatus.Invoke(new Action(() =>
                                COMstatus.BackColor = Color.Red));
                         }
                         else
                         {
                            COMstatus.Text = "xxx";
                            COMstatus.BackColor = Color.Red;
                         }
 
                    }
                }

                // Second shutdown check, so a flag raised during a long round of message handling
                // ends the thread without another 250 ms sleep.
                if (_isShuttingDown)
                    return;
            }
        }
    }
}
