/*
 * Runs the serial worker loop that keeps a connected device's configuration mirrored in the
 * settings panels. Each pass of ThreadReadCOMCore sleeps, checks the shutdown, reset, pause and
 * port-availability flags, and then either queues a reboot request or asks for a full
 * configuration read until ConfigReadisValid is set. JSON strings waiting in
 * _receivedJsonMessages, guarded by _receivedJsonSync, are drained in one batch. Each message is
 * parsed and offered to the TryHandle* handlers. When a firmware profile is loaded and the read is
 * not exhausted, the message is also mapped key by key onto panel controls, mostly through
 * SafeInvoke. A reply whose end field reads "final" closes the read through
 * CompleteCanConfigurationRead, and a failure while handling one message is written to the debug
 * view without stopping the loop.
 */
using Point = System.Drawing.Point;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Body of the worker thread. The only exit is the _isShuttingDown check, so every shutdown
        /// goes through that flag. One pass takes about 250 ms, plus 10 ms after the request step
        /// and the time spent handling the batch. The certificate text gathered from messages lives
        /// in the three locals below, so it carries over from one message to the next and from one
        /// pass to the next until an aws_port message clears it.
        /// </summary>
        private void ThreadReadCOMCore()
        {
            // Accumulators for the chunked aws_root_crt, aws_client_crt and aws_client_key values.
            // Each chunk found is appended with a trailing newline, and all three are emptied
            // whenever a message carries aws_port.
            String awsClientCertificateText = "";
            String awsClientKeyText = "";
            String awsRootCertificateText = "";
            // Starting as invalid means the first pass with a usable port calls
            // TryRequestFullConfigRead.
            ConfigReadisValid = false;
            Console.WriteLine("start thread");
            while (true)
            {
                // Checked before the sleep, so a shutdown request is seen at most one pass late:
                // roughly 250 ms plus whatever batch is being handled.
                if (_isShuttingDown)
                {
                    return;
                }
                // Fixed poll interval. Every branch below that continues still pays this sleep, so
                // none of them spins the CPU.
                Thread.Sleep(250);

                // During a serial reset the loop changes no state at all. Buffers, queued messages
                // and panel text stay as they are until the reset flag clears.
                if (_serialResetInProgress)
                {
                    continue;
                }

                // A manual pause stretches each idle pass to about 300 ms. As in the reset case,
                // nothing is cleared, so messages already queued stay queued and are handled once
                // the pause ends.
                if (_manualComPauseActive)
                {
                    Thread.Sleep(50);
                    continue;
                }

                // While the port is unusable, this block runs on every pass, not just once. It
                // invalidates the read state, empties the outgoing text, the receive buffer and
                // the message queue, and puts placeholders in the device and panel fields. Nothing
                // from a previous connection is then parsed or shown when the port comes back.
                if (!COMportOKtoUse)
                {
                    InvalidateConfigReadState();
                    // Anything waiting in COMoutString is dropped too, so a request built for the
                    // previous connection is not left there for the next one.
                    COMoutString = "";
                    // Cleared under _serialInputSync, the lock that guards COMinStringCollect in
                    // this method, so the clear does not interleave with other code holding that
                    // lock.
                    lock (_serialInputSync)
                    {
                        COMinStringCollect = "";
                    }

                    lock (_receivedJsonSync)
                    {
                        // Queued messages from the old connection are discarded under
                        // _receivedJsonSync, so none of them reach the parser after the port
                        // returns.
                        _receivedJsonMessages.Clear();
                    }

                    SafeInvoke(PanelDevice.DeviceName, () => PanelDevice.DeviceName.Text = "reading ...");
                    SafeInvoke(PanelDevice.DeviceFW, () => PanelDevice.DeviceFW.Text = "reading ...");
                    SafeInvoke(PanelDevice.hardwareID, () => PanelDevice.hardwareID.Text = "reading ...");
                    SafeInvoke(PanelUI.LEDbrtness, () => PanelUI.LEDbrtness.Text = "reading ...");
                    // BuzzerAction and KeyAction are combo boxes holding choices, so they go back
                    // to index 0 instead of getting the "reading ..." placeholder text.
                    SafeInvoke(PanelUI.BuzzerAction, () => PanelUI.BuzzerAction.SelectedIndex = 0);
                    SafeInvoke(PanelUI.KeyAction, () => PanelUI.KeyAction.SelectedIndex = 0);
                    SafeInvoke(PanelNetwork.WiFiSSID, () => PanelNetwork.WiFiSSID.Text = "reading ...");
                    SafeInvoke(PanelNetwork.WiFipass, () => PanelNetwork.WiFipass.Text = "reading ...");
                    continue;
                }

                // Everything from here on is inside this try, including the reboot and request
                // steps. An exception that escapes the inner catches lands in the outer catch,
                // which paints COMstatus red, and the loop carries on with the next pass.
                try
                {
                    // A pending reboot takes precedence over the config request for this pass. The
                    // reboot JSON goes into COMoutString. The receive buffer and queue are emptied
                    // so that no reply from before the reboot is parsed afterwards.
                    if (_RebootLorsatec)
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

                        // Dropping the pending read stops wrapped replies from refreshing
                        // _lastConfigReadProgressUtc for a read that started before the reboot.
                        _configReadPending = false;
                        // Cleared right after the request is queued, so a later pass sends another
                        // reboot only if the flag is set again.
                        _RebootLorsatec = false;
                    }
                    else if (!ConfigReadisValid && !_dwoMaintenanceResetPending)
                    {
                        // Called on every pass until ConfigReadisValid becomes true. How often a
                        // request actually goes out is decided inside TryRequestFullConfigRead.
                        // A DWO defaults reset is left to finish first: the read's buffer
                        // discards would drop its confirmation.
                        TryRequestFullConfigRead();
                    }

                    // Short pause between the request step and the queue check. Together with the
                    // 250 ms sleep above, the loop runs at most about every 260 ms.
                    Thread.Sleep(10);

                    // The count is read under the lock and the lock is released at once, so a pass
                    // with an empty queue costs only one brief lock.
                    bool hasQueuedMessages;
                    lock (_receivedJsonSync)
                    {
                        hasQueuedMessages = _receivedJsonMessages.Count > 0;
                    }

                    if (hasQueuedMessages)
                    {
                        try
                        {
                            // All queued messages are moved to a local list inside one lock and
                            // then handled outside it, so parsing and UI updates never hold
                            // _receivedJsonSync. Dequeue keeps arrival order, and anything added
                            // between the count check and this drain is taken as well.
                            var queuedMessages = new List<string>();
                            lock (_receivedJsonSync)
                            {
                                while (_receivedJsonMessages.Count > 0)
                                {
                                    queuedMessages.Add(_receivedJsonMessages.Dequeue());
                                }
                            }

                            foreach (var message in queuedMessages)
                            {
                            // Per-message try: one bad reply is logged and the rest of the batch
                            // is still handled.
                            try
                            {
                                // The document is disposed at the end of each message. Every
                                // JsonElement taken from it is only valid inside this iteration,
                                // so anything handed on for later use must be turned into an
                                // object or cloned first, as mqttSettings is below.
                                using var document = JsonDocument.Parse(message);
                                var root = document.RootElement;
                                // Replies wrapped as {"cfgReply-Avi": {...}} are unwrapped for the
                                // configuration fields, while the TryHandle* calls still receive
                                // the outer root. For any other message, effectiveRoot stays the
                                // root itself.
                                var effectiveRoot = root;
                                // ValueKind is checked first because TryGetProperty throws
                                // InvalidOperationException on a root that is not an object, such
                                // as an array or a bare number.
                                if (root.ValueKind == JsonValueKind.Object &&
                                    root.TryGetProperty("cfgReply-Avi", out var replyConfigurationRoot))
                                {
                                    effectiveRoot = replyConfigurationRoot;
                                    // Only a wrapped reply that arrives while a read is pending
                                    // refreshes the progress time. Unwrapped messages, or replies
                                    // with no read pending, leave it as it was.
                                    if (_configReadPending)
                                    {
                                        _lastConfigReadProgressUtc = DateTime.UtcNow;
                                    }
                                }

                                // The debug echo shows the parsed root, not the raw text. A
                                // message whose text contains the quoted key cora_mqtt_pass is
                                // never echoed, neither here nor in the parse-error dump below.
                                if (ShowPCDebug.Checked && !message.Contains("\"cora_mqtt_pass\""))
                                {
                                    AppendDebug(root.ToString());
                                }

                                // A device-information message ends handling here. None of the
                                // other handlers and none of the configuration fields are looked
                                // at.
                                if (TryHandleDeviceInformationMessage(root))
                                {
                                    // This continue moves to the next queued message, not to the
                                    // next pass of the outer loop.
                                    continue;
                                }

                                // Every remaining message is offered to each handler, and their
                                // results are ignored, so several of them may act on one message.
                                // An exception from any of them skips the rest of this message
                                // through the per-message catch.
                                TryHandleConfigWriteResponse(root);
                                TryHandleDwoMountingResponse(root);
                                TryHandleUsbWriteBenchmarkResponse(message, root);
                                TryHandleUsbMscDiagnosticResponse(message, root);
                                TryHandleImuAccelerationSample(message, root);
                                TryHandlePt100Sample(root);
                                TryHandleAnalogSample(root);
                                TryHandleUsbStickInfoResponse(message, root);
                                TryHandleWiFiInfoResponse(message, root);
                                TryHandleInternetPingResponse(message, root);
                                TryHandleBufferInfoResponse(message, root);
                                TryHandleCan1LossInfoResponse(message, root);
                                TryHandleDeviceTimeResponse(message, root);
                                TryHandleGpsGnssSystemStatusResponse(message, root);
                                TryHandleResetDiagnosticsResponse(root);

                                // Configuration fields are applied only when a firmware profile is
                                // loaded and the read is not exhausted. The handlers above run
                                // either way.
                                if (_firmwareProfile == null || _configReadExhausted)
                                {
                                    continue;
                                }

                                var data = effectiveRoot;
                                // From here on, data is the unwrapped reply. Only the first two
                                // checks below confirm that data is an object. The later
                                // TryGetProperty calls throw InvalidOperationException for any
                                // other kind, and the per-message catch logs it.
                                CaptureConfigurationSaveData(data);
                                if (data.ValueKind == JsonValueKind.Object &&
                                    TryGetBooleanProperty(data, "cora_mqtt_en", out var coraMqttEnabled))
                                {
                                    // The cora_mqtt_en flag is applied only when it reads as a
                                    // boolean. Otherwise the checkbox keeps its state.
                                    SafeInvoke(PanelHWModules.SysMqttCora, () => PanelHWModules.SysMqttCora.Checked = coraMqttEnabled);
                                }

                                // The mere presence of cora_mqtt_interval is the trigger. The
                                // whole unwrapped object, not just that key, is then passed to
                                // PanelMqttCora.ApplyConfiguration.
                                if (data.ValueKind == JsonValueKind.Object &&
                                    data.TryGetProperty("cora_mqtt_interval", out _))
                                {
                                    // Clone gives an element that does not depend on the document,
                                    // so it stays valid if the delegate runs after this message's
                                    // document is disposed.
                                    var mqttSettings = data.Clone();
                                    SafeInvoke(PanelMqttCora, () => PanelMqttCora.ApplyConfiguration(mqttSettings));
                                }

                                // These helpers receive the unwrapped data and look up their own
                                // keys. As with every step below, an exception from them ends
                                // handling of this message.
                                ApplyPt100Configuration(data);
                                ApplyAnalogConfiguration(data);
                                TryUpdateDeviceFirmwareVersion(data);
                                TryUpdateDeviceHardwareId(data);

                                // Pattern used throughout: a substring test on the raw message
                                // text, then GetProperty on data. The test succeeds wherever the
                                // key text appears, for example inside another key, inside a
                                // value, or outside the unwrapped object. If data lacks the key,
                                // GetProperty throws KeyNotFoundException and the catch logs it,
                                // which skips every later field of this message. GetString also
                                // throws for a value that is not a string.
                                if (message.Contains("dev_nm"))
                                {
                                    var value = data.GetProperty("dev_nm");
                                    var deviceName = value.GetString();
                                    SafeInvoke(PanelDevice.DeviceName, () => PanelDevice.DeviceName.Text = deviceName);
                                }
                                // Unlike the substring-test blocks, TryGetProperty simply skips a
                                // missing key, so these three never end the message early on
                                // absence.
                                if (data.TryGetProperty(ModuleVersionConfigKey, out var moduleVersionValue))
                                {
                                    var moduleVersion = FormatModuleVersionDisplayText(moduleVersionValue);
                                    SafeInvoke(PanelHWModules.PCBversion, () => PanelHWModules.PCBversion.Text = moduleVersion);
                                }
                                if (data.TryGetProperty(ConnectorBoardConfigKey, out var connectorBoardValue))
                                {
                                    var connectorBoard = FormatConnectorBoardDisplayText(connectorBoardValue);
                                    SafeInvoke(PanelHWModules.connectorboard, () => PanelHWModules.connectorboard.Text = connectorBoard);
                                }
                                if (data.TryGetProperty(LedSourceConfigKey, out var ledSourceValue))
                                {
                                    var ledSource = FormatLedSignalDisplayText(ledSourceValue);
                                    SafeInvoke(PanelUI.LEDsignal, () => PanelUI.LEDsignal.Text = ledSource);
                                }
                                // Buzzer on selects entry 1 and off selects entry 0. A missing or
                                // unreadable value leaves the combo box alone.
                                if (TryGetBooleanProperty(data, "buzzer_en", out var buzzerEnabled))
                                {
                                    SafeInvoke(PanelUI.BuzzerAction, () => PanelUI.BuzzerAction.SelectedIndex = buzzerEnabled ? 1 : 0);
                                }
                                // Only a string button_action is passed to SetButtonAction. Other
                                // JSON kinds are ignored rather than thrown on.
                                if (data.TryGetProperty("button_action", out var buttonActionElement) &&
                                    buttonActionElement.ValueKind == JsonValueKind.String)
                                {
                                    var buttonAction = buttonActionElement.GetString();
                                    SafeInvoke(PanelUI.KeyAction, () => PanelUI.SetButtonAction(buttonAction));
                                }
                                // GetInt16 throws for values outside -32768..32767 or for
                                // non-integers, for example 40000 or 12.5, and that ends handling
                                // of this message.
                                if (message.Contains("led_brt"))
                                {
                                    var value = data.GetProperty("led_brt");
                                    var ledBrightness = value.GetInt16();
                                    SafeInvoke(PanelUI.LEDbrtness, () => PanelUI.LEDbrtness.Text = ledBrightness.ToString());
                                }
                                // imu_en is shown as text, so it must be a JSON string or null.
                                // GetString throws for a boolean or a number.
                                if (data.TryGetProperty("imu_en", out var imuEnElement))
                                {
                                    var imuEn = imuEnElement.GetString();
                                    SafeInvoke(PanelHWModules.I2C_IMU9250, () => PanelHWModules.I2C_IMU9250.Text = imuEn);
                                }
                                if (data.TryGetProperty(ImuSleepConfigKey, out var imuSleepValue))
                                {
                                    // JsonElement.ToString gives the string content for a JSON
                                    // string and the raw JSON text otherwise, so both 30 and "30"
                                    // display as 30.
                                    var imuSleepText = imuSleepValue.ToString();
                                    SafeInvoke(PanelIMU.NoMotionSleep, () => PanelIMU.NoMotionSleep.Text = imuSleepText);
                                }
                                // The IMU storage format reuses the RS232 storage format names. A
                                // value that is not an Int32 is skipped without error.
                                if (data.TryGetProperty("imu_store_format", out var imuStorageFormatElement) &&
                                    imuStorageFormatElement.TryGetInt32(out var imuStorageFormat))
                                {
                                    var formatText = GetRs232StorageFormatDisplayName(imuStorageFormat);
                                    SafeInvoke(PanelIMU.IMU_store_format, () => PanelIMU.IMU_store_format.Text = formatText);
                                }
                                if (data.TryGetProperty("imu_rate_hz", out var imuRateElement))
                                {
                                    var imuRateText = imuRateElement.ToString();
                                    // Invoke blocks this worker until the UI thread has set the
                                    // text. When no marshaling is needed, the text is set
                                    // directly.
                                    if (PanelIMU.ImuSampleRateHz.InvokeRequired)
                                    {
                                        PanelIMU.ImuSampleRateHz.Invoke((Action)(() => PanelIMU.ImuSampleRateHz.Text = imuRateText));
                                    }
                                    else
                                    {
                                        PanelIMU.ImuSampleRateHz.Text = imuRateText;
                                    }
                                }
                                // The label always gets the raw JSON text.
                                // SetAccelerationSensitivityG is called only when
                                // TryConvertJsonValueToDouble succeeds; for example, a JSON 16
                                // shows as 16 and passes 16.0 to the panel.
                                if (data.TryGetProperty("imu_acc_g", out var imuAccelerationRangeElement))
                                {
                                    var imuSensitivityText = imuAccelerationRangeElement.ToString();
                                    if (TryConvertJsonValueToDouble(imuAccelerationRangeElement, out var imuRangeG))
                                    {
                                        PanelIMU.SetAccelerationSensitivityG(imuRangeG);
                                    }

                                    SafeInvoke(PanelIMU.ImuAccelerationRangeG, () => PanelIMU.ImuAccelerationRangeG.Text = imuSensitivityText);
                                }
                                if (data.TryGetProperty("imu_lpf_hz", out var imuLpfElement))
                                {
                                    var imuLpfText = imuLpfElement.ToString();
                                    if (PanelIMU.ImuLowPassFilter.InvokeRequired)
                                    {
                                        PanelIMU.ImuLowPassFilter.Invoke((Action)(() => PanelIMU.ImuLowPassFilter.Text = imuLpfText));
                                    }
                                    else
                                    {
                                        PanelIMU.ImuLowPassFilter.Text = imuLpfText;
                                    }
                                }
                                // Axis indexes 0, 1 and 2 go with x, y and z in both setter
                                // families. Offsets use the Raw setter and gains use the plain
                                // one, and each is paired with its own formatter for the label.
                                SetImuCalibrationConfigLabel(data, "imu_acc_offset_x", PanelIMU.Xoffset, FormatImuCalibrationOffsetText, value => PanelIMU.SetAccelerationCalibrationOffsetRaw(0, value));
                                SetImuCalibrationConfigLabel(data, "imu_acc_offset_y", PanelIMU.Yoffset, FormatImuCalibrationOffsetText, value => PanelIMU.SetAccelerationCalibrationOffsetRaw(1, value));
                                SetImuCalibrationConfigLabel(data, "imu_acc_offset_z", PanelIMU.Zoffset, FormatImuCalibrationOffsetText, value => PanelIMU.SetAccelerationCalibrationOffsetRaw(2, value));
                                SetImuCalibrationConfigLabel(data, "imu_acc_gain_x", PanelIMU.Xgain, FormatImuCalibrationGainText, value => PanelIMU.SetAccelerationCalibrationGain(0, value));
                                SetImuCalibrationConfigLabel(data, "imu_acc_gain_y", PanelIMU.Ygain, FormatImuCalibrationGainText, value => PanelIMU.SetAccelerationCalibrationGain(1, value));
                                SetImuCalibrationConfigLabel(data, "imu_acc_gain_z", PanelIMU.Zgain, FormatImuCalibrationGainText, value => PanelIMU.SetAccelerationCalibrationGain(2, value));
                                // sys_rv3032_en and sys_pca9538_en are shown as text and must be
                                // JSON strings.
                                if (message.Contains("sys_rv3032_en"))
                                {
                                    var value = data.GetProperty("sys_rv3032_en");
                                    var rtcSelection = value.GetString();
                                    SafeInvoke(PanelHWModules.SysRTCselect, () => PanelHWModules.SysRTCselect.Text = rtcSelection);
                                }
                                if (message.Contains("sys_pca9538_en"))
                                {
                                    var value = data.GetProperty("sys_pca9538_en");
                                    var ioSelection = value.GetString();
                                    SafeInvoke(PanelHWModules.SysIOselect, () => PanelHWModules.SysIOselect.Text = ioSelection);
                                }
                                // Port enables and loopbacks are separate keys, so a message may
                                // carry any subset of them. Each boolean that is present updates
                                // only its own control.
                                if (TryGetBooleanProperty(data, "rs232a_en", out var rs232AEnabled))
                                {
                                    SafeInvoke(PanelHWModules.portRS232x1, () => PanelHWModules.portRS232x1.Checked = rs232AEnabled);
                                }
                                if (TryGetBooleanProperty(data, "rs232a_loopback", out var rs232ALoopbackEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.Rs232Loopback1Enabled = rs232ALoopbackEnabled);
                                }
                                if (TryGetBooleanProperty(data, "rs232b_en", out var rs232BEnabled))
                                {
                                    SafeInvoke(PanelHWModules.portRS232x2, () => PanelHWModules.portRS232x2.Checked = rs232BEnabled);
                                }
                                if (TryGetBooleanProperty(data, "rs232b_loopback", out var rs232BLoopbackEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.Rs232Loopback2Enabled = rs232BLoopbackEnabled);
                                }
                                if (TryGetBooleanProperty(data, "aws_mqtt_en", out var awsMqttEnabled))
                                {
                                    SafeInvoke(PanelHWModules.SysMQTTAWS, () => PanelHWModules.SysMQTTAWS.Checked = awsMqttEnabled);
                                }
                                if (TryGetBooleanProperty(data, "aws_s3_upload_en", out var awsS3Enabled))
                                {
                                    SafeInvoke(PanelHWModules.SysS3AWS, () => PanelHWModules.SysS3AWS.Checked = awsS3Enabled);
                                }
                                if (TryGetBooleanProperty(data, "sftp_en", out var sftpEnabled))
                                {
                                    SafeInvoke(PanelHWModules.SysSFTP, () => PanelHWModules.SysSFTP.Checked = sftpEnabled);
                                }
                                ApplyCan1Configuration(data);
                                ApplyCan2Configuration(data);
                                ApplyRs232BaudConfiguration(data);
                                // Port A (rs232a_*) fills the *_1 controls and port B (rs232b_*)
                                // fills the *_2 controls, with the same decoding for both.
                                if (message.Contains("rs232a_data_bits"))
                                {
                                    var value = data.GetProperty("rs232a_data_bits");
                                    var dataBits = value.GetByte();
                                    SafeInvoke(PanelRS232.RS232_1_Bits, () => PanelRS232.RS232_1_Bits.Text = dataBits.ToString());
                                }
                                if (message.Contains("rs232a_parity"))
                                {
                                    var value = data.GetProperty("rs232a_parity");
                                    var parity = value.GetByte();
                                    // Parity code: 2 shows even, 1 shows odd, and any other byte
                                    // (0, 3, 255) shows none. GetByte throws for values outside
                                    // 0..255.
                                    var parityText = parity switch
                                    {
                                        2 => "even",
                                        1 => "odd",
                                        _ => "none"
                                    };
                                    SafeInvoke(PanelRS232.RS232_1_Parity, () => PanelRS232.RS232_1_Parity.Text = parityText);
                                }
                                if (message.Contains("rs232a_stop_bits"))
                                {
                                    var value = data.GetProperty("rs232a_stop_bits");
                                    var stopBits = value.GetByte();
                                    // Stop-bit code: 3 shows 2, 2 shows 1.5, and anything else
                                    // shows 1, so both 0 and 1 display as 1.
                                    var stopBitsText = stopBits switch
                                    {
                                        3 => "2",
                                        2 => "1.5",
                                        _ => "1"
                                    };
                                    SafeInvoke(PanelRS232.RS232_1_stop, () => PanelRS232.RS232_1_stop.Text = stopBitsText);
                                }
                                // Protocol and storage format are integer codes that the helpers
                                // turn into names. GetInt32 throws for non-integers.
                                if (message.Contains("rs232a_protocol"))
                                {
                                    var value = data.GetProperty("rs232a_protocol");
                                    var protocol = value.GetInt32();
                                    var displayValue = GetRs232ProtocolDisplayName(protocol);
                                    SafeInvoke(PanelRS232.RS232_1_prot, () => PanelRS232.RS232_1_prot.Text = displayValue);
                                }
                                if (message.Contains("rs232a_storage_format"))
                                {
                                    var value = data.GetProperty("rs232a_storage_format");
                                    var storageFormat = value.GetInt32();
                                    var displayValue = GetRs232StorageFormatDisplayName(storageFormat);
                                    SafeInvoke(PanelRS232.RS232_1_format, () => PanelRS232.RS232_1_format.Text = displayValue);
                                }
                                // GetUInt32 rejects negative or fractional values; for example, -5
                                // throws and ends handling of this message.
                                if (message.Contains("rs232a_agg_delay_ms"))
                                {
                                    var value = data.GetProperty("rs232a_agg_delay_ms");
                                    var aggregationDelayMs = value.GetUInt32();
                                    SafeInvoke(PanelRS232.collecttime1, () => PanelRS232.collecttime1.Text = aggregationDelayMs.ToString(CultureInfo.InvariantCulture));
                                }
                                // The GPS sample rate arrives in milliseconds, and
                                // FormatGpsSampleRateText builds the displayed text from it.
                                if (message.Contains("rs232a_gps_sample_rate_ms"))
                                {
                                    var value = data.GetProperty("rs232a_gps_sample_rate_ms");
                                    var gpsSampleRateMs = value.GetUInt32();
                                    var displayValue = FormatGpsSampleRateText(gpsSampleRateMs);
                                    SafeInvoke(PanelRS232.GPSsamplerate1, () => PanelRS232.GPSsamplerate1.Text = displayValue);
                                }
                                if (message.Contains("rs232b_data_bits"))
                                {
                                    var value = data.GetProperty("rs232b_data_bits");
                                    var dataBits = value.GetByte();
                                    SafeInvoke(PanelRS232.RS232_2_Bits, () => PanelRS232.RS232_2_Bits.Text = dataBits.ToString());
                                }
                                if (message.Contains("rs232b_parity"))
                                {
                                    var value = data.GetProperty("rs232b_parity");
                                    var parity = value.GetByte();
                                    var parityText = parity switch
                                    {
                                        2 => "even",
                                        1 => "odd",
                                        _ => "none"
                                    };
                                    SafeInvoke(PanelRS232.RS232_2_Parity, () => PanelRS232.RS232_2_Parity.Text = parityText);
                                }
                                if (message.Contains("rs232b_stop_bits"))
                                {
                                    var value = data.GetProperty("rs232b_stop_bits");
                                    var stopBits = value.GetByte();
                                    var stopBitsText = stopBits switch
                                    {
                                        3 => "2",
                                        2 => "1.5",
                                        _ => "1"
                                    };
                                    SafeInvoke(PanelRS232.RS232_2_stop, () => PanelRS232.RS232_2_stop.Text = stopBitsText);
                                }
                                if (message.Contains("rs232b_protocol"))
                                {
                                    var value = data.GetProperty("rs232b_protocol");
                                    var protocol = value.GetInt32();
                                    var displayValue = GetRs232ProtocolDisplayName(protocol);
                                    SafeInvoke(PanelRS232.RS232_2_prot, () => PanelRS232.RS232_2_prot.Text = displayValue);
                                }
                                if (message.Contains("rs232b_storage_format"))
                                {
                                    var value = data.GetProperty("rs232b_storage_format");
                                    var storageFormat = value.GetInt32();
                                    var displayValue = GetRs232StorageFormatDisplayName(storageFormat);
                                    SafeInvoke(PanelRS232.RS232_2_format, () => PanelRS232.RS232_2_format.Text = displayValue);
                                }
                                if (message.Contains("rs232b_agg_delay_ms"))
                                {
                                    var value = data.GetProperty("rs232b_agg_delay_ms");
                                    var aggregationDelayMs = value.GetUInt32();
                                    SafeInvoke(PanelRS232.collecttime2, () => PanelRS232.collecttime2.Text = aggregationDelayMs.ToString(CultureInfo.InvariantCulture));
                                }
                                if (message.Contains("rs232b_gps_sample_rate_ms"))
                                {
                                    var value = data.GetProperty("rs232b_gps_sample_rate_ms");
                                    var gpsSampleRateMs = value.GetUInt32();
                                    var displayValue = FormatGpsSampleRateText(gpsSampleRateMs);
                                    SafeInvoke(PanelRS232.GPSsamplerate2, () => PanelRS232.GPSsamplerate2.Text = displayValue);
                                }
                                // wifi_pwr accepts several encodings: true or false; any integer,
                                // where non-zero means on (2 is on, 0 is off); or the strings
                                // true, on or 1 in any case. Every other value, such as null, 1.5
                                // or "yes", leaves the flag false and still updates the checkbox.
                                if (message.Contains("wifi_pwr"))
                                {
                                    var wifiPowerEnabled = false;
                                    var wifiPowerElement = data.GetProperty("wifi_pwr");
                                    if (wifiPowerElement.ValueKind == JsonValueKind.True)
                                    {
                                        wifiPowerEnabled = true;
                                    }
                                    else if (wifiPowerElement.ValueKind == JsonValueKind.False)
                                    {
                                        wifiPowerEnabled = false;
                                    }
                                    else if (wifiPowerElement.ValueKind == JsonValueKind.Number && wifiPowerElement.TryGetInt32(out var wifiPowerNumeric))
                                    {
                                        wifiPowerEnabled = wifiPowerNumeric != 0;
                                    }
                                    else if (wifiPowerElement.ValueKind == JsonValueKind.String)
                                    {
                                        var wifiPowerText = wifiPowerElement.GetString();
                                        wifiPowerEnabled =
                                            string.Equals(wifiPowerText, "true", StringComparison.OrdinalIgnoreCase) ||
                                            string.Equals(wifiPowerText, "on", StringComparison.OrdinalIgnoreCase) ||
                                            string.Equals(wifiPowerText, "1", StringComparison.OrdinalIgnoreCase);
                                    }

                                    SafeInvoke(PanelHWModules.SysWifionoff, () => PanelHWModules.SysWifionoff.Checked = wifiPowerEnabled);
                                }
                                // LTE and USB power use TryGetBooleanProperty instead, and their
                                // checkboxes keep their state when the value cannot be read.
                                if (TryGetBooleanProperty(data, "lte_pwr", out var ltePowerEnabled))
                                {
                                    SafeInvoke(PanelHWModules.SysLTEonoff, () => PanelHWModules.SysLTEonoff.Checked = ltePowerEnabled);
                                }
                                if (TryGetBooleanProperty(data, "usb_pwr", out var usbPowerEnabled))
                                {
                                    SafeInvoke(PanelHWModules.SysUSBonoff, () => PanelHWModules.SysUSBonoff.Checked = usbPowerEnabled);
                                }
                                if (message.Contains("wifi_ssid"))
                                {
                                    var value = data.GetProperty("wifi_ssid");
                                    var ssid = value.GetString();
                                    SafeInvoke(PanelNetwork.WiFiSSID, () => PanelNetwork.WiFiSSID.Text = ssid);
                                }
                                if (message.Contains("wifi_pass"))
                                {
                                    var value = data.GetProperty("wifi_pass");
                                    var password = value.GetString();
                                    SafeInvoke(PanelNetwork.WiFipass, () => PanelNetwork.WiFipass.Text = password);
                                }
                                // The power mode index is clamped into the combo box range: with 3
                                // items, 5 selects index 2 and -1 selects index 0. Items.Count is
                                // read inside the delegate, at the moment the selection is made.
                                if (data.TryGetProperty("wifi_power_mode", out var wifiPowerModeElement) &&
                                    wifiPowerModeElement.ValueKind == JsonValueKind.Number &&
                                    wifiPowerModeElement.TryGetInt32(out var wifiPowerMode))
                                {
                                    SafeInvoke(PanelNetwork.WifiPower, () =>
                                    {
                                        PanelNetwork.WifiPower.SelectedIndex = Math.Max(0, Math.Min(wifiPowerMode, PanelNetwork.WifiPower.Items.Count - 1));
                                    });
                                }
                                if (data.TryGetProperty(WiFiEncryptConfigKey, out var wifiEncryptElement))
                                {
                                    var wifiEncryptText = FormatWiFiEncryptDisplayText(wifiEncryptElement);
                                    SafeInvoke(PanelNetwork.WiFiencrypt, () => PanelNetwork.WiFiencrypt.Text = wifiEncryptText);
                                }
                                // This key keeps its mixed-case spelling. The property lookup is
                                // case-sensitive, so "wifi-mdnsenabled" would not match.
                                if (TryGetBooleanProperty(data, "WiFi-mDNSenabled", out var mdnsEnabled))
                                {
                                    SafeInvoke(PanelNetwork.mDNSonoff, () => PanelNetwork.mDNSonoff.Checked = mdnsEnabled);
                                }
                                // The static-IP switch turns on only for the JSON string "true".
                                // "True" or any other string turns it off, and a JSON boolean
                                // makes GetString throw.
                                if (message.Contains("en_st_ip"))
                                {
                                    var value = data.GetProperty("en_st_ip");
                                    var staticIpEnabled = value.GetString();
                                    SafeInvoke(PanelNetwork.StaticIPEnable, () => PanelNetwork.StaticIPEnable.Checked = staticIpEnabled == "true");
                                }
                                if (data.TryGetProperty("st_ip", out var stIpElement))
                                {
                                    var staticIp = stIpElement.GetString();
                                    SafeInvoke(PanelNetwork.StaticIPAdress, () => PanelNetwork.StaticIPAdress.Text = staticIp);
                                }
                                if (message.Contains("st_gw"))
                                {
                                    var value = data.GetProperty("st_gw");
                                    var gateway = value.GetString();
                                    SafeInvoke(PanelNetwork.StaticIPGW, () => PanelNetwork.StaticIPGW.Text = gateway);
                                }
                                if (message.Contains("st_msk"))
                                {
                                    var value = data.GetProperty("st_msk");
                                    var netmask = value.GetString();
                                    SafeInvoke(PanelNetwork.StaticIPMask, () => PanelNetwork.StaticIPMask.Text = netmask);
                                }
                                if (message.Contains("st_dns"))
                                {
                                    var value = data.GetProperty("st_dns");
                                    var dns = value.GetString();
                                    SafeInvoke(PanelNetwork.StaticIPDNS, () => PanelNetwork.StaticIPDNS.Text = dns);
                                }
                                // cora_id uses GetString directly, so a non-string value throws.
                                // testplan, vehicle and notes go through TryGetStringProperty with
                                // string.Empty as the fallback, and driver is skipped unless it is
                                // a string.
                                if (data.TryGetProperty("cora_id", out var coraIdElement))
                                {
                                    var coraId = coraIdElement.GetString();
                                    SafeInvoke(PanelCORA.CoraID, () => PanelCORA.CoraID.Text = coraId);
                                }
                                if (data.TryGetProperty("testplan", out _))
                                {
                                    var testplan = TryGetStringProperty(data, "testplan", string.Empty);
                                    SafeInvoke(PanelCORA.CoraTestplan, () => PanelCORA.CoraTestplan.Text = testplan);
                                }
                                if (data.TryGetProperty("vehicle", out _))
                                {
                                    var vehicle = TryGetStringProperty(data, "vehicle", string.Empty);
                                    SafeInvoke(PanelCORA.CoraVehicle, () => PanelCORA.CoraVehicle.Text = vehicle);
                                }
                                if (data.TryGetProperty("driver", out var driverElement) &&
                                    driverElement.ValueKind == JsonValueKind.String)
                                {
                                    var driver = driverElement.GetString();
                                    SafeInvoke(PanelCORA.CoraDriver, () => PanelCORA.CoraDriver.Text = driver);
                                }
                                if (data.TryGetProperty("notes", out _))
                                {
                                    var notes = TryGetStringProperty(data, "notes", string.Empty);
                                    SafeInvoke(PanelCORA.CoraNotes, () => PanelCORA.CoraNotes.Text = notes);
                                }
                                // customer carries a type, a version and a settings object. Only
                                // type DWO version 1 and type HUG versions 1 to 3 are applied;
                                // other combinations, or a missing settings object, are ignored.
                                // Type matching is case-sensitive.
                                if (data.TryGetProperty("customer", out var customerElement) &&
                                    customerElement.ValueKind == JsonValueKind.Object)
                                {
                                    var customerType = TryGetStringProperty(customerElement, "type", "");
                                    var customerVersion = GetJsonInt32(customerElement, "version", 0);
                                    if (customerType == "DWO" && customerVersion == 1 &&
                                        customerElement.TryGetProperty("settings", out var dwoSettingsElement))
                                    {
                                        // Settings become objects here, while the document is
                                        // still alive, so the delegate captures a plain object and
                                        // no JsonElement. A property of the wrong JSON kind makes
                                        // Deserialize throw, and the per-message catch logs it.
                                        var dwoSettings = JsonSerializer.Deserialize<DwoSettings>(dwoSettingsElement.GetRawText());
                                        SafeInvoke(this, () => PanelDWO.ApplyConfiguration(dwoSettings));
                                    }
                                    if (customerType == "HUG" &&
                                        (customerVersion == 1 ||
                                         customerVersion == 2 ||
                                         customerVersion == 3) &&
                                        customerElement.TryGetProperty("settings", out var hugSettingsRootElement))
                                    {
                                        // The customer version goes to FromJson together with the
                                        // settings element, and the delegate captures only the
                                        // resulting object.
                                        var hugSettings = HugSettings.FromJson(hugSettingsRootElement, customerVersion);
                                        SafeInvoke(PanelHUG, () => PanelHUG.ApplyConfiguration(hugSettings));
                                    }
                                }
                                // global_fn becomes a display name whether it arrives as a number
                                // or a string. Numbers 0 to 7 pick fixed names, and any other
                                // integer shows as its digits; for example, 9 shows 9. A
                                // non-integer number, or any other JSON kind, keeps the generic
                                // name set first.
                                if (data.TryGetProperty("global_fn", out var globalFunctionElement))
                                {
                                    var globalFunction = GlobalFunctionGenericDisplayName;
                                    if (globalFunctionElement.ValueKind == JsonValueKind.Number && globalFunctionElement.TryGetInt32(out var globalFunctionNumeric))
                                    {
                                        globalFunction = globalFunctionNumeric switch
                                        {
                                            7 => GlobalFunctionHugDisplayName,
                                            6 => GlobalFunctionM53766HugDisplayName,
                                            5 => "M53766",
                                            4 => "C51014",
                                            3 => "C51076",
                                            2 => GlobalFunctionDwoDisplayName,
                                            1 => GlobalFunctionCoraDisplayName,
                                            0 => GlobalFunctionGenericDisplayName,
                                            _ => globalFunctionNumeric.ToString()
                                        };
                                    }
                                    else if (globalFunctionElement.ValueKind == JsonValueKind.String)
                                    {
                                        var globalFunctionText = globalFunctionElement.GetString();
                                        // String form: the digits 0 to 7 follow the numeric table.
                                        // HUG, the HUG display name, the generic display name and
                                        // default match in any case. CORA and DWO match only as
                                        // written. Empty or whitespace gives the generic name.
                                        // Anything else is shown unchanged, so " 1" with a leading
                                        // space is displayed as typed.
                                        globalFunction = globalFunctionText switch
                                        {
                                            "0" => GlobalFunctionGenericDisplayName,
                                            "1" => GlobalFunctionCoraDisplayName,
                                            "2" => GlobalFunctionDwoDisplayName,
                                            "3" => "C51076",
                                            "4" => "C51014",
                                            "5" => "M53766",
                                            "6" => GlobalFunctionM53766HugDisplayName,
                                            "7" => GlobalFunctionHugDisplayName,
                                            _ when string.Equals(globalFunctionText, "HUG", StringComparison.OrdinalIgnoreCase) ||
                                                   string.Equals(globalFunctionText, GlobalFunctionHugDisplayName, StringComparison.OrdinalIgnoreCase) => GlobalFunctionHugDisplayName,
                                            _ when string.Equals(globalFunctionText, GlobalFunctionGenericDisplayName, StringComparison.OrdinalIgnoreCase) => GlobalFunctionGenericDisplayName,
                                            _ when string.Equals(globalFunctionText, "default", StringComparison.OrdinalIgnoreCase) => GlobalFunctionGenericDisplayName,
                                            "CORA" => GlobalFunctionCoraDisplayName,
                                            "DWO" => GlobalFunctionDwoDisplayName,
                                            _ when string.IsNullOrWhiteSpace(globalFunctionText) => GlobalFunctionGenericDisplayName,
                                            _ => globalFunctionText
                                        };
                                    }

                                    // Whatever name was chosen, including the generic default, is
                                    // written to globalfct.
                                    SafeInvoke(PanelDevice.globalfct, () => PanelDevice.globalfct.Text = globalFunction);
                                }
                                // Both time-sync flags are read first. When the message has both,
                                // the panel is told in one call; when it has only one, a single
                                // setter is used; with neither, the selection is untouched. The
                                // _loaded* fields keep the values the device reported, alongside
                                // the UI update.
                                var hasSntpEnabledConfig = false;
                                var sntpEnabled = false;
                                var hasGpsEnabledConfig = false;
                                var gpsEnabled = false;
                                // Each flag counts only when the raw text mentions the key and
                                // TryGetBooleanProperty succeeds. sntpEnabled and gpsEnabled are
                                // used only in that case.
                                hasSntpEnabledConfig =
                                    message.Contains("time_sntp_en") &&
                                    TryGetBooleanProperty(data, "time_sntp_en", out sntpEnabled);
                                hasGpsEnabledConfig =
                                    message.Contains("time_gps_en") &&
                                    TryGetBooleanProperty(data, "time_gps_en", out gpsEnabled);
                                if (hasSntpEnabledConfig)
                                {
                                    _loadedTimeSntpEnabled = sntpEnabled;
                                }
                                if (hasGpsEnabledConfig)
                                {
                                    _loadedTimeGpsEnabled = gpsEnabled;
                                }
                                if (hasSntpEnabledConfig && hasGpsEnabledConfig)
                                {
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetTimeSyncSelection(sntpEnabled, gpsEnabled));
                                }
                                else if (hasSntpEnabledConfig)
                                {
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetTimeSyncSntpEnabled(sntpEnabled));
                                }
                                else if (hasGpsEnabledConfig)
                                {
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetTimeSyncGpsEnabled(gpsEnabled));
                                }
                                // Slew follows the same rule. The value is stored in
                                // _loadedTimeSlewEnabled before the panel is updated.
                                if (message.Contains("time_slew_en") &&
                                    TryGetBooleanProperty(data, "time_slew_en", out var timeSlewEnabled))
                                {
                                    _loadedTimeSlewEnabled = timeSlewEnabled;
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetUseTimeSlewEnabled(timeSlewEnabled));
                                }
                                // The server is read with string.Empty as the fallback, and the
                                // result is both stored and shown.
                                if (message.Contains("time_sntp_server"))
                                {
                                    var ntpServer = TryGetStringProperty(data, "time_sntp_server", string.Empty);
                                    _loadedTimeSntpServer = ntpServer;
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetNtpServer(ntpServer));
                                }
                                // The offset is an Int32 count of minutes, stored and shown
                                // unchanged; for example, -300 stays -300.
                                if (message.Contains("time_tz_offset_min") &&
                                    TryGetInt32Property(data, "time_tz_offset_min", out var timeOffsetMinutes))
                                {
                                    _loadedTimeOffsetMinutes = timeOffsetMinutes;
                                    SafeInvoke(PanelDateTime, () => PanelDateTime.SetTimeOffsetMinutes(timeOffsetMinutes));
                                }
                                // f1_mtd is an Int16 code turned into a display name. The combo
                                // box is selected by that name rather than by index, so the name
                                // must match one of its items.
                                if (message.Contains("f1_mtd"))
                                {
                                    var value = data.GetProperty("f1_mtd");
                                    var index = value.GetInt16();
                                    var method = GetFileMethodDisplayName(index);
                                    if (PanelStorage.file1_method.InvokeRequired)
                                    {
                                        PanelStorage.file1_method.Invoke((Action)(() => PanelStorage.file1_method.SelectedItem = method));
                                    }
                                    else
                                    {
                                        PanelStorage.file1_method.SelectedItem = method;
                                    }
                                }
                                // Only a string folder_name is shown. Other JSON kinds are
                                // ignored.
                                if (data.TryGetProperty("folder_name", out var folderNameElement) &&
                                    folderNameElement.ValueKind == JsonValueKind.String)
                                {
                                    var folderName = folderNameElement.GetString();
                                    SafeInvoke(PanelStorage.folder_name, () => PanelStorage.folder_name.Text = folderName ?? string.Empty);
                                }
                                if (TryGetBooleanProperty(data, "fastmount", out var fastMountEnabled))
                                {
                                    SafeInvoke(PanelStorage.fastmount, () => PanelStorage.fastmount.Checked = fastMountEnabled);
                                }
                                if (TryGetBooleanProperty(data, "log_ringbuffer_en", out var logRingbufferEnabled))
                                {
                                    SafeInvoke(PanelStorage.usb_ringbuffer, () => PanelStorage.usb_ringbuffer.Checked = logRingbufferEnabled);
                                }
                                // The four debug outputs use keys from constants. Each boolean
                                // that is present sets its own PanelDebugging property.
                                if (TryGetBooleanProperty(data, DebugUsbSerialOutputConfigKey, out var debugUsbSerialEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.DebugUsbSerialEnabled = debugUsbSerialEnabled);
                                }
                                if (TryGetBooleanProperty(data, DebugFileStorageOutputConfigKey, out var debugFileStorageEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.DebugFileStorageEnabled = debugFileStorageEnabled);
                                }
                                if (TryGetBooleanProperty(data, DebugWifiOutputConfigKey, out var debugWifiEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.DebugWifiEnabled = debugWifiEnabled);
                                }
                                if (TryGetBooleanProperty(data, DebugBluetoothOutputConfigKey, out var debugBluetoothEnabled))
                                {
                                    SafeInvoke(PanelDebugging, () => PanelDebugging.DebugBluetoothEnabled = debugBluetoothEnabled);
                                }
                                // Upload mode collapses to two entries: 0 selects index 0, and any
                                // other value, such as 2 or -1, selects index 1.
                                if (message.Contains("ftp_upload_mode"))
                                {
                                    var value = data.GetProperty("ftp_upload_mode");
                                    var uploadMode = value.GetInt16();
                                    SafeInvoke(PanelSFTP.FtpUploadMode, () =>
                                    {
                                        PanelSFTP.FtpUploadMode.SelectedIndex = uploadMode != 0 ? 1 : 0;
                                    });
                                }
                                if (message.Contains("ftp_server"))
                                {
                                    var value = data.GetProperty("ftp_server");
                                    var server = value.GetString();
                                    SafeInvoke(PanelSFTP.FtpServer, () => PanelSFTP.FtpServer.Text = server);
                                }
                                // The port is read as Int32, so 22 shows as 22 and a port above
                                // 32767, such as 50000, shows as well.
                                if (message.Contains("ftp_port"))
                                {
                                    var value = data.GetProperty("ftp_port");
                                    var port = value.GetInt32();
                                    SafeInvoke(PanelSFTP.FtpPort, () => PanelSFTP.FtpPort.Text = port.ToString());
                                }
                                if (message.Contains("ftp_user"))
                                {
                                    var value = data.GetProperty("ftp_user");
                                    var user = value.GetString();
                                    SafeInvoke(PanelSFTP.FtpUser, () => PanelSFTP.FtpUser.Text = user);
                                }
                                if (message.Contains("ftp_pass"))
                                {
                                    var value = data.GetProperty("ftp_pass");
                                    var password = value.GetString();
                                    SafeInvoke(PanelSFTP.FtpPass, () => PanelSFTP.FtpPass.Text = password);
                                }
                                // The protocol index is clamped the same way as the WiFi power
                                // mode: with 2 items, 3 selects index 1 and -2 selects index 0.
                                if (message.Contains("ftp_protocol"))
                                {
                                    var value = data.GetProperty("ftp_protocol");
                                    var protocol = value.GetInt16();
                                    SafeInvoke(PanelSFTP.FtpProtocol, () =>
                                    {
                                        PanelSFTP.FtpProtocol.SelectedIndex = Math.Max(0, Math.Min(protocol, PanelSFTP.FtpProtocol.Items.Count - 1));
                                    });
                                }
                                if (TryGetBooleanProperty(data, "ftp_fw_update_en", out var ftpFirmwareUpdateEnabled))
                                {
                                    SafeInvoke(PanelHWModules.OTAupdateEn, () => PanelHWModules.OTAupdateEn.Checked = ftpFirmwareUpdateEnabled);
                                }
                                if (TryGetBooleanProperty(data, FtpIncludeDebugConfigKey, out var ftpIncludeDebugEnabled))
                                {
                                    SafeInvoke(PanelSFTP, () => PanelSFTP.IncludeDebugOutputEnabled = ftpIncludeDebugEnabled);
                                }
                                // While IsCoraFtpServerManaged is true, the server checkbox is
                                // always cleared, whatever the device reports. Otherwise it
                                // follows ftp_srv_en.
                                if (TryGetBooleanProperty(data, "ftp_srv_en", out var ftpServerEnabled))
                                {
                                    SafeInvoke(PanelSFTP, () => PanelSFTP.ServerEnabled = !IsCoraFtpServerManaged && ftpServerEnabled);
                                }
                                // The port text comes from GetJsonElementDisplayText, with "21"
                                // passed as its fallback, and then goes through int.TryParse. Text
                                // that does not parse leaves ServerPort unchanged.
                                if (data.TryGetProperty("ftp_srv_port", out var ftpServerPortElement) &&
                                    int.TryParse(GetJsonElementDisplayText(ftpServerPortElement, "21"), out var ftpServerPort))
                                {
                                    SafeInvoke(PanelSFTP, () => PanelSFTP.ServerPort = ftpServerPort);
                                }
                                if (data.TryGetProperty("ftp_srv_user", out var ftpServerUserElement) &&
                                    ftpServerUserElement.ValueKind == JsonValueKind.String)
                                {
                                    var value = ftpServerUserElement.GetString();
                                    SafeInvoke(PanelSFTP, () => PanelSFTP.ServerUser = value);
                                }
                                if (data.TryGetProperty("ftp_srv_pass", out var ftpServerPasswordElement) &&
                                    ftpServerPasswordElement.ValueKind == JsonValueKind.String)
                                {
                                    var value = ftpServerPasswordElement.GetString();
                                    SafeInvoke(PanelSFTP, () => PanelSFTP.ServerPassword = value);
                                }
                                if (message.Contains("aws_broker"))
                                {
                                    var value = data.GetProperty("aws_broker");
                                    var broker = value.GetString();
                                    SafeInvoke(PanelMQTT.MQTTBroker, () => PanelMQTT.MQTTBroker.Text = broker);
                                }
                                // aws_port resets the three certificate accumulators, so it starts
                                // a fresh set of chunks. Chunks in the same message are handled
                                // after the reset, so they are kept.
                                if (message.Contains("aws_port"))
                                {
                                    var value = data.GetProperty("aws_port");
                                    var port = value.GetInt32();
                                    SafeInvoke(PanelMQTT.MQTTPort, () => PanelMQTT.MQTTPort.Text = port.ToString());
                                    awsClientCertificateText = "";
                                    awsClientKeyText = "";
                                    awsRootCertificateText = "";
                                }
                                // Chunk keys run from aws_root_crt00 to aws_root_crt29 and are
                                // appended in index order, each followed by a newline. For
                                // example, chunks 00 and 01 give chunk0 + "\n" + chunk1 + "\n".
                                // Chunks spread over several messages keep adding to the same
                                // text, and the control is refreshed after each chunk.
                                for (var i = 0; i < 30; i++)
                                {
                                    var rootCertificateChunkKey = "aws_root_crt" + i.ToString("D2");
                                    if (message.Contains(rootCertificateChunkKey))
                                    {
                                        var value = data.GetProperty(rootCertificateChunkKey);
                                        var chunk = value.GetString();
                                        awsRootCertificateText += chunk + "\n";
                                        SafeInvoke(PanelMQTT.RootCA, () => PanelMQTT.RootCA.Text = awsRootCertificateText);
                                    }
                                }
                                // The client certificate follows the same chunk rule. An index
                                // above 29 is never read.
                                for (var i = 0; i < 30; i++)
                                {
                                    var clientCertificateChunkKey = "aws_client_crt" + i.ToString("D2");
                                    if (message.Contains(clientCertificateChunkKey))
                                    {
                                        var value = data.GetProperty(clientCertificateChunkKey);
                                        var chunk = value.GetString();
                                        awsClientCertificateText += chunk + "\n";
                                        SafeInvoke(PanelMQTT.ClientCRT, () => PanelMQTT.ClientCRT.Text = awsClientCertificateText);
                                    }
                                }
                                // The client key follows the same rule, with the same 00 to 29
                                // range.
                                for (var i = 0; i < 30; i++)
                                {
                                    var clientKeyChunkKey = "aws_client_key" + i.ToString("D2");
                                    if (message.Contains(clientKeyChunkKey))
                                    {
                                        var value = data.GetProperty(clientKeyChunkKey);
                                        var chunk = value.GetString();
                                        awsClientKeyText += chunk + "\n";
                                        SafeInvoke(PanelMQTT.ClientKey, () => PanelMQTT.ClientKey.Text = awsClientKeyText);
                                    }
                                }
                                // Each log-level key carries an Int16 that becomes the
                                // SelectedIndex of its combo box. The value must be a valid index
                                // for that box; for example, 3 needs at least four entries.
                                // Otherwise the assignment throws through Invoke and ends handling
                                // of this message.
                                if (message.Contains("log_master_level"))
                                {
                                    var value = data.GetProperty("log_master_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogMaster.InvokeRequired)
                                    {
                                        PanelDebugging.LogMaster.Invoke((Action)(() => PanelDebugging.LogMaster.SelectedIndex = index));
                                    }
                                }
                                ApplySpiLogConfiguration(data);
                                if (message.Contains("log_dac_i2c_level"))
                                {
                                    var value = data.GetProperty("log_dac_i2c_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogI2C.InvokeRequired)
                                    {
                                        PanelDebugging.LogI2C.Invoke((Action)(() => PanelDebugging.LogI2C.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_rtc_level"))
                                {
                                    var value = data.GetProperty("log_rtc_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogRTC.InvokeRequired)
                                    {
                                        PanelDebugging.LogRTC.Invoke((Action)(() => PanelDebugging.LogRTC.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_dac_rs232_level"))
                                {
                                    var value = data.GetProperty("log_dac_rs232_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogRS232.InvokeRequired)
                                    {
                                        PanelDebugging.LogRS232.Invoke((Action)(() => PanelDebugging.LogRS232.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_dast_level"))
                                {
                                    var value = data.GetProperty("log_dast_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogDAST.InvokeRequired)
                                    {
                                        PanelDebugging.LogDAST.Invoke((Action)(() => PanelDebugging.LogDAST.SelectedIndex = index));
                                    }
                                }
                                // log_main_level writes to the same LogMaster box as
                                // log_master_level. When both are in one message, this later one
                                // wins.
                                if (message.Contains("log_main_level"))
                                {
                                    var value = data.GetProperty("log_main_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogMaster.InvokeRequired)
                                    {
                                        PanelDebugging.LogMaster.Invoke((Action)(() => PanelDebugging.LogMaster.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_sftp_level"))
                                {
                                    var value = data.GetProperty("log_sftp_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogSFTP.InvokeRequired)
                                    {
                                        PanelDebugging.LogSFTP.Invoke((Action)(() => PanelDebugging.LogSFTP.SelectedIndex = index));
                                    }
                                    else
                                    {
                                        PanelDebugging.LogSFTP.SelectedIndex = index;
                                    }
                                }
                                if (message.Contains("log_firmware_update_level"))
                                {
                                    var value = data.GetProperty("log_firmware_update_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogFWUpdate.InvokeRequired)
                                    {
                                        PanelDebugging.LogFWUpdate.Invoke((Action)(() => PanelDebugging.LogFWUpdate.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_buffer_level"))
                                {
                                    var value = data.GetProperty("log_buffer_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogBuffer.InvokeRequired)
                                    {
                                        PanelDebugging.LogBuffer.Invoke((Action)(() => PanelDebugging.LogBuffer.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_serial_console_thread_level"))
                                {
                                    var value = data.GetProperty("log_serial_console_thread_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogSerialConsole.InvokeRequired)
                                    {
                                        PanelDebugging.LogSerialConsole.Invoke((Action)(() => PanelDebugging.LogSerialConsole.SelectedIndex = index));
                                    }
                                }
                                // log_dac_spi_can_level is shown in comboBox1.
                                if (message.Contains("log_dac_spi_can_level"))
                                {
                                    var value = data.GetProperty("log_dac_spi_can_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.comboBox1.InvokeRequired)
                                    {
                                        PanelDebugging.comboBox1.Invoke((Action)(() => PanelDebugging.comboBox1.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_thread3_level"))
                                {
                                    var value = data.GetProperty("log_thread3_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogThread3.InvokeRequired)
                                    {
                                        PanelDebugging.LogThread3.Invoke((Action)(() => PanelDebugging.LogThread3.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_avi_configuration_level"))
                                {
                                    var value = data.GetProperty("log_avi_configuration_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogConfiguration.InvokeRequired)
                                    {
                                        PanelDebugging.LogConfiguration.Invoke((Action)(() => PanelDebugging.LogConfiguration.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_led_strip_level"))
                                {
                                    var value = data.GetProperty("log_led_strip_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogLED.InvokeRequired)
                                    {
                                        PanelDebugging.LogLED.Invoke((Action)(() => PanelDebugging.LogLED.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_aws_iot_mqtts_level"))
                                {
                                    var value = data.GetProperty("log_aws_iot_mqtts_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogAWSMQTT.InvokeRequired)
                                    {
                                        PanelDebugging.LogAWSMQTT.Invoke((Action)(() => PanelDebugging.LogAWSMQTT.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_mqtt_level"))
                                {
                                    var value = data.GetProperty("log_mqtt_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogMQTT.InvokeRequired)
                                    {
                                        PanelDebugging.LogMQTT.Invoke((Action)(() => PanelDebugging.LogMQTT.SelectedIndex = index));
                                    }
                                }
                                // log_mqtt_client_level also targets LogMQTT after log_mqtt_level,
                                // so it decides the shown value when both are present.
                                if (message.Contains("log_mqtt_client_level"))
                                {
                                    var value = data.GetProperty("log_mqtt_client_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogMQTT.InvokeRequired)
                                    {
                                        PanelDebugging.LogMQTT.Invoke((Action)(() => PanelDebugging.LogMQTT.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_esp_tls_level"))
                                {
                                    var value = data.GetProperty("log_esp_tls_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogESPTLS.InvokeRequired)
                                    {
                                        PanelDebugging.LogESPTLS.Invoke((Action)(() => PanelDebugging.LogESPTLS.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_transport_base_level"))
                                {
                                    var value = data.GetProperty("log_transport_base_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogTransportBase.InvokeRequired)
                                    {
                                        PanelDebugging.LogTransportBase.Invoke((Action)(() => PanelDebugging.LogTransportBase.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_wifi_manager_level"))
                                {
                                    var value = data.GetProperty("log_wifi_manager_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogWiFiMgmt.InvokeRequired)
                                    {
                                        PanelDebugging.LogWiFiMgmt.Invoke((Action)(() => PanelDebugging.LogWiFiMgmt.SelectedIndex = index));
                                    }
                                }
                                if (message.Contains("log_https_handle_file_upload_level"))
                                {
                                    var value = data.GetProperty("log_https_handle_file_upload_level");
                                    var index = value.GetInt16();
                                    if (PanelDebugging.LogHTTPs.InvokeRequired)
                                    {
                                        PanelDebugging.LogHTTPs.Invoke((Action)(() => PanelDebugging.LogHTTPs.SelectedIndex = index));
                                    }
                                }
                                // A reply whose end field is the string "final" closes the read
                                // through CompleteCanConfigurationRead. The check runs after every
                                // other field of that reply has been passed on. An exception
                                // earlier in the same message skips it.
                                var end = TryGetStringProperty(data, "end", string.Empty);
                                if (end == "final")
                                {
                                    CompleteCanConfigurationRead();
                                }
                            }
                                catch (Exception ex)
                                {
                                // Logs the exception message and, unless the text contains the
                                // quoted cora_mqtt_pass key, the raw payload. The loop then moves
                                // on to the next queued message.
                                AppendDebug("Response parse error: " + ex.Message + Environment.NewLine);
                                if (!message.Contains("\"cora_mqtt_pass\""))
                                {
                                    AppendDebug("Response payload: " + message + Environment.NewLine);
                                }
                            }
                            }
                        }
                        catch (TimeoutException)
                        {
                            // A timeout sets _continue and starts the next pass of the outer loop.
                            _continue = true;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // Other errors from the batch are written to the console and the debug
                            // view. Unlike the outer catch, this one leaves the port status alone.
                            Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message);
                            AppendDebug("Response handling error: " + ex.Message + Environment.NewLine);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside batch handling, including errors from the reboot and request
                    // steps, clear _continue and mark COMstatus as xxx on red. The loop keeps
                    // running, so the request step runs again on the next pass while the read is
                    // still invalid.
                    Console.WriteLine("Fehler beim Öffnen der seriellen Schnittstelle: " + ex.Message);
                    _continue = false;
                    // Both status writes go through Invoke when called off the UI thread, and each
                    // Invoke waits for the UI thread to finish.
                    if (COMstatus.InvokeRequired)
                    {
                        COMstatus.Invoke((Action)(() => COMstatus.Text = "xxx"));
                        COMstatus.Invoke((Action)(() => COMstatus.BackColor = Color.Red));
                    }
                    else
                    {
                        COMstatus.Text = "xxx";
                        COMstatus.BackColor = Color.Red;
                    }
                }
            }
        }

    }
}
