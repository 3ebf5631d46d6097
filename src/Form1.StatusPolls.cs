using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1
    {
        private void PanelDateTime_UtcTimeSetRequested(object sender, long epochSeconds)
        {
            if (epochSeconds <= 0)
            {
                return;
            }

            var timeSetJson = $"{{\"cfgCmdAvi\":{{\"time_set_epoch\":{epochSeconds}}}}}";
            SendJsonCommand(timeSetJson);

            // Confirm the value stored by the ESP32 after the command has been processed.
            _lastDeviceTimePollUtc = DateTime.MinValue;
        }

        private void PanelUserRawInput_RawTextSendRequested(object? sender, string text)
        {
            SendRawSerialText(text ?? string.Empty);
        }

        private void PanelConfiguration_SaveConfigurationRequested(object? sender, EventArgs e)
        {
            using var dialog = new SaveFileDialog
            {
                Title = "Save Configuration",
                Filter = "XML configuration (*.xml)|*.xml",
                FilterIndex = 1,
                DefaultExt = "xml",
                AddExtension = true,
                OverwritePrompt = true,
                FileName = "LorsatecConfiguration_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture) + ".xml"
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            BeginConfigurationSave(dialog.FileName);
        }

        private void PanelConfiguration_RestoreConfigurationRequested(object? sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog
            {
                Title = "Restore Configuration",
                Filter = "XML configuration (*.xml)|*.xml",
                FilterIndex = 1,
                DefaultExt = "xml",
                CheckFileExists = true,
                CheckPathExists = true
            };

            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            RestoreConfigurationFromFile(dialog.FileName);
        }

        private void PanelConfiguration_ResetConfigurationRequested(object? sender, EventArgs e)
        {
            var answer = MessageBox.Show(
                this,
                "All configuration will be deleted. Can't be undone",
                "Are you sure?",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning);

            if (answer != DialogResult.OK)
            {
                return;
            }

            ResetConfigurationToDefaults();
        }

        private void PanelNetwork_PingTestRequested(object? sender, EventArgs e)
        {
            _internetPingAwaitingResult = true;
            _internetPingStartedUtc = DateTime.UtcNow;
            _lastInternetPingPollUtc = DateTime.MinValue;

            const string pingTestJson = "{\"cfgCmdAvi\":{\"internet_ping\":true}}";
            SendJsonCommand(pingTestJson);
        }

        private void PanelSFTP_TestUploadRequested(object? sender, EventArgs e)
        {
            const string ftpTestUploadJson = "{\"cfgCmdAvi\":{\"ftp_test_upload\":true}}";
            SendJsonCommand(ftpTestUploadJson);
        }

        private void PanelStorage_UsbSpeedTestStartRequested(object? sender, EventArgs e)
        {
            SetUsbWriteBenchmarkStopRequested(false);
            ResetUsbWriteBenchmarkAccumulation();

            const string usbWriteBenchmarkJson = "{\"cfgCmdAvi\":{\"usb_write_benchmark\":true}}";
            SendJsonCommand(usbWriteBenchmarkJson);
        }

        private void PanelStorage_UsbSpeedTestStopRequested(object? sender, EventArgs e)
        {
            SetUsbWriteBenchmarkStopRequested(true);
        }

        private void PanelStorage_UsbMscDiagnosticStartRequested(object? sender, EventArgs e)
        {
            _usbMscDiagnosticPolling = true;
            _usbMscDiagnosticStartedUtc = DateTime.UtcNow;
            _lastUsbMscDiagnosticPollUtc = DateTime.MinValue;
            SendJsonCommand("{\"cfgCmdAvi\":{\"usb_msc_diagnostic\":true}}");
        }

        private void QueueUsbMscDiagnosticReadIfNeeded()
        {
            if (!_usbMscDiagnosticPolling)
            {
                return;
            }

            var now = DateTime.UtcNow;
            if (_usbMscDiagnosticStartedUtc != DateTime.MinValue &&
                now - _usbMscDiagnosticStartedUtc >= _usbMscDiagnosticTimeout)
            {
                _usbMscDiagnosticPolling = false;
                SafeInvoke(PanelStorage, () =>
                    PanelStorage.SetMscDiagnosticState(
                        false,
                        "USB-Dateilesetest: Zeitüberschreitung." + Environment.NewLine +
                        "Vom ESP32 wurde innerhalb von 10 Minuten kein Endstatus empfangen."));
                return;
            }

            if (now - _lastUsbMscDiagnosticPollUtc < _usbMscDiagnosticPollInterval)
            {
                return;
            }

            _lastUsbMscDiagnosticPollUtc = now;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"usb_msc_diagnostic\"}}");
        }

        private static string CreatePt100CalibrationWriteJson(double offset, double slope)
        {
            var command = new
            {
                cfgWriteAvi = new
                {
                    pt100_offset = offset,
                    pt100_slope = slope
                }
            };
            return JsonSerializer.Serialize(command);
        }

        private void PanelPT100_CalibrationStoreRequested(object? sender, Panel_PT100.Pt100CalibrationStoreEventArgs e)
        {
            if (!IsSerialConnectionReady() || _pause || _firmwareUpdateInProgress)
            {
                PanelPT100.CompleteCalibrationStore(false,
                    "Connect the ESP and resume communication before saving.");
                return;
            }

            if (!string.IsNullOrEmpty(_lastConfigWriteJson) ||
                (PanelIMU != null && PanelIMU.IsCalibrationTransferBusy))
            {
                PanelPT100.CompleteCalibrationStore(false,
                    "Another configuration transfer is pending.");
                return;
            }

            _lastConfigWriteJson = CreatePt100CalibrationWriteJson(e.Offset, e.Slope);
            _configWriteRetryCount = 0;
            _pt100CalibrationSaveDeadlineUtc = DateTime.UtcNow.AddSeconds(5);
            _pt100CalibrationSavePending = true;
            SendJsonCommand(_lastConfigWriteJson);
        }

        private void CompletePt100CalibrationSave(bool success, string? message = null)
        {
            if (!_pt100CalibrationSavePending)
            {
                return;
            }

            _pt100CalibrationSavePending = false;
            SafeInvoke(this, () => PanelPT100.CompleteCalibrationStore(success, message));
        }

        private void PanelIMU_CalibrationStoreRequested(object? sender, Panel_IMU.ImuCalibrationStoreRequestedEventArgs e)
        {
            BeginImuCalibrationStore(e);
        }

        private void PanelRS232_GpsGnssProtocolSelectionChanged(object? sender, EventArgs e)
        {
            _lastGpsGnssStatusPollUtc = DateTime.MinValue;
            _awaitingGpsGnssStatusResponse = false;
        }

        private void QueueWiFiInfoReadIfNeeded()
        {
            if (PanelNetwork == null ||
                !PanelNetwork.Visible ||
                (!PanelNetwork.IsWiFiInfoTabActive() && !PanelNetwork.IsIpSettingsTabActive()))
            {
                _lastWiFiInfoPollUtc = DateTime.MinValue;
                return;
            }

            var now = DateTime.UtcNow;
            if (now - _lastWiFiInfoPollUtc < _wifiInfoPollInterval)
            {
                return;
            }

            RequestWiFiInfoRead();
        }

        private void QueueInternetPingReadIfNeeded()
        {
            if (!_internetPingAwaitingResult)
            {
                return;
            }

            var now = DateTime.UtcNow;

            if (_internetPingStartedUtc != DateTime.MinValue &&
                now - _internetPingStartedUtc >= _internetPingTimeout)
            {
                _internetPingAwaitingResult = false;
                _internetPingStartedUtc = DateTime.MinValue;
                _lastInternetPingPollUtc = DateTime.MinValue;

                SafeInvoke(PanelNetwork, () => PanelNetwork.SetPingTestStatus("failed"));
                return;
            }

            if (now - _lastInternetPingPollUtc < _internetPingPollInterval)
            {
                return;
            }

            _lastInternetPingPollUtc = now;

            const string pingReadJson = "{\"cfgReadAvi\":{\"param\":\"internet_ping\"}}";
            SendJsonCommand(pingReadJson);
        }


        private void QueueBufferInfoReadIfNeeded()
        {
            if (PanelResources == null || !PanelResources.Visible || !PanelResources.IsInternalBufferTabActive())
            {
                _lastBufferInfoPollUtc = DateTime.MinValue;
                return;
            }

            var now = DateTime.UtcNow;
            if (now - _lastBufferInfoPollUtc < _bufferInfoPollInterval)
            {
                return;
            }

            RequestBufferInfoRead();
        }


        private void QueueCan1LossInfoReadIfNeeded()
        {
            if (PanelCAN == null || !PanelCAN.IsCan1TabActive || !ConfigReadisValid || _configReadPending)
            {
                _lastCan1LossInfoPollUtc = DateTime.MinValue;
                _awaitingCan1LossInfoResponse = false;
                return;
            }

            var now = DateTime.UtcNow;
            if (_awaitingCan1LossInfoResponse &&
                now - _lastCan1LossInfoPollUtc < TimeSpan.FromSeconds(5.0))
            {
                return;
            }

            if (now - _lastCan1LossInfoPollUtc < _can1LossInfoPollInterval)
            {
                return;
            }

            RequestCan1LossInfoRead();
        }

        private void QueueDeviceTimeReadIfNeeded()
        {
            if (PanelDateTime == null || !PanelDateTime.IsPanelActive)
            {
                _lastDeviceTimePollUtc = DateTime.MinValue;
                return;
            }

            var now = DateTime.UtcNow;
            if (now - _lastDeviceTimePollUtc < _deviceTimePollInterval)
            {
                return;
            }

            RequestDeviceTimeRead();
        }

        private void QueueGpsGnssSystemStatusReadIfNeeded()
        {
            var gpsPanelActive = PanelRS232 != null &&
                                 _isRs232PanelActive &&
                                 PanelRS232.IsGpsGnssProtocolSelected;

            if (gpsPanelActive)
            {
                RefreshGpsGnssStatusDisplay();
            }

            var accelerationPanelActive = PanelIMU != null && PanelIMU.IsAccelerationChartActive;

            if (!gpsPanelActive && !accelerationPanelActive)
            {
                _lastGpsGnssStatusPollUtc = DateTime.MinValue;
                _awaitingGpsGnssStatusResponse = false;
                return;
            }

            var now = DateTime.UtcNow;
            if (now - _lastGpsGnssStatusPollUtc < _gpsGnssStatusPollInterval)
            {
                return;
            }

            RequestGpsGnssSystemStatusRead();
        }

        private void TryHandleUsbStickInfoResponse(string jsonText, JsonElement root)
        {
            if (PanelStorage == null || string.IsNullOrEmpty(jsonText))
            {
                return;
            }

            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("usbstickinfo"))
            {
                return;
            }

            if (!root.TryGetProperty("cfgReadAvi", out var readElement))
            {
                return;
            }

            if (!readElement.TryGetProperty("param", out var paramElement))
            {
                return;
            }

            if (!string.Equals(paramElement.GetString(), "usbstickinfo", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            HandleUsbStickInfoUiUpdate(readElement);
        }

        private void TryHandleUsbWriteBenchmarkResponse(string jsonText, JsonElement root)
        {
            if (PanelStorage == null || string.IsNullOrEmpty(jsonText))
            {
                return;
            }

            if (!jsonText.Contains("usb_write_benchmark"))
            {
                return;
            }

            if (!TryGetUsbWriteBenchmarkCommand(root, out var commandElement))
            {
                return;
            }

            var param = TryGetStringProperty(commandElement, "param", string.Empty);
            if (!string.Equals(param, "usb_write_benchmark", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var status = TryGetStringProperty(commandElement, "status", "n/a");
            var started = string.Equals(status, "started", StringComparison.OrdinalIgnoreCase);
            var progress = string.Equals(status, "progress", StringComparison.OrdinalIgnoreCase);
            var ok = string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase);
            var failed = string.Equals(status, "error", StringComparison.OrdinalIgnoreCase);
            var running = started || progress;

            int maxDelayMilliseconds = 0;
            bool parsedMaxDelay = ok && TryGetUsbWriteBenchmarkMaxDelayMs(commandElement, out maxDelayMilliseconds);

            double averageSpeedBitsPerSecond = 0;
            bool parsedAverageSpeed =
                ok && TryGetUsbWriteBenchmarkAverageSpeedBitsPerSecond(commandElement, out averageSpeedBitsPerSecond);

            int instantSpeedSampleCount;
            int? cumulativeMaxDelayMs;
            double? cumulativeAverageSpeedBitsPerSecond;
            if (ok)
            {
                AddUsbWriteBenchmarkResult(
                    parsedMaxDelay ? maxDelayMilliseconds : null,
                    parsedAverageSpeed ? averageSpeedBitsPerSecond : null,
                    out instantSpeedSampleCount,
                    out cumulativeMaxDelayMs,
                    out cumulativeAverageSpeedBitsPerSecond);
            }
            else
            {
                GetUsbWriteBenchmarkAccumulation(
                    out instantSpeedSampleCount,
                    out cumulativeMaxDelayMs,
                    out cumulativeAverageSpeedBitsPerSecond);
            }

            var stopRequested = IsUsbWriteBenchmarkStopRequested() || PanelStorage.IsBenchmarkStopPending();
            var repeatNext = ok && PanelStorage.IsBenchmarkRepeatEnabled() && !stopRequested;
            if (repeatNext)
            {
                running = true;
            }
            else if (failed)
            {
                running = false;
            }

            var displayText = AppendUsbWriteBenchmarkAccumulationDisplay(
                FormatUsbWriteBenchmarkDisplayText(status, commandElement),
                instantSpeedSampleCount,
                cumulativeMaxDelayMs,
                cumulativeAverageSpeedBitsPerSecond,
                repeatNext);

            UpdateUsbWriteBenchmarkDisplay(
                displayText,
                running,
                cumulativeMaxDelayMs,
                cumulativeAverageSpeedBitsPerSecond,
                resetBars: false);

            if (repeatNext)
            {
                const string usbWriteBenchmarkJson = "{\"cfgCmdAvi\":{\"usb_write_benchmark\":true}}";
                SendJsonCommand(usbWriteBenchmarkJson);
            }
            else if (ok || failed)
            {
                SetUsbWriteBenchmarkStopRequested(false);
            }
        }



        private void TryHandleUsbMscDiagnosticResponse(string jsonText, JsonElement root)
        {
            if (PanelStorage == null || string.IsNullOrEmpty(jsonText))
            {
                return;
            }

            // ESP -> PC push event.
            if (root.TryGetProperty("f", out var fileReadEvent) &&
                fileReadEvent.ValueKind == JsonValueKind.Object)
            {
                HandleUsbFileReadTestResponse(fileReadEvent);
                return;
            }

            if (jsonText.Contains("usb_file_read_test"))
            {
                if (root.TryGetProperty("cfgCmdAvi", out var startElement) &&
                    string.Equals(TryGetStringProperty(startElement, "status", "n/a"), "error", StringComparison.OrdinalIgnoreCase))
                {
                    var reason = startElement.TryGetProperty("reply", out var replyElement)
                        ? TryGetStringProperty(replyElement, "reason", "n/a")
                        : "n/a";
                    _usbMscDiagnosticPolling = false;
                    SafeInvoke(PanelStorage, () =>
                        PanelStorage.SetMscDiagnosticState(
                            false,
                            "USB-Dateilesetest konnte nicht gestartet werden." + Environment.NewLine +
                            "Grund: " + reason));
                }
                return;
            }

            if (root.TryGetProperty("msc", out var mscEvent) && mscEvent.ValueKind == JsonValueKind.Object)
            {
                HandleUsbMscDiagnosticShortResponse(mscEvent);
                return;
            }

            if (!jsonText.Contains("usb_msc_diagnostic"))
            {
                return;
            }

            var isRead = root.TryGetProperty("cfgReadAvi", out var readElement);
            if (!isRead && !root.TryGetProperty("cfgCmdAvi", out readElement))
            {
                return;
            }

            var param = TryGetStringProperty(readElement, "param", string.Empty);
            if (!string.Equals(param, "usb_msc_diagnostic", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var status = TryGetStringProperty(readElement, "status", "n/a");
            if (!isRead)
            {
                // Command acknowledgement only.
                if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
                {
                    var reason = readElement.TryGetProperty("reply", out var replyElement)
                        ? TryGetStringProperty(replyElement, "reason", "n/a")
                        : "n/a";
                    _usbMscDiagnosticPolling = false;
                    SafeInvoke(PanelStorage, () =>
                        PanelStorage.SetMscDiagnosticState(
                            false,
                            "MSC-Diagnose konnte nicht gestartet werden." + Environment.NewLine +
                            "Grund: " + reason));
                }
                return;
            }

            var running = string.Equals(status, "queued", StringComparison.OrdinalIgnoreCase) ||
                          string.Equals(status, "running", StringComparison.OrdinalIgnoreCase);
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
            {
                _usbMscDiagnosticPolling = false;
            }

            var text = new StringBuilder();
            text.AppendLine("USB-Owner-/VFS-Dateilesetest");
            text.AppendLine($"Status       : {status}");
            if (readElement.TryGetProperty("reply", out var reply) && reply.ValueKind == JsonValueKind.Object)
            {
                text.AppendLine($"Phase        : {FormatNumber(reply, "p", "0")} / {FormatNumber(reply, "pt", "3")}");
                text.AppendLine($"Fortschritt  : {FormatNumber(reply, "pc", "0")} %");
                text.AppendLine($"Blöcke       : {FormatNumber(reply, "r", "0")}");
                text.AppendLine($"Fehler       : {FormatNumber(reply, "e", "0")}");
                text.AppendLine($"Gelesen      : {FormatMscDiagnosticMegabytes(reply)} MB");
                text.AppendLine($"Dauer        : {FormatNumber(reply, "ms", "0")} ms");
                text.AppendLine($"Max. Lesen   : {FormatNumber(reply, "mx", "0")} ms");
                text.AppendLine($"Blockgröße   : {FormatNumber(reply, "ss", "n/a")} Byte");
                text.AppendLine($"Checksum     : {FormatNumber(reply, "crc", "n/a")}");

                if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
                {
                    text.AppendLine($"Fehlerblock  : {FormatNumber(reply, "lba", "n/a")}");
                    text.AppendLine($"ESP Fehlercode  : {FormatNumber(reply, "ec", "n/a")}");
                }
            }

            SafeInvoke(PanelStorage, () =>
                PanelStorage.SetMscDiagnosticState(running, text.ToString().TrimEnd()));
        }

        private void HandleUsbFileReadTestResponse(JsonElement reply)
        {
            if (!TryGetInt32Property(reply, "s", out var stateValue))
            {
                return;
            }

            var status = stateValue switch
            {
                1 => "queued",
                2 => "running",
                3 => "ok",
                4 => "error",
                _ => "idle"
            };
            var running = stateValue == 1 || stateValue == 2;
            if (stateValue == 3 || stateValue == 4)
            {
                _usbMscDiagnosticPolling = false;
            }

            var reason = TryGetStringProperty(reply, "e", string.Empty);
            if (stateValue == 3 || stateValue == 4)
            {
                var flags = GetUInt32Property(reply, "q");
                var startCluster = GetUInt32Property(reply, "x");
                var nextCluster = GetUInt32Property(reply, "y");
                var rawFatLba = GetUInt32Property(reply, "v");
                var clusterBytes = GetUInt32Property(reply, "c");
                var fatSectorLba = GetUInt32Property(reply, "l");
                var fileSizeBytes = GetDoubleProperty(reply, "z");
                var realFileBytes = GetDoubleProperty(reply, "r");
                var rawFileBytes = GetDoubleProperty(reply, "m");

                var metadataOk = (flags & 0x01u) != 0;
                var rawFatOk = (flags & 0x02u) != 0;
                var hasSecondCluster = (flags & 0x04u) != 0;
                var rawFirstOk = (flags & 0x08u) != 0;
                var rawSecondOk = (flags & 0x10u) != 0;
                var readOk = (flags & 0x20u) != 0;
                var rawComparisonAttempted = (flags & 0x40u) != 0;
                var rawComparisonOk = (flags & 0x80u) != 0;
                var nextClusterText = nextCluster.ToString(CultureInfo.InvariantCulture);
                if (nextCluster >= 0x0FFFFFF8u)
                {
                    nextClusterText += " (Ende der Clusterkette)";
                }

                var assessment = stateValue == 4
                    ? "Diagnose konnte nicht vollständig ausgeführt werden."
                    : !readOk && rawFatOk && rawFirstOk && !hasSecondCluster
                        ? "FAT-Kette der Zieldatei ist inkonsistent oder vorzeitig beendet."
                        : !readOk && hasSecondCluster && rawSecondOk && rawComparisonOk
                            ? "Rohsektoren und Vergleichsdatei sind lesbar; Fehler liegt im FAT-/Dateizustand der Zieldatei."
                            : !readOk && rawComparisonAttempted && !rawComparisonOk
                                ? "Auch die Vergleichsdatei scheitert; systematischer FatFs-/USB-Pfadfehler wahrscheinlich."
                                : readOk && rawComparisonOk
                                    ? "Ziel- und Vergleichsdatei wurden erfolgreich über die Clustergrenze gelesen."
                                    : "Ergebnis nicht eindeutig; serielle Detailausgabe auswerten.";

                var completedText = new StringBuilder();
                completedText.AppendLine("FAT-/RAW-USB-Diagnose");
                completedText.AppendLine($"Status            : {status}");
                completedText.AppendLine($"Zieldatei         : /usb/{PanelStorage.folder_name.Text}/2026032818.txt");
                completedText.AppendLine($"Dateigröße        : {FormatBytes(fileSizeBytes)}");
                completedText.AppendLine($"Datei gelesen     : {FormatBytes(realFileBytes)} {(readOk ? "(ok)" : "(Fehler)")}");
                completedText.AppendLine($"Fehlerblock       : {(rawFatLba == 0 ? "-" : rawFatLba.ToString(CultureInfo.InvariantCulture))}");
                completedText.AppendLine($"Clustergröße      : {clusterBytes.ToString(CultureInfo.InvariantCulture)} Byte");
                completedText.AppendLine($"Startcluster      : {startCluster.ToString(CultureInfo.InvariantCulture)}");
                completedText.AppendLine($"Nächster Cluster  : {nextClusterText}");
                completedText.AppendLine($"FAT-Sektor (LBA)  : {fatSectorLba.ToString(CultureInfo.InvariantCulture)}");
                completedText.AppendLine($"Metadaten         : {(metadataOk ? "ok" : "Fehler")}");
                completedText.AppendLine($"RAW FAT-Sektor    : {(rawFatOk ? "ok" : "Fehler")}");
                completedText.AppendLine($"RAW erster Cluster: {(rawFirstOk ? "ok" : "Fehler")}");
                completedText.AppendLine($"RAW Folgecluster  : {(hasSecondCluster ? (rawSecondOk ? "ok" : "Fehler") : "nicht vorhanden")}");
                completedText.AppendLine($"Vergleichsdatei   : {(rawComparisonAttempted ? $"{FormatBytes(rawFileBytes)} gelesen, {(rawComparisonOk ? "ok" : "Fehler")}" : "nicht gefunden")}");
                completedText.AppendLine($"Flags             : 0x{flags:X2}");
                completedText.AppendLine($"Bewertung         : {assessment}");
                if (!string.IsNullOrEmpty(reason))
                {
                    completedText.AppendLine($"Fehler            : {reason}");
                }

                SafeInvoke(PanelStorage, () =>
                    PanelStorage.SetMscDiagnosticState(
                        false,
                        completedText.ToString().TrimEnd()));
                return;
            }

            var progressText = new StringBuilder();
            progressText.AppendLine("FAT-/RAW-USB-Diagnose");
            progressText.AppendLine($"Status      : {status}");
            progressText.AppendLine("Phase       : FAT-Metadaten, Dateilesetest und RAW READ10");
            progressText.AppendLine($"Dauer       : {FormatNumber(reply, "t", "0")} ms");
            if (!string.IsNullOrEmpty(reason))
            {
                progressText.AppendLine($"Fehler      : {reason}");
            }

            SafeInvoke(PanelStorage, () =>
                PanelStorage.SetMscDiagnosticState(running, progressText.ToString().TrimEnd()));
        }

        private static double GetDoubleProperty(JsonElement element, string propertyName)
        {
            if (element.TryGetProperty(propertyName, out var property) &&
                property.ValueKind == JsonValueKind.Number &&
                property.TryGetDouble(out var value))
            {
                return value;
            }

            return 0;
        }

        private static string FormatBytes(double bytes)
        {
            return bytes.ToString("0", CultureInfo.InvariantCulture) + " Byte (" +
                   (bytes / 1024.0).ToString("0.000", CultureInfo.InvariantCulture) + " KiB)";
        }

        private static string FormatDiagnosticOk(bool ok)
        {
            return ok ? "ok" : "Fehler";
        }

        private static uint GetUInt32Property(JsonElement element, string propertyName)
        {
            if (element.TryGetProperty(propertyName, out var property) &&
                property.ValueKind == JsonValueKind.Number &&
                property.TryGetUInt32(out var value))
            {
                return value;
            }

            return 0;
        }

        private void HandleUsbMscDiagnosticShortResponse(JsonElement reply)
        {
            if (!TryGetInt32Property(reply, "s", out var stateValue))
            {
                return;
            }

            var status = stateValue switch
            {
                1 => "queued",
                2 => "running",
                3 => "ok",
                4 => "error",
                _ => "idle"
            };
            var running = stateValue == 1 || stateValue == 2;
            if (stateValue == 3 || stateValue == 4)
            {
                _usbMscDiagnosticPolling = false;
            }

            var text = new StringBuilder();
            text.AppendLine("USB-Owner-/VFS-Dateilesetest");
            text.AppendLine($"Status       : {status}");
            text.AppendLine($"Datei        : /usb/bac/2026032823.txt");
            text.AppendLine($"Phase        : {FormatNumber(reply, "h", "0")} / 3");
            text.AppendLine($"Fortschritt  : {FormatNumber(reply, "p", "0")} %");
            text.AppendLine($"4096-B-Blöcke: {FormatNumber(reply, "r", "0")}");
            text.AppendLine($"Fehler       : {(stateValue == 4 ? "1" : "0")}");
            text.AppendLine($"Gelesen      : {FormatMscDiagnosticMegabytes(reply)} MB");
            text.AppendLine($"Dauer        : {FormatNumber(reply, "t", "0")} ms");
            text.AppendLine($"Max. Lesen   : {FormatNumber(reply, "m", "0")} ms");
            text.AppendLine($"Blockgröße   : {FormatNumber(reply, "z", "n/a")} Byte");
            text.AppendLine($"Min. DMA-Block: {FormatNumber(reply, "d", "n/a")} Byte");
            text.AppendLine($"Fehlerart    : {FormatUsbReadErrorKind(reply)}");
            if (stateValue == 4)
            {
                text.AppendLine($"Fehlerblock  : {FormatNumber(reply, "l", "n/a")}");
                text.AppendLine($"ESP Fehlercode  : {FormatNumber(reply, "c", "n/a")}");
            }

            SafeInvoke(PanelStorage, () =>
                PanelStorage.SetMscDiagnosticState(running, text.ToString().TrimEnd()));
        }

        private static string FormatUsbReadErrorKind(JsonElement reply)
        {
            if (!reply.TryGetProperty("n", out var property) ||
                property.ValueKind != JsonValueKind.Number ||
                !property.TryGetUInt32(out var kind))
            {
                return "n/a";
            }

            return kind switch
            {
                0 => "keine",
                1 => "Dateisystem",
                2 => "USB-Transport",
                _ => kind.ToString(CultureInfo.InvariantCulture)
            };
        }

        private static int GetJsonInt32(JsonElement root, string propertyName, int defaultValue)
        {
            if (!root.TryGetProperty(propertyName, out var property) || !property.TryGetInt32(out var value))
            {
                return defaultValue;
            }

            return value;
        }

        private static uint GetJsonUInt32(JsonElement root, string propertyName, uint defaultValue)
        {
            if (!root.TryGetProperty(propertyName, out var property) || !property.TryGetUInt32(out var value))
            {
                return defaultValue;
            }

            return value & 0x1FFFFFFFu;
        }


        private static bool TryParseCanIdHex(string? text, out uint canId)
        {
            canId = 0;
            var value = (text ?? string.Empty).Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(2);
            }

            return value.Length > 0 &&
                   uint.TryParse(value, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out canId) &&
                   canId <= 0x1FFFFFFFu;
        }

        private bool TryGetCanStorageConfiguration(bool can1, out int format, out int destination)
        {
            format = 0;
            destination = 0;
            var control = can1 ? PanelCAN.CAN_1_format : PanelCAN.CAN_2_format;
            if (!(can1 ? _can1StorageFormatUserEdited : _can2EditedControls.Contains(control)))
            {
                if (can1)
                {
                    if (!_configReadSawCan1Format || !_configReadSawCan1Destination)
                    {
                        return false;
                    }

                    format = _loadedCanInternalFormat;
                    destination = _loadedCanInternalDestination;
                }
                else if (_loadedCan2Settings.TryGetValue("can0_format", out var canFormatObject) &&
                         _loadedCan2Settings.TryGetValue("log_can_ext_dest", out var externalDestinationObject))
                {
                    format = (int)canFormatObject;
                    destination = (int)externalDestinationObject;
                }
                else
                {
                    return false;
                }
                return format >= 0 && format <= 4 && destination is >= 0 and <= 1;
            }

            var display = (can1 ? PanelCAN.CAN_1_format.Text : PanelCAN.CAN_2_format.Text)?.Trim() ?? string.Empty;
            var selected = ValidCan1StorageFormatDisplayNames.FirstOrDefault(value =>
                string.Equals(value, display, StringComparison.OrdinalIgnoreCase));

            if (selected == null)
            {
                return false;
            }

            format = GetCanStorageFormatValue(selected, out destination);
            return true;
        }

        private static string GetCanStorageFormatDisplayName(int format, int destination)
        {
            if (destination == 0)
            {
                return "OFF";
            }

            return format switch
            {
                1 => "Vector (ASC)",
                2 => "Lorsatec (HEX)",
                3 => "NMEA alike",
                4 => CanFormatCsvHugDisplayName,
                _ => "CSV (Text)"
            };
        }
    }
}
