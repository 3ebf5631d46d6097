/*
 * Reads JSON replies from a serial-connected device, shows the results on UI panels, and sends
 * commands back over the serial port. The TryHandle*Response methods first check the raw text for
 * a key and a param value, so unrelated replies are dropped cheaply. A matching reply goes to a
 * Handle*UiUpdate method, which reads its "reply" object and may keep the values in the _usb* and
 * _wifi* fields. It then calls an Update/Clear helper, which checks the panel for null and hands
 * the call to SafeInvoke. The _internetPingAwaitingResult, _awaitingCan1LossInfoResponse and
 * _awaitingGpsGnssStatusResponse flags link outgoing requests to their replies, and
 * _lastConfigWriteJson with _configWriteRetryCount lets a config write be sent again after a
 * parse_error. The USB write benchmark helpers take the largest delay and the mean speed from the
 * reply and format its table rows into a StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// True only when the named phase is a JSON object; a phase given as null, a number or a
        /// string counts as absent. The row appenders below use the same test before writing a row.
        /// </summary>
        private static bool HasUsbWriteBenchmarkPhase(JsonElement reply, string propertyName)
        {
            JsonElement phase;
            return reply.TryGetProperty(propertyName, out phase) && phase.ValueKind == JsonValueKind.Object;
        }

        /// <summary>
        /// Picks the largest rounded max_ms over the three block-size entries of the reply and
        /// returns false when none of them has a usable value.
        /// </summary>
        private static bool TryGetUsbWriteBenchmarkMaxDelayMs(JsonElement cfgCmdAvi, out int maxDelayMs)
        {
            // The out value is set to 0 first, so a false return still leaves a defined result.
            maxDelayMs = 0;
            JsonElement reply;
            if (!cfgCmdAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            bool found = false;
            // Only these three block keys are scanned. A block that is missing, is not an object,
            // lacks max_ms, or whose value TryConvertJsonValueToDouble rejects is skipped and does
            // not end the scan.
            foreach (string blockKey in new[] { "b512", "b2048", "b4096" })
            {
                JsonElement block;
                if (!reply.TryGetProperty(blockKey, out block)
                    || block.ValueKind != JsonValueKind.Object
                    || !block.TryGetProperty("max_ms", out JsonElement maxElement))
                {
                    continue;
                }

                if (!TryConvertJsonValueToDouble(maxElement, out double maxDouble))
                {
                    continue;
                }

                // Rounding is away from zero, so 2.5 becomes 3 and 12.5 becomes 13, and the int
                // cast is applied to the rounded value.
                int currentMax = (int)Math.Round(maxDouble, MidpointRounding.AwayFromZero);
                // The first usable block sets the result whatever its value, and later blocks
                // replace it only when they are larger. Example: b512 at 3.4 gives 3, b2048 is
                // absent, b4096 at 12.5 gives 13, so the result is 13.
                if (!found || currentMax > maxDelayMs)
                {
                    maxDelayMs = currentMax;
                }
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Averages mib_s over the blocks that report it and scales the mean by 8.
        /// </summary>
        private static bool TryGetUsbWriteBenchmarkAverageSpeedBitsPerSecond(JsonElement cfgCmdAvi, out double averageSpeedBitsPerSecond)
        {
            averageSpeedBitsPerSecond = 0.0;
            JsonElement reply;
            if (!cfgCmdAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            double speedSumMibPerSecond = 0.0;
            int speedCount = 0;
            // A block without a convertible mib_s is left out of both the sum and the count, so it
            // does not pull the mean toward zero.
            foreach (string blockKey in new[] { "b512", "b2048", "b4096" })
            {
                JsonElement block;
                if (reply.TryGetProperty(blockKey, out block)
                    && block.ValueKind == JsonValueKind.Object
                    && block.TryGetProperty("mib_s", out JsonElement speedElement)
                    && TryConvertJsonValueToDouble(speedElement, out double speedMibPerSecond))
                {
                    speedSumMibPerSecond += speedMibPerSecond;
                    speedCount++;
                }
            }

            // When no block reports a speed, the method returns false with 0, so a caller can tell
            // missing data from a measured zero.
            if (speedCount <= 0)
            {
                return false;
            }

            // Example: b512 at 10 and b4096 at 20, with b2048 missing, give (30 / 2) * 8 = 120.
            averageSpeedBitsPerSecond = (speedSumMibPerSecond / speedCount) * 8.0;
            return true;
        }

        /// <summary>
        /// Writes one fixed-width throughput line for one block size. The composite format
        /// right-aligns the columns at widths 5, 8, 12, 8 and 6, so lines from several calls line
        /// up in a monospaced view, and a value wider than its field pushes the later columns to
        /// the right.
        /// </summary>
        private static void AppendUsbWriteBenchmarkThroughputRow(StringBuilder text, JsonElement reply, string propertyName, string blockLabel)
        {
            JsonElement phase;
            // A missing or non-object phase adds no line at all, so the table just has fewer rows.
            if (!reply.TryGetProperty(propertyName, out phase) || phase.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            // InvariantCulture keeps the number separators the same on every system locale.
            text.AppendFormat(
                CultureInfo.InvariantCulture,
                "{0,5} {1,8} {2,12} {3,8} {4,6}",
                blockLabel,
                FormatNumber(phase, "mib_s", "n/a"),
                FormatNumber(phase, "bytes", "n/a"),
                FormatNumber(phase, "writes", "n/a"),
                FormatNumber(phase, "ms", "n/a"));
            text.AppendLine();
        }

        /// <summary>
        /// Writes the stall line for one block size: the largest delay, then the three percentage
        /// columns s10_pct, s50_pct and s100_pct.
        /// </summary>
        private static void AppendUsbWriteBenchmarkStallRow(StringBuilder text, JsonElement reply, string propertyName, string blockLabel)
        {
            JsonElement phase;
            if (!reply.TryGetProperty(propertyName, out phase) || phase.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            text.AppendFormat(
                CultureInfo.InvariantCulture,
                "{0,5} {1,8} {2,8} {3,7} {4,7}",
                blockLabel,
                FormatNumber(phase, "max_ms", "n/a"),
                FormatUsbWriteBenchmarkPercent(phase, "s10_pct"),
                FormatUsbWriteBenchmarkPercent(phase, "s50_pct"),
                FormatUsbWriteBenchmarkPercent(phase, "s100_pct"));
            text.AppendLine();
        }

        /// <summary>
        /// Adds a percent sign to a formatted value, for example 4.5 becomes 4.5%. The "n/a"
        /// fallback is matched case-insensitively and returned unchanged, so it never shows as
        /// "n/a%".
        /// </summary>
        private static string FormatUsbWriteBenchmarkPercent(JsonElement element, string propertyName)
        {
            string formatted = FormatNumber(element, propertyName, "n/a");
            return string.Equals(formatted, "n/a", StringComparison.OrdinalIgnoreCase)
                ? formatted
                : formatted + "%";
        }

        /// <summary>
        /// Adds the line only when the value has visible text, so null, empty or whitespace values
        /// leave no line. For example, the label Max delay, the value 13 and the suffix " ms" give
        /// "Max delay: 13 ms".
        /// </summary>
        private static void AppendUsbWriteBenchmarkOptionalLine(StringBuilder text, string label, string value, string suffix = "")
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            text.AppendLine(label + ": " + value + suffix);
        }


        // === PING LOGIC ===

        private void TryHandleInternetPingResponse(string jsonText, JsonElement root)
        {
            // Ends an internet ping test from the device's reply. The substring test on the raw
            // text runs before any property lookup, so other messages leave the method early.
            if (PanelNetwork == null) return;
            if (string.IsNullOrEmpty(jsonText) || !jsonText.Contains("internet_ping")) return;
            JsonElement cfgReadAvi;
            // The section is taken from cfgReadAvi if present and otherwise from cfgCmdAvi, so
            // both read replies and command replies are accepted.
            if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi)) { if (!root.TryGetProperty("cfgCmdAvi", out cfgReadAvi)) return; }
            JsonElement param; if (!cfgReadAvi.TryGetProperty("param", out param) || !string.Equals(param.GetString(), "internet_ping", StringComparison.OrdinalIgnoreCase)) return;
            // A missing status is treated as failed.
            string status = TryGetStringProperty(cfgReadAvi, "status", "failed");
            // A pending status only refreshes the display, and only while a test is being awaited;
            // it never ends the wait.
            if (string.Equals(status, "pending", StringComparison.OrdinalIgnoreCase)) { if (_internetPingAwaitingResult) SafeInvoke(PanelNetwork, delegate { PanelNetwork.SetPingTestStatus("pending"); }); return; }
            // A final status that arrives when no test is awaited is dropped without touching the
            // panel.
            if (!_internetPingAwaitingResult) return;
            // Success and each listed failure status clear the awaiting flag and reset both
            // timestamps to DateTime.MinValue. Any status not listed leaves the test awaiting.
            if (string.Equals(status, "success", StringComparison.OrdinalIgnoreCase)) { _internetPingAwaitingResult=false; _internetPingStartedUtc=DateTime.MinValue; _lastInternetPingPollUtc=DateTime.MinValue; SafeInvoke(PanelNetwork, delegate { PanelNetwork.SetPingTestStatus("success"); }); }
            else if (string.Equals(status, "failed", StringComparison.OrdinalIgnoreCase) || string.Equals(status, "error", StringComparison.OrdinalIgnoreCase) || string.Equals(status, "unavailable", StringComparison.OrdinalIgnoreCase) || string.Equals(status, "unsupported_param", StringComparison.OrdinalIgnoreCase)) { _internetPingAwaitingResult=false; _internetPingStartedUtc=DateTime.MinValue; _lastInternetPingPollUtc=DateTime.MinValue; SafeInvoke(PanelNetwork, delegate { PanelNetwork.SetPingTestStatus("failed"); }); }
        }

        private void TryHandleWiFiInfoResponse(string jsonText, JsonElement root)
        {
            // The raw text must contain both the quoted cfgReadAvi key and the word wifiinfo. The
            // param comparison below then drops texts that only mention the word somewhere else.
            if (PanelNetwork == null || string.IsNullOrEmpty(jsonText)) return;
            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("wifiinfo")) return;
            JsonElement cfgReadAvi; if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi)) return;
            JsonElement param; if (!cfgReadAvi.TryGetProperty("param", out param)) return;
            if (!string.Equals(param.GetString(), "wifiinfo", StringComparison.OrdinalIgnoreCase)) return;
            HandleWiFiInfoUiUpdate(cfgReadAvi);
        }

        private void TryHandleBufferInfoResponse(string jsonText, JsonElement root)
        {
            // Same filter as the Wi-Fi handler, but for bufferinfo; it needs PanelResources
            // because HandleBufferInfoUiUpdate writes to it directly.
            if (PanelResources == null || string.IsNullOrEmpty(jsonText)) return;
            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("bufferinfo")) return;
            JsonElement cfgReadAvi; if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi)) return;
            JsonElement param; if (!cfgReadAvi.TryGetProperty("param", out param)) return;
            if (!string.Equals(param.GetString(), "bufferinfo", StringComparison.OrdinalIgnoreCase)) return;
            HandleBufferInfoUiUpdate(cfgReadAvi);
        }

        private void TryHandleCan1LossInfoResponse(string jsonText, JsonElement root)
        {
            // Same raw-text and param filter, for the can1lossinfo reply that fills PanelCAN.
            if (PanelCAN == null || string.IsNullOrEmpty(jsonText)) return;
            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("can1lossinfo")) return;
            JsonElement cfgReadAvi;
            JsonElement param;
            if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi) || !cfgReadAvi.TryGetProperty("param", out param) || !string.Equals(param.GetString(), "can1lossinfo", StringComparison.OrdinalIgnoreCase)) return;
            // The awaiting flag is cleared as soon as a matching param arrives, before the status
            // check, so a reply that is not ok still ends the wait.
            _awaitingCan1LossInfoResponse = false;
            if (!string.Equals(TryGetStringProperty(cfgReadAvi, "status", ""), "ok", StringComparison.OrdinalIgnoreCase)) return;
            JsonElement reply;
            JsonElement values;
            // The reply must hold a "v" array with exactly four entries. Any other shape drops the
            // reply and leaves the panel's counters unchanged.
            if (!cfgReadAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object || !reply.TryGetProperty("v", out values) || values.ValueKind != JsonValueKind.Array || values.GetArrayLength() != 4) return;
            // The array positions are fixed: missed, overrun, buffer unavailable, processing queue
            // full. They are copied into locals before the delegate captures them.
            ulong rxMissed = ReadUnsignedCounter(values[0]);
            ulong rxOverrun = ReadUnsignedCounter(values[1]);
            ulong bufferUnavailable = ReadUnsignedCounter(values[2]);
            ulong processingQueueFull = ReadUnsignedCounter(values[3]);
            SafeInvoke(PanelCAN, delegate { PanelCAN.SetCan1LossCounters(rxMissed, rxOverrun, bufferUnavailable, processingQueueFull); });
        }

        private static ulong ReadUnsignedCounter(JsonElement value)
        {
            // A number is accepted only through TryGetUInt64, so negative or fractional values
            // fall through. A string is parsed with InvariantCulture, so "42" gives 42. Anything
            // else counts as 0.
            if (value.ValueKind == JsonValueKind.Number && value.TryGetUInt64(out ulong result)) return result;
            if (value.ValueKind == JsonValueKind.String && ulong.TryParse(value.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) return result;
            return 0;
        }

        private void TryHandleDeviceTimeResponse(string jsonText, JsonElement root)
        {
            // Filters for the devicetime reply the same way before passing the section to
            // HandleDeviceTimeUiUpdate.
            if (PanelDateTime == null || string.IsNullOrEmpty(jsonText)) return;
            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("devicetime")) return;
            JsonElement cfgReadAvi; if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi)) return;
            JsonElement param; if (!cfgReadAvi.TryGetProperty("param", out param)) return;
            if (!string.Equals(param.GetString(), "devicetime", StringComparison.OrdinalIgnoreCase)) return;
            HandleDeviceTimeUiUpdate(cfgReadAvi);
        }

        private void TryHandleGpsGnssSystemStatusResponse(string jsonText, JsonElement root)
        {
            // The method goes on if either panel exists, because the reply feeds both the IMU wake
            // text and the RS232 status sample.
            if ((PanelRS232 == null && PanelIMU == null) || string.IsNullOrEmpty(jsonText)) return;

            JsonElement cfgReadAvi;
            if (!root.TryGetProperty("cfgReadAvi", out cfgReadAvi)) return;

            // There is no raw-text filter here; the match is decided only by the param value.
            bool isExpectedResponse = false;
            JsonElement paramElement;
            if (cfgReadAvi.TryGetProperty("param", out paramElement))
            {
                isExpectedResponse = string.Equals(paramElement.GetString(), "systemstatus", StringComparison.OrdinalIgnoreCase);
            }

            if (!isExpectedResponse)
            {
                // A reply without the systemstatus param is accepted only while a status request
                // is outstanding and the device answered unsupported_param. A rejected request
                // therefore still ends the wait and shows its status.
                if (!_awaitingGpsGnssStatusResponse) return;

                string statusCandidate = TryGetStringProperty(cfgReadAvi, "status", "");
                if (!string.Equals(statusCandidate, "unsupported_param", StringComparison.OrdinalIgnoreCase)) return;
            }

            // The flag is cleared first. The IMU text is updated even when PanelRS232 is missing,
            // and the sample is timestamped with local PC time.
            _awaitingGpsGnssStatusResponse = false;
            UpdateImuWakeStatusFromSystemStatus(cfgReadAvi);
            if (PanelRS232 == null) return;

            string sample = FormatSystemStatusDisplayText(DateTime.Now, cfgReadAvi);
            PanelRS232.ShowGpsGnssStatusSample(sample);
        }

        /// <summary>
        /// The IMU text changes only when TryGetImuWakeStatusDisplayText produces a value;
        /// otherwise the text shown before stays.
        /// </summary>
        private void UpdateImuWakeStatusFromSystemStatus(JsonElement cfgReadAvi)
        {
            if (PanelIMU == null) return;

            string displayText;
            if (TryGetImuWakeStatusDisplayText(cfgReadAvi, out displayText))
            {
                PanelIMU.SetImuWakeStatusText(displayText);
            }
        }

        /// <summary>
        /// Like the other Update and Clear helpers below, this does nothing when its panel is null
        /// and otherwise passes the panel call to SafeInvoke with that panel as the target.
        /// </summary>
        private void UpdateUsbStickInfoText(string text)
        {
            if (PanelStorage == null)
            {
                return;
            }

            SafeInvoke(PanelStorage, delegate
            {
                PanelStorage.SetUsbStickInfo(text);
            });
        }

        private void UpdateUsbMetadataFields(string manufacturer, string product, string serialNumber, string vendorId, string productId, string capacityMb)
        {
            if (PanelStorage == null)
            {
                return;
            }

            SafeInvoke(PanelStorage, delegate
            {
                PanelStorage.SetUsbMetadata(manufacturer, product, serialNumber, vendorId, productId, capacityMb);
            });
        }

        private void ClearUsbMetadataFields()
        {
            if (PanelStorage == null)
            {
                return;
            }

            SafeInvoke(PanelStorage, delegate
            {
                PanelStorage.ClearUsbMetadata();
            });
        }

        /// <summary>
        /// Sets the benchmark's running state and result text together, then optionally resets the
        /// bars and sets the delay and speed.
        /// </summary>
        private void UpdateUsbWriteBenchmarkDisplay(string text, bool running, int? maxDelayMs = null, double? speedBitsPerSecond = null, bool resetBars = false)
        {
            if (PanelStorage == null)
            {
                return;
            }

            SafeInvoke(PanelStorage, delegate
            {
                PanelStorage.SetBenchmarkRunning(running);
                PanelStorage.SetBenchmarkResultText(text);
                // The bars are reset before the new delay and speed are applied, so a call with
                // resetBars and new values ends with only the new values showing.
                if (resetBars)
                {
                    PanelStorage.ResetBenchmarkBars();
                }
                // A null delay or speed leaves the current bar value as it is and does not set it
                // to zero.
                if (maxDelayMs.HasValue)
                {
                    PanelStorage.SetBenchmarkDelayMs(maxDelayMs.Value);
                }
                if (speedBitsPerSecond.HasValue)
                {
                    PanelStorage.SetBenchmarkSpeedBitsPerSecond(speedBitsPerSecond.Value);
                }
            });
        }

        private void UpdateWiFiInfoFields(string status, string bssid, string rssi, string channel)
        {
            if (PanelNetwork == null)
            {
                return;
            }

            SafeInvoke(PanelNetwork, delegate
            {
                PanelNetwork.SetWiFiInfo(status, bssid, rssi, channel);
            });
        }

        private void ClearWiFiInfoFields()
        {
            if (PanelNetwork == null)
            {
                return;
            }

            SafeInvoke(PanelNetwork, delegate
            {
                PanelNetwork.ClearWiFiInfo();
            });
        }

        private void UpdateDeviceTimeField(string value)
        {
            if (PanelDateTime == null)
            {
                return;
            }

            SafeInvoke(PanelDateTime, delegate
            {
                PanelDateTime.SetDeviceTime(value);
            });
        }

        private void UpdateFoundSntpTimeField(string value)
        {
            if (PanelDateTime == null)
            {
                return;
            }

            SafeInvoke(PanelDateTime, delegate
            {
                PanelDateTime.SetFoundSntpTime(value);
            });
        }

        private void UpdateFoundGpsTimeField(string value)
        {
            if (PanelDateTime == null)
            {
                return;
            }

            SafeInvoke(PanelDateTime, delegate
            {
                PanelDateTime.SetFoundGpsTime(value);
            });
        }


        /// <summary>
        /// Blanks every cached USB field. It runs before the fields are cleared so that a later
        /// partial reply does not merge with values from an earlier stick.
        /// </summary>
        private void ResetUsbMetadataState()
        {
            _usbManufacturer = string.Empty;
            _usbProduct = string.Empty;
            _usbSerialNumber = string.Empty;
            _usbVendorId = string.Empty;
            _usbProductId = string.Empty;
            _usbCapacityMb = string.Empty;
        }

        /// <summary>
        /// Blanks all four cached Wi-Fi values, including _wifiInfoStatus, so a caller that wants a
        /// status shown must set it again after this call.
        /// </summary>
        private void ResetWiFiInfoState()
        {
            _wifiInfoStatus = string.Empty;
            _wifiInfoBssid = string.Empty;
            _wifiInfoRssi = string.Empty;
            _wifiInfoChannel = string.Empty;
        }

        /// <summary>
        /// Writes JSON to the serial port under _serialPortSync and echoes it to the debug view if
        /// enabled. Null, empty or whitespace text is rejected at once.
        /// </summary>
        private void SendJsonCommand(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }

            bool sent = false;

            // The lock keeps the open check and the write together, so other code holding
            // _serialPortSync cannot run between them.
            lock (_serialPortSync)
            {
                // The write is tried only when no reset is in progress and the port exists and is
                // open.
                if (!_serialResetInProgress && _serialPort != null && _serialPort.IsOpen)
                {
                    try
                    {
                        _serialPort.Write(json);
                        sent = true;
                    }
                    catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                    {
                        // After a failed write the disconnect is handled and the method returns.
                        // The text is then neither kept in COMoutString nor echoed as a request.
                        HandleSerialDisconnect();
                        Console.WriteLine("Serial write failed: " + ex.Message);
                        return;
                    }
                }
            }

            if (!sent)
            {
                // Text that could not be written because the port was closed or resetting is kept
                // in COMoutString.
                COMoutString = json;
            }

            // The debug echo appears whether the text was written or only kept.
            if (ShowPCDebug.Checked)
            {
                AppendDebug("Request -> " + json + Environment.NewLine);
            }
        }

        /// <summary>
        /// Follows the same path as SendJsonCommand, but only null is rejected, so empty or
        /// whitespace text still goes to the port or to COMoutString.
        /// </summary>
        private void SendRawSerialText(string text)
        {
            if (text == null)
            {
                return;
            }

            bool sent = false;

            lock (_serialPortSync)
            {
                if (!_serialResetInProgress && _serialPort != null && _serialPort.IsOpen)
                {
                    try
                    {
                        _serialPort.Write(text);
                        sent = true;
                    }
                    catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                    {
                        HandleSerialDisconnect();
                        Console.WriteLine("Serial write failed: " + ex.Message);
                        return;
                    }
                }
            }

            if (!sent)
            {
                COMoutString = text;
            }

            if (ShowPCDebug.Checked)
            {
                AppendDebug("Raw Request -> " + text + Environment.NewLine);
            }
        }

        /// <summary>
        /// Handles the device's answer to a configuration write: ok finishes it, save_error or
        /// error ends it, and parse_error sends the stored JSON again up to three times.
        /// </summary>
        private void TryHandleConfigWriteResponse(JsonElement responseRoot)
        {
            if (responseRoot.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            JsonElement resultElement;
            if (!responseRoot.TryGetProperty("cfgWriteAvi", out resultElement))
            {
                return;
            }

            // A missing status becomes an empty string, which matches no branch, so the reply is
            // ignored.
            string status = TryGetStringProperty(resultElement, "status", "");
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                AppendDebug("PC configuration: device confirmed successful save" + Environment.NewLine);
                JsonElement rebootRequiredElement;
                // Only a literal JSON true counts; the string "true" or the number 1 do not ask
                // for a restart.
                bool rebootRequired = resultElement.TryGetProperty("reboot_required", out rebootRequiredElement)
                    && rebootRequiredElement.ValueKind == JsonValueKind.True;
                // The retry state is cleared before the UI work, so a later parse_error cannot
                // resend a write that has already been saved.
                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;
                SafeInvoke(this, delegate
                {
                    // Finishing a configuration restore takes priority: when it returns true, a
                    // reboot is requested at once and the reboot_required prompt is skipped.
                    if (CompleteCurrentConfigurationRestoreOperation())
                    {
                        RequestDeviceReboot("Configuration restore complete -> reboot requested");
                        return;
                    }

                    if (rebootRequired)
                    {
                        COMstatus.UseVisualStyleBackColor = false;
                        COMstatus.Text = "Restart required";
                        COMstatus.BackColor = Color.Yellow;
                        DialogResult result = MessageBox.Show(
                            "The base module or connector board has been changed. The new hardware assignment will become active after a restart.\n\nRestart the device now?",
                            "Restart required",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Asterisk);

                        // Answering No leaves the yellow "Restart required" status on screen.
                        if (result == DialogResult.Yes)
                        {
                            RequestDeviceReboot("Hardware assignment changed -> reboot requested");
                        }
                    }
                });
                return;
            }

            if (string.Equals(status, "save_error", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
            {
                // Save errors clear the retry state and are never retried.
                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;
                // During a restore, the restore is cancelled and marked failed on the status
                // control, and no message box is shown.
                if (IsConfigurationRestorePending())
                {
                    CancelConfigurationRestoreOperation();
                    PanelConfiguration.SetRestoreConfigurationBusy(false);
                    SafeInvoke(COMstatus, delegate
                    {
                        COMstatus.UseVisualStyleBackColor = false;
                        COMstatus.Text = "Restore failed";
                        COMstatus.BackColor = Color.Red;
                    });
                    return;
                }
                SafeInvoke(this, delegate
                {
                    COMstatus.UseVisualStyleBackColor = false;
                    COMstatus.Text = "Configuration save failed";
                    COMstatus.BackColor = Color.Red;
                    MessageBox.Show(
                        "The ESP32 could not persist the configuration. The previous configuration remains active after the next restart. No successful save was confirmed.",
                        "Configuration save failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                });
                return;
            }

            // Any status other than ok, save_error, error or parse_error is ignored.
            if (!string.Equals(status, "parse_error", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // A retry needs the JSON of the last write; without it, a parse_error does nothing.
            if (string.IsNullOrEmpty(_lastConfigWriteJson))
            {
                return;
            }

            // The counter goes 0 to 1, 1 to 2 and 2 to 3, which sends retries 1/3, 2/3 and 3/3. A
            // fourth parse_error finds the counter at 3 and reaches the exhausted path.
            if (_configWriteRetryCount < 3)
            {
                _configWriteRetryCount++;
                AppendDebug(string.Format("cfgWriteAvi parse_error -> retry {0}/{1}{2}", _configWriteRetryCount, 3, Environment.NewLine));
                SendJsonCommand(_lastConfigWriteJson);
                return;
            }

            AppendDebug("cfgWriteAvi parse_error -> retries exhausted" + Environment.NewLine);
            SafeInvoke(this, delegate
            {
                MessageBox.Show(
                    "Die Konfiguration konnte nicht fehlerfrei zum ESP32 übertragen werden. Nach 3 Wiederholungen wurde der Vorgang abgebrochen.",
                    "Konfigurationsfehler",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            });
            // The state is cleared so the next configuration write starts again with three
            // retries.
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            if (IsConfigurationRestorePending())
            {
                CancelConfigurationRestoreOperation();
                PanelConfiguration.SetRestoreConfigurationBusy(false);
                SafeInvoke(COMstatus, delegate
                {
                    COMstatus.UseVisualStyleBackColor = false;
                    COMstatus.Text = "Restore failed";
                    COMstatus.BackColor = Color.Red;
                });
            }
        }

        /// <summary>
        /// Updates the USB stick fields and info text from a reply, merging new values into the
        /// cached _usb* fields.
        /// </summary>
        private void HandleUsbStickInfoUiUpdate(JsonElement cfgReadAvi)
        {
            string status = TryGetStringProperty(cfgReadAvi, "status", "");
            // With no stick or no metadata, the cache and the panel fields are both blanked before
            // the message is set.
            if (string.Equals(status, "no_device", StringComparison.OrdinalIgnoreCase))
            {
                ResetUsbMetadataState();
                ClearUsbMetadataFields();
                UpdateUsbStickInfoText("Kein USB-Stick erkannt.");
                return;
            }

            if (string.Equals(status, "unavailable", StringComparison.OrdinalIgnoreCase))
            {
                ResetUsbMetadataState();
                ClearUsbMetadataFields();
                UpdateUsbStickInfoText("USB-Stick-Metadaten nicht verfuegbar.");
                return;
            }

            JsonElement reply;
            // A missing reply changes only the info text and leaves the cached values and fields
            // as they were.
            if (!cfgReadAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                UpdateUsbStickInfoText("Keine USB-Stick-Daten verfuegbar.");
                return;
            }

            JsonElement valueElement;
            // Each cached value is overwritten only when its key is present, so a partial reply
            // merges with what is already cached.
            if (reply.TryGetProperty("manufacturer", out valueElement)) _usbManufacturer = TryGetStringProperty(reply, "manufacturer", "");
            if (reply.TryGetProperty("product", out valueElement)) _usbProduct = TryGetStringProperty(reply, "product", "");
            if (reply.TryGetProperty("serialNumber", out valueElement)) _usbSerialNumber = TryGetStringProperty(reply, "serialNumber", "");
            if (reply.TryGetProperty("vendorId", out valueElement)) _usbVendorId = TryGetStringProperty(reply, "vendorId", "");
            if (reply.TryGetProperty("productId", out valueElement)) _usbProductId = TryGetStringProperty(reply, "productId", "");
            // Capacity goes through FormatNumber instead of the string reader, so a numeric
            // capacityMB is still shown.
            if (reply.TryGetProperty("capacityMB", out valueElement)) _usbCapacityMb = FormatNumber(reply, "capacityMB", "");
            UpdateUsbMetadataFields(_usbManufacturer, _usbProduct, _usbSerialNumber, _usbVendorId, _usbProductId, _usbCapacityMb);

            // Only status ok sets the detected text. Other statuses that carry a reply update the
            // fields but leave the info text unchanged.
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                UpdateUsbStickInfoText("USB-Stick erkannt.");
            }
        }

        /// <summary>
        /// Updates the Wi-Fi fields from a reply, merging new values into the cached _wifiInfo*
        /// fields.
        /// </summary>
        private void HandleWiFiInfoUiUpdate(JsonElement cfgReadAvi)
        {
            string status = TryGetStringProperty(cfgReadAvi, "status", "");
            if (string.Equals(status, "unavailable", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "not_connected", StringComparison.OrdinalIgnoreCase))
            {
                _wifiInfoStatus = "Not Connected";
                // ResetWiFiInfoState also blanks the status, so "Not Connected" is set again after
                // the reset and then shown with empty BSSID, RSSI and channel.
                ResetWiFiInfoState();
                _wifiInfoStatus = "Not Connected";
                ClearWiFiInfoFields();
                UpdateWiFiInfoFields(_wifiInfoStatus, "", "", "");
                return;
            }

            JsonElement reply;
            if (!cfgReadAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                // A reply with no object leaves both the cache and the fields unchanged.
                return;
            }

            JsonElement valueElement;
            // Only keys that are present overwrite the cache, as with the USB data; RSSI and
            // channel are formatted as numbers.
            if (reply.TryGetProperty("bssid", out valueElement)) _wifiInfoBssid = TryGetStringProperty(reply, "bssid", "");
            if (reply.TryGetProperty("rssi", out valueElement)) _wifiInfoRssi = FormatNumber(reply, "rssi", "");
            if (reply.TryGetProperty("channel", out valueElement)) _wifiInfoChannel = FormatNumber(reply, "channel", "");

            // Status ok shows Connected. Any other status keeps the status shown before, and
            // "Reading ..." appears only when no status has been set yet.
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                _wifiInfoStatus = "Connected";
            }
            else if (string.IsNullOrEmpty(_wifiInfoStatus))
            {
                _wifiInfoStatus = "Reading ...";
            }

            UpdateWiFiInfoFields(_wifiInfoStatus, _wifiInfoBssid, _wifiInfoRssi, _wifiInfoChannel);
        }

        private void HandleBufferInfoUiUpdate(JsonElement cfgReadAvi)
        {
            // Only an ok reply with an object adds a sample; anything else is dropped.
            if (!string.Equals(TryGetStringProperty(cfgReadAvi, "status", ""), "ok", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            JsonElement reply;
            if (!cfgReadAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            JsonElement maxUsedElement;
            // maxUsedBuffers is used first and usedBuffers is the fallback; without either, no
            // sample is added.
            if (!reply.TryGetProperty("maxUsedBuffers", out maxUsedElement)
                && !reply.TryGetProperty("usedBuffers", out maxUsedElement))
            {
                return;
            }

            // Both counts are read as Int32.
            int maxUsed = maxUsedElement.GetInt32();
            int totalBuffers;
            JsonElement totalBuffersElement;
            if (reply.TryGetProperty("totalBuffers", out totalBuffersElement))
            {
                totalBuffers = totalBuffersElement.GetInt32();
            }
            else
            {
                // Without totalBuffers, the used count also serves as the total. For example, 12
                // used with no total is plotted as 12 of 12.
                totalBuffers = maxUsed;
            }

            // The sample is stamped with local PC time at the moment of handling, not with a time
            // from the device.
            PanelResources.AddBufferSample(DateTime.Now, maxUsed, totalBuffers);
        }

        /// <summary>
        /// Shows the device's UTC time and, for each sync source enabled on the panel, the offset
        /// the device found for it.
        /// </summary>
        private void HandleDeviceTimeUiUpdate(JsonElement cfgReadAvi)
        {
            if (!string.Equals(TryGetStringProperty(cfgReadAvi, "status", ""), "ok", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            JsonElement reply;
            if (!cfgReadAvi.TryGetProperty("reply", out reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            // The utc string is shown as it arrives, or empty when it is absent.
            string utc = TryGetStringProperty(reply, "utc", "");
            UpdateDeviceTimeField(utc);

            string foundSntp = "";
            // The SNTP column is filled only when SNTP sync is enabled on the panel. Otherwise the
            // empty string clears the field.
            if (PanelDateTime != null && PanelDateTime.TimeSyncSntpEnabled)
            {
                JsonElement sntpOkElement;
                bool sntpAvailable = reply.TryGetProperty("sok", out sntpOkElement) && sntpOkElement.ValueKind == JsonValueKind.True;

                // A "sok" value that is anything but a literal JSON true shows "no SNTP".
                if (!sntpAvailable)
                {
                    foundSntp = "no SNTP";
                }
                else
                {
                    JsonElement sntpDiffElement;
                    if (reply.TryGetProperty("sd", out sntpDiffElement) && sntpDiffElement.ValueKind == JsonValueKind.Number)
                    {
                        // The "sd" difference is shown as a whole number of seconds in invariant
                        // culture, so -3 gives "-3 s". If sok is true but sd is missing or not a
                        // number, the field is blank.
                        foundSntp = sntpDiffElement.GetInt64().ToString(CultureInfo.InvariantCulture) + " s";
                    }
                }
            }

            string foundGps = "";
            if (PanelDateTime != null && PanelDateTime.TimeSyncGpsEnabled)
            {
                JsonElement gpsOkElement;
                bool gpsAvailable = reply.TryGetProperty("gok", out gpsOkElement) && gpsOkElement.ValueKind == JsonValueKind.True;

                // GPS follows the same rules, using "gok" and "gd" and the text "no GPS".
                if (!gpsAvailable)
                {
                    foundGps = "no GPS";
                }
                else
                {
                    JsonElement gpsDiffElement;
                    if (reply.TryGetProperty("gd", out gpsDiffElement) && gpsDiffElement.ValueKind == JsonValueKind.Number)
                    {
                        foundGps = gpsDiffElement.GetInt64().ToString(CultureInfo.InvariantCulture) + " s";
                    }
                }
            }

            // Both found fields are written on every ok reply, so turning a source off clears its
            // old value.
            UpdateFoundSntpTimeField(foundSntp);
            UpdateFoundGpsTimeField(foundGps);
        }

        /// <summary>
        /// Builds the multi-line status text. The Time line uses the timestamp passed in, formatted
        /// in invariant culture.
        /// </summary>
        private static string FormatSystemStatusDisplayText(DateTime timestamp, JsonElement cfgReadAvi)
        {
            // A missing status is shown as ok.
            string status = TryGetStringProperty(cfgReadAvi, "status", "ok");
            List<string> lines = new List<string>();
            lines.Add("Time:     " + timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

            JsonElement reply;
            if (cfgReadAvi.TryGetProperty("reply", out reply))
            {
                if (reply.ValueKind == JsonValueKind.Object)
                {
                    // Each helper is given both a short and a long property name for its value.
                    lines.Add("Status:   " + status
                        + "    GPS fix: " + FormatSystemStatusBoolean(reply, "gps", "hasGpsFix")
                        + "    IMU: " + FormatSystemStatusWakeState(reply));
                    lines.Add("Position: " + FormatSystemStatusValue(reply, "lat", "latitudeDeg") + ", "
                        + FormatSystemStatusValue(reply, "lon", "longitudeDeg"));
                    lines.Add("Fix:      " + FormatSystemStatusValue(reply, "f", "gpsFixType")
                        + "    Age: " + FormatSystemStatusAge(reply, "a", "gpsAgeMs"));
                }
                else if (reply.ValueKind != JsonValueKind.Null && reply.ValueKind != JsonValueKind.Undefined)
                {
                    // A reply that is not an object but is also not null, such as a string or an
                    // array, is printed as its raw value.
                    lines.Add("Status:   " + status);
                    lines.Add("Reply:    " + FormatJsonElementValue(reply));
                }
                else
                {
                    // A JSON null reply is treated the same as a missing reply key.
                    lines.Add("Status:   " + status);
                    lines.Add("Reply:    n/a");
                }
            }
            else
            {
                lines.Add("Status:   " + status);
                lines.Add("Reply:    n/a");
            }

            // The lines are joined with Environment.NewLine, and no newline is added after the
            // last one.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Unlike UpdateImuWakeStatusFromSystemStatus, this passes the reply object rather than the
        /// whole section, and it shows n/a when no wake text can be produced.
        /// </summary>
        private static string FormatSystemStatusWakeState(JsonElement reply)
        {
            string imuStatusText;
            return TryGetImuWakeStatusDisplayText(reply, out imuStatusText) ? imuStatusText : "n/a";
        }
    }
}
