/*
 * Maps device setting codes to display labels and back, tracks user edits to configuration
 * controls, buffers and trims debug output, and drives polling of live readings from the device.
 * Edits reach MarkConfigurationChanged through handlers attached recursively by the Register
 * methods, and that method does nothing while _changeTrackingSuppressionCount is above zero. Queue
 * methods put one request into the single COMoutString slot only when that slot is empty and the
 * poll interval has elapsed, while Request methods send at once through SendJsonCommand and stamp
 * their poll time. The extractors split incoming text into whole JSON objects and keep any
 * incomplete tail for the next call, and the TryHandle methods read parsed replies and push
 * samples or unavailable reasons to the panels. Debug text is collected under _debugOutputSync by
 * AppendDebug and moved into the textbox later by FlushPendingDebugOutput.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1
    {
        // The protocol and settings UI still store/send the legacy numeric WiFi
        // encrypt value. Keep that internal value, but show readable labels.
        private static string NormalizeWiFiEncryptDisplayText(string displayName)
        {
            // Blank input falls back to WPA2 PSK, the same label that GetWiFiEncryptDisplayName
            // uses for unknown codes.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "WPA2 PSK";
            }

            // Trimmed text that parses as an integer is treated as a numeric code, so " 4 "
            // becomes "WPA/WPA2 PSK" and "3" becomes "WPA2 PSK" because 3 has no case of its own.
            string text = displayName.Trim();
            if (int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int encryptCode))
            {
                return GetWiFiEncryptDisplayName(encryptCode);
            }

            // Underscores become spaces only for matching, so "wpa_wpa2_psk" becomes "WPA WPA2
            // PSK" and is returned as "WPA/WPA2 PSK". Matching ignores case.
            string normalized = text.Replace('_', ' ');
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
            // Both the slash form and the space form are accepted for the combined modes, and both
            // map to the slash label.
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

            // Unrecognized text comes back trimmed, with its original underscores and case, and
            // not the underscore-replaced form used for matching.
            return text;
        }

        private static string ConvertConnectorBoardDisplayNameToConfigValue(string displayName)
        {
            // Blank input becomes "4.0 legacy". Any other text is passed on trimmed, with no
            // conversion back to a numeric code.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "4.0 legacy";
            }

            return displayName.Trim();
        }

        private static string FormatConnectorBoardDisplayText(JsonElement element)
        {
            // A JSON number of 1 gives "5.0 generic", and every other integer, including negatives
            // and 2, gives "4.0 legacy".
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int value))
            {
                return value == 1 ? "5.0 generic" : "4.0 legacy";
            }

            // Strings and other kinds go through GetJsonElementDisplayText with the legacy label
            // as its fallback. The text "0" or "1" then maps the same way a number does, and any
            // other text is shown trimmed as it arrived.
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

        private static string GetLedSignalDisplayName(int value)
        {
            // Only 1 and 2 have their own labels. 0, negatives and every other value show "USB
            // Stick".
            switch (value)
            {
                case 1:
                    return "TCP/IP Link";
                case 2:
                    return "LED Test";
                default:
                    return "USB Stick";
            }
        }

        private static string GetWiFiEncryptDisplayName(int value)
        {
            // There is no case for 3, so 3 and any value outside 0 to 7 fall to the default "WPA2
            // PSK". Note that 3 therefore displays the same label as an unknown code.
            switch (value)
            {
                case 0:
                    return "OPEN";
                case 1:
                    return "WEP";
                case 2:
                    return "WPA PSK";
                case 4:
                    return "WPA/WPA2 PSK";
                case 5:
                    return "WPA3 PSK";
                case 6:
                    return "WPA2/WPA3 PSK";
                case 7:
                    return "WAPI PSK";
                default:
                    return "WPA2 PSK";
            }
        }

        private static string ConvertModuleVersionDisplayNameToConfigValue(string displayName)
        {
            // Blank input becomes "None". Otherwise the trimmed label is passed on unchanged, with
            // no lookup back to a number.
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "None";
            }

            return displayName.Trim();
        }

        private static string FormatModuleVersionDisplayText(JsonElement element)
        {
            // Numeric codes map 0 to "B50001" and 1 to "B54000". 2 and every other integer show
            // "None".
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int value))
            {
                switch (value)
                {
                    case 0:
                        return "B50001";
                    case 1:
                        return "B54000";
                    case 2:
                        return "None";
                    default:
                        return "None";
                }
            }

            // String input is handled like numbers, so "0", "1" and "2" map as above, and other
            // text is shown trimmed.
            string text = GetJsonElementDisplayText(element, "None");
            if (string.IsNullOrWhiteSpace(text))
            {
                return "None";
            }

            text = text.Trim();
            if (string.Equals(text, "0", StringComparison.OrdinalIgnoreCase))
            {
                return "B50001";
            }

            if (string.Equals(text, "1", StringComparison.OrdinalIgnoreCase))
            {
                return "B54000";
            }

            if (string.Equals(text, "2", StringComparison.OrdinalIgnoreCase))
            {
                return "None";
            }

            return text;
        }

        private void RegisterTextBoxEvents(Control parent)
        {
            // Recurses into containers to reach nested TextBoxes. A TextBox that
            // ShouldTrackConfigTextBox rejects gets no handler.
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox textBox && ShouldTrackConfigTextBox(textBox))
                {
                    textBox.TextChanged += ConfigurationControl_Changed;
                }
                else if (control.HasChildren)
                {
                    // Only controls that are not tracked TextBoxes are descended into. Since a
                    // tracked TextBox takes the first branch, its own children are never visited.
                    RegisterTextBoxEvents(control);
                }
            }
        }

        private void ConfigurationControl_Changed(object sender, EventArgs e)
        {
            // Shared handler for both TextBox.TextChanged and CheckBox.CheckedChanged. Only the
            // fact that something changed matters, not which control changed.
            MarkConfigurationChanged();
        }

        private void MarkConfigurationChanged()
        {
            // While the suppression count is positive, edits are ignored entirely. Text or checks
            // set during that time neither bump the revision nor show the write prompt.
            if (_changeTrackingSuppressionCount > 0)
            {
                return;
            }

            // The revision is bumped atomically on every tracked edit, even when isChanged is
            // already true. The counter therefore distinguishes successive edits, while the flag
            // only records that at least one happened.
            Interlocked.Increment(ref _configurationEditRevision);
            isChanged = true;
            // The write button turns MistyRose with a prompt text, and the revert button appears,
            // so pending edits stay visible until the tracking state is reset elsewhere.
            WriteCFG.BackColor = Color.MistyRose;
            WriteCFG.Text = "Write config needed";
            RevertChanges.Visible = true;
        }

        private static bool ShouldTrackConfigTextBox(TextBox textBox)
        {
            // Null and read-only boxes are never tracked, because they cannot carry user edits to
            // the configuration.
            if (textBox == null)
            {
                return false;
            }

            if (textBox.ReadOnly)
            {
                return false;
            }

            // Readonly-Info-Controls niemals als Änderung zählen.
            string name = textBox.Name;
            // These three time displays are excluded by name even when they are editable, so
            // updating their contents never marks the configuration as changed.
            if (name == "DeviceTime" || name == "LokalUTCtime" || name == "localusertime")
            {
                return false;
            }

            return true;
        }

        private void RegisterCheckBoxEvents(Control parent)
        {
            // Every CheckBox found at any depth is tracked, with no filter like the one used for
            // TextBoxes.
            foreach (Control control in parent.Controls)
            {
                if (control is CheckBox checkBox)
                {
                    checkBox.CheckedChanged += ConfigurationControl_Changed;
                }
                else if (control.HasChildren)
                {
                    RegisterCheckBoxEvents(control);
                }
            }
        }

        private void SaveChanges()
        {
            // Only shows a notice and clears isChanged. Nothing is sent to the device here, and
            // the write button colour and text are left as they are.
            if (isChanged)
            {
                MessageBox.Show("Es gibt Änderungen!");
                isChanged = false;
            }
        }

        private void RevertChanges_Click(object sender, EventArgs e)
        {
            // Change tracking is reset before the device read is requested, and
            // InvalidateConfigReadState is called in between so the read starts from a cleared
            // read state.
            ResetChangeTrackingState();
            InvalidateConfigReadState();
            TryRequestFullConfigRead();
        }




        private void SWUpdateAvailable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // UseShellExecute makes the shell open the address with the default handler, since it
            // is not an executable path.
            var psi = new ProcessStartInfo
            {
                FileName = "https://shop.example/de/Z46325.html",
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The same shell-execute approach as the update link opens this document address in
            // the default handler.
            var psi = new ProcessStartInfo
            {
                FileName = "https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID/edit?usp=sharing",
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void AppendDebug(string text)
        {
            // ANSI escape sequences are stripped before formatting. Input that is empty after
            // either step is dropped and never reaches the log file or the buffer.
            string filteredText = StripAnsiEscapeSequences(text);
            if (string.IsNullOrEmpty(filteredText))
            {
                return;
            }

            filteredText = FormatEspDebugText(filteredText);
            if (string.IsNullOrEmpty(filteredText))
            {
                return;
            }

            // The log file receives every formatted chunk before buffering, so it keeps text that
            // the size cap below may later discard from the on-screen buffer.
            AppendDebugLogFile(filteredText);

            // _pendingDebugOutput is shared with FlushPendingDebugOutput, so every access happens
            // under _debugOutputSync.
            lock (_debugOutputSync)
            {
                // The oldest characters are dropped to make room. For example, with a limit of
                // 100, a 90-character buffer and 20 new characters, the overflow is 10, so the
                // first 10 buffered characters go.
                if (_pendingDebugOutput.Length + filteredText.Length > MaxPendingDebugChars)
                {
                    int overflow = (_pendingDebugOutput.Length + filteredText.Length) - MaxPendingDebugChars;
                    if (overflow > 0 && overflow < _pendingDebugOutput.Length)
                    {
                        _pendingDebugOutput.Remove(0, overflow);
                    }
                    else
                    {
                        // When the overflow is as large as the whole buffer, everything buffered
                        // is discarded. The new chunk is then appended in full even if it alone
                        // exceeds the limit.
                        _pendingDebugOutput.Clear();
                    }
                }

                _pendingDebugOutput.Append(filteredText);
            }
        }

        private void FlushPendingDebugOutput()
        {
            // Nothing is flushed until the textbox has a live window handle. Pending text simply
            // stays buffered until a later call.
            if (DebugOutput == null || DebugOutput.IsDisposed || !DebugOutput.IsHandleCreated)
            {
                return;
            }

            string textToFlush;
            // The buffer is copied and cleared under the lock, and all textbox work happens after
            // the lock is released. AppendDebug callers therefore wait only for the copy, not for
            // the UI update.
            lock (_debugOutputSync)
            {
                if (_pendingDebugOutput.Length == 0)
                {
                    return;
                }

                textToFlush = _pendingDebugOutput.ToString();
                _pendingDebugOutput.Clear();
            }

            try
            {
                POINT scrollPosition = new POINT();
                // The scroll position is captured before AppendText, which moves the caret to the
                // end. Without this, the view could not be restored when auto-scroll is off.
                SendMessage(DebugOutput.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref scrollPosition);

                DebugOutput.AppendText(textToFlush);
                // Trimming runs after the append so that the cap applies to the combined text.
                TrimDebugOutputIfNeeded();

                // With auto-scroll on, the caret goes to the end and the view follows it.
                // Otherwise the saved position is sent back so a reader's place is kept.
                if (autoScroll != null && autoScroll.Checked)
                {
                    DebugOutput.SelectionStart = DebugOutput.Text.Length;
                    DebugOutput.SelectionLength = 0;
                    DebugOutput.ScrollToCaret();
                }
                else
                {
                    SendMessage(DebugOutput.Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref scrollPosition);
                }
            }
            catch
            {
                // The debug textbox can disappear while closing the app.
            }
        }

        private void TrimDebugOutputIfNeeded()
        {
            // Oldest text is removed first. With a cap of 1000 and 1200 characters shown, the
            // first 200 characters are selected and replaced with an empty string.
            if (DebugOutput.TextLength <= MaxDebugOutputChars)
            {
                return;
            }

            int removeChars = DebugOutput.TextLength - MaxDebugOutputChars;
            DebugOutput.Select(0, removeChars);
            DebugOutput.SelectedText = string.Empty;
        }

        private void QueueAnalogReadIfNeeded()
        {
            // Polling stops while the analog chart is inactive. Resetting the timestamp to
            // DateTime.MinValue makes the next activation poll immediately.
            if (PanelAnalog == null || !PanelAnalog.IsChartActive)
            {
                _lastAnalogPollUtc = DateTime.MinValue;
                return;
            }

            // COMoutString holds at most one outgoing request. While it is occupied, this poll
            // waits for a later tick rather than overwriting another request.
            if (!string.IsNullOrEmpty(COMoutString))
            {
                return;
            }

            DateTime nowUtc = DateTime.UtcNow;
            // The IMU poll interval also paces analog polling, so both use the same rate.
            if (nowUtc - _lastAnalogPollUtc < _imuPollInterval)
            {
                return;
            }

            COMoutString = "{\"cfgReadAvi\":{\"param\":\"Analog\"}}";
            _lastAnalogPollUtc = nowUtc;
        }

        private void TryHandleAnalogSample(JsonElement root)
        {
            // Only object replies under cfgReadAvi with param "Analog" are handled, and only while
            // the chart is active. Anything else returns without touching the panel.
            if (PanelAnalog == null || !PanelAnalog.IsChartActive || root.ValueKind != JsonValueKind.Object ||
                !root.TryGetProperty("cfgReadAvi", out JsonElement response) ||
                response.ValueKind != JsonValueKind.Object ||
                !response.TryGetProperty("param", out JsonElement param) ||
                param.ValueKind != JsonValueKind.String ||
                param.GetString() != "Analog")
            {
                return;
            }

            // The framed format carries two voltages per frame in "v", with "i" as the start slot
            // (0 or 2) and "m" as the mode (0, 1 or 2). A frame missing any part or outside these
            // values falls through to the legacy format check.
            if (response.TryGetProperty("reply", out JsonElement reply) && reply.ValueKind == JsonValueKind.Object &&
                reply.TryGetProperty("v", out JsonElement voltages) && voltages.ValueKind == JsonValueKind.Array &&
                voltages.GetArrayLength() == 2 && reply.TryGetProperty("t", out JsonElement timestamp) &&
                timestamp.TryGetInt64(out long analogFrameTimestamp) &&
                reply.TryGetProperty("i", out JsonElement frameIndex) &&
                frameIndex.TryGetInt32(out int analogFrameOffset) &&
                (analogFrameOffset == 0 || analogFrameOffset == 2) &&
                reply.TryGetProperty("m", out JsonElement mode) && mode.TryGetInt32(out int analogFrameMode) &&
                (analogFrameMode == 0 || analogFrameMode == 1 || analogFrameMode == 2))
            {
                // In modes 0 and 1, only frames starting at slot 0 are valid. A slot-2 frame is
                // ignored there.
                if (analogFrameMode != 2 && analogFrameOffset != 0)
                {
                    return;
                }

                // A new timestamp or mode starts a new sample, so halves from different readings
                // are never combined.
                if (_analogFrameTimestamp != analogFrameTimestamp || _analogFrameMode != analogFrameMode)
                {
                    _analogFrameTimestamp = analogFrameTimestamp;
                    _analogFrameMode = analogFrameMode;
                    _analogFrameMask = 0;
                }

                // Values land at indices offset and offset+1, so a slot-2 frame fills indices 2
                // and 3.
                int valueIndex = analogFrameOffset;
                foreach (JsonElement voltageElement in voltages.EnumerateArray())
                {
                    if (!voltageElement.TryGetDouble(out double value) ||
                        double.IsNaN(value) || double.IsInfinity(value))
                    {
                        // A non-numeric, NaN or infinite voltage aborts the frame before its mask
                        // bits are set, so the sample cannot complete from this frame.
                        return;
                    }

                    _analogFrameValues[valueIndex++] = value;
                }

                // Slot 0 sets bits 0x03 and slot 2 sets bits 0x0C. Mode 2 needs both frames to
                // reach 0x0F and yields four values, while modes 0 and 1 complete at 0x03 with two
                // values.
                _analogFrameMask |= 0x03 << analogFrameOffset;
                int expectedFrameMask = analogFrameMode == 2 ? 0x0F : 0x03;
                if (_analogFrameMask == expectedFrameMask)
                {
                    int sampleCount = analogFrameMode == 2 ? 4 : 2;
                    double[] analogValues = new double[sampleCount];
                    Array.Copy(_analogFrameValues, analogValues, sampleCount);
                    PanelAnalog.AddSample(DateTime.Now, analogFrameTimestamp, analogValues, analogFrameMode);
                }

                return;
            }

            // The older reply shape has named channel1_v, channel2_v and timestamp_us fields and
            // always yields exactly two channels.
            if (response.TryGetProperty("reply", out JsonElement legacyReply) &&
                legacyReply.ValueKind == JsonValueKind.Object &&
                legacyReply.TryGetProperty("channel1_v", out JsonElement ch1) &&
                ch1.TryGetDouble(out double channel1Volts) &&
                legacyReply.TryGetProperty("channel2_v", out JsonElement ch2) &&
                ch2.TryGetDouble(out double channel2Volts) &&
                legacyReply.TryGetProperty("timestamp_us", out JsonElement ts) &&
                ts.TryGetInt64(out long timestampUs))
            {
                PanelAnalog.AddSample(DateTime.Now, timestampUs, channel1Volts, channel2Volts);
                return;
            }

            // Any other reply marks the chart unavailable with the device's "reason" text, or with
            // "unavailable" when no reason is sent.
            PanelAnalog.SetUnavailable("Analog: " + TryGetStringProperty(response, "reason", "unavailable"));
        }

        private void ApplyAnalogConfiguration(JsonElement root)
        {
            // Keys that are missing or have the wrong type leave the matching panel setting
            // unchanged. A partial object therefore updates only what it contains.
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            if (root.TryGetProperty("ads1115_en", out JsonElement ads1115Enable) &&
                ads1115Enable.ValueKind == JsonValueKind.String)
            {
                // The value is trimmed and upper-cased, so " detect " is shown as "DETECT". Any
                // value other than ON, OFF or DETECT is ignored.
                string ads1115Selection = ads1115Enable.GetString()?.Trim().ToUpperInvariant();
                if (ads1115Selection == "ON" || ads1115Selection == "OFF" || ads1115Selection == "DETECT")
                {
                    SafeInvoke(PanelHWModules, () => PanelHWModules.I2C_ADS1115.Text = ads1115Selection);
                }
            }

            // Mode, storage format and the four gains are read as 32-bit integers, while offsets,
            // slopes and rate go through ApplyAnalogNumber for double values.
            if (root.TryGetProperty("analog_input_mode", out JsonElement inputMode) &&
                inputMode.TryGetInt32(out int inputModeValue))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.InputMode = inputModeValue);
            }

            if (root.TryGetProperty("analog_store_format", out JsonElement storageFormat) &&
                storageFormat.TryGetInt32(out int storageFormatValue))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.StorageFormat = storageFormatValue);
            }

            if (root.TryGetProperty("analog_gain_1", out JsonElement gain1) && gain1.TryGetInt32(out int gain1Value))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.Gain1 = gain1Value);
            }

            if (root.TryGetProperty("analog_gain_2", out JsonElement gain2) && gain2.TryGetInt32(out int gain2Value))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.Gain2 = gain2Value);
            }

            if (root.TryGetProperty("analog_gain_3", out JsonElement gain3) && gain3.TryGetInt32(out int gain3Value))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.Gain3 = gain3Value);
            }

            ApplyAnalogNumber(root, "analog_offset_3", value => PanelAnalog.Offset3 = value);
            ApplyAnalogNumber(root, "analog_slope_3", value => PanelAnalog.Slope3 = value);

            if (root.TryGetProperty("analog_gain_4", out JsonElement gain4) && gain4.TryGetInt32(out int gain4Value))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.Gain4 = gain4Value);
            }

            ApplyAnalogNumber(root, "analog_offset_4", value => PanelAnalog.Offset4 = value);
            ApplyAnalogNumber(root, "analog_slope_4", value => PanelAnalog.Slope4 = value);

            ApplyAnalogNumber(root, "analog_rate_hz", value => PanelAnalog.SamplingRateHz = value);
            ApplyAnalogNumber(root, "analog_offset_1", value => PanelAnalog.Offset1 = value);
            ApplyAnalogNumber(root, "analog_slope_1", value => PanelAnalog.Slope1 = value);
            ApplyAnalogNumber(root, "analog_offset_2", value => PanelAnalog.Offset2 = value);
            ApplyAnalogNumber(root, "analog_slope_2", value => PanelAnalog.Slope2 = value);
        }

        private void ApplyAnalogNumber(JsonElement root, string key, Action<double> apply)
        {
            // TryConvertJsonValueToDouble decides which JSON forms count as numbers. The panel
            // property is then set through SafeInvoke on PanelAnalog.
            if (root.TryGetProperty(key, out JsonElement element) && TryConvertJsonValueToDouble(element, out double value))
            {
                SafeInvoke(PanelAnalog, () => apply(value));
            }
        }

        private void QueuePt100ReadIfNeeded()
        {
            // Polling is active while either the temperature chart or calibration is active.
            // Otherwise the timestamp resets so the next activation polls at once.
            if (PanelPT100 == null || (!PanelPT100.IsTemperatureChartActive && !PanelPT100.IsCalibrationActive))
            {
                _lastPt100PollUtc = DateTime.MinValue;
                return;
            }

            // Like the analog poll, this waits while another request occupies COMoutString.
            if (!string.IsNullOrEmpty(COMoutString))
            {
                return;
            }

            DateTime nowUtc = DateTime.UtcNow;
            if (nowUtc - _lastPt100PollUtc < _imuPollInterval)
            {
                return;
            }

            // Calibration and the raw chart both need resistance readings, so they request
            // PT100_R. The normal temperature chart requests PT100.
            COMoutString = PanelPT100.IsCalibrationActive || PanelPT100.UseRawChartValues
                ? "{\"cfgReadAvi\":{\"param\":\"PT100_R\"}}"
                : "{\"cfgReadAvi\":{\"param\":\"PT100\"}}";
            _lastPt100PollUtc = nowUtc;
        }

        private void TryHandlePt100Sample(JsonElement root)
        {
            // Only PT100 or PT100_R replies under cfgReadAvi are handled, and only while a
            // temperature chart or calibration view is active.
            if (PanelPT100 == null ||
                ((!PanelPT100.IsTemperatureChartActive && !PanelPT100.IsCalibrationActive) ||
                 (root.ValueKind != JsonValueKind.Object ||
                  !root.TryGetProperty("cfgReadAvi", out JsonElement response) ||
                  response.ValueKind != JsonValueKind.Object ||
                  !response.TryGetProperty("param", out JsonElement param) ||
                  param.ValueKind != JsonValueKind.String ||
                  (param.GetString() != "PT100" && param.GetString() != "PT100_R"))))
            {
                return;
            }

            bool isResistanceResponse = param.GetString() == "PT100_R";
            // Raw chart values apply only while the temperature chart itself is active. This can
            // differ from the condition used when the request was queued.
            bool useRawChartValues = PanelPT100.
                IsTemperatureChartActive && PanelPT100.UseRawChartValues;
            // Replies that no longer match the current view are dropped. A resistance reply needs
            // calibration or the raw chart, and a temperature reply needs the normal chart without
            // raw values. A reply from before the view switched is therefore ignored.
            if ((isResistanceResponse &&
                 !PanelPT100.IsCalibrationActive && !useRawChartValues) ||
                (!isResistanceResponse &&
                 (!PanelPT100.IsTemperatureChartActive ||
                  useRawChartValues)))
            {
                return;
            }

            // raw_resistance_ohms is preferred over resistance_ohms. Either one must be a JSON
            // number to continue.
            if (isResistanceResponse &&
                response.TryGetProperty("reply", out JsonElement resistanceReply) &&
                resistanceReply.ValueKind == JsonValueKind.Object &&
                (resistanceReply.TryGetProperty("raw_resistance_ohms", out JsonElement rawResistanceReading) ||
                 resistanceReply.TryGetProperty("resistance_ohms", out rawResistanceReading)) &&
                rawResistanceReading.ValueKind == JsonValueKind.Number &&
                rawResistanceReading.TryGetDouble(out double resistanceOhms))
            {
                // The timestamp is optional here and stays null when it is missing or not an
                // integer.
                long? resistanceTimestampUs =
                    resistanceReply.TryGetProperty("timestamp_us", out JsonElement resistanceTimestamp) &&
                    resistanceTimestamp.ValueKind == JsonValueKind.Number &&
                    resistanceTimestamp.TryGetInt64(out long resistanceTimestampUsValue)
                        ? resistanceTimestampUsValue
                        : (long?)null;
                // This records whether the raw field itself was present, as opposed to the plain
                // resistance_ohms fallback.
                bool hasRawResistance =
                    resistanceReply.TryGetProperty("raw_resistance_ohms", out _);

                if (useRawChartValues)
                {
                    // The raw chart needs the raw field. Firmware that only sends resistance_ohms
                    // gets an unavailable message instead of a plotted point.
                    if (!hasRawResistance)
                    {
                        PanelPT100.SetTemperatureUnavailable("Raw values unavailable in firmware");
                        return;
                    }

                    // The resistance is converted locally with the static Panel_PT100 conversion.
                    // A missing timestamp or a failed conversion is reported as out of range.
                    if (resistanceTimestampUs.HasValue &&
                        Panel_PT100.TryConvertResistanceToTemperature(
                            resistanceOhms, out double rawInterpolatedTemperature))
                    {
                        PanelPT100.AddTemperatureSample(
                            DateTime.Now, resistanceTimestampUs.Value, rawInterpolatedTemperature);
                    }
                    else
                    {
                        PanelPT100.SetTemperatureUnavailable("Resistance outside PT100 temperature range");
                    }

                    return;
                }

                // For calibration, the resistance is always passed on, but its timestamp only when
                // the raw field was present.
                PanelPT100.SetResistanceSample(
                    resistanceOhms, hasRawResistance ? resistanceTimestampUs : (long?)null);
                return;
            }

            // The corrected resistance is preferred over temperature_c and is converted to a
            // temperature locally. It needs an integer timestamp_us.
            if (!isResistanceResponse &&
                response.TryGetProperty("reply", out JsonElement reply) && reply.ValueKind == JsonValueKind.Object &&
                reply.TryGetProperty("corrected_resistance_ohms", out JsonElement correctedResistanceElement) &&
                correctedResistanceElement.ValueKind == JsonValueKind.Number &&
                correctedResistanceElement.TryGetDouble(out double correctedResistanceOhms) &&
                reply.TryGetProperty("timestamp_us", out JsonElement cpuTimestampElement) &&
                cpuTimestampElement.ValueKind == JsonValueKind.Number &&
                cpuTimestampElement.TryGetInt64(out long cpuTimestampUs))
            {
                if (Panel_PT100.TryConvertResistanceToTemperature(correctedResistanceOhms, out double interpolatedTemperature))
                {
                    PanelPT100.AddTemperatureSample(DateTime.Now, cpuTimestampUs, interpolatedTemperature);
                }
                else
                {
                    PanelPT100.SetTemperatureUnavailable("Resistance outside PT100 temperature range");
                }

                return;
            }

            // Replies without a corrected resistance may carry a ready-made temperature_c, which
            // is plotted directly.
            if (!isResistanceResponse &&
                response.TryGetProperty("reply", out reply) && reply.ValueKind == JsonValueKind.Object &&
                reply.TryGetProperty("temperature_c", out JsonElement temperatureElement) &&
                temperatureElement.ValueKind == JsonValueKind.Number &&
                temperatureElement.TryGetDouble(out double temperature) &&
                reply.TryGetProperty("timestamp_us", out JsonElement timestampElement) &&
                timestampElement.ValueKind == JsonValueKind.Number &&
                timestampElement.TryGetInt64(out long timestampUs))
            {
                PanelPT100.AddTemperatureSample(DateTime.Now, timestampUs, temperature);
                return;
            }

            // If neither format matched, the device's reason code picks a readable message. An
            // unknown or missing reason gives the generic ESP log hint.
            string reason = TryGetStringProperty(response, "reason", "");
            string unavailableReason;
            switch (reason)
            {
                case "disabled":
                    unavailableReason = "PT100 disabled";
                    break;
                case "not_found":
                    unavailableReason = "MAX31865 not found on SPI CS1";
                    break;
                case "fault":
                    // The fault code is shown as two hex digits, so 5 becomes "RTD fault 0x05". A
                    // missing or non-integer fault shows 0x00.
                    int rtdFault = response.TryGetProperty("fault", out JsonElement faultElement) &&
                        faultElement.ValueKind == JsonValueKind.Number && faultElement.TryGetInt32(out int faultValue)
                        ? faultValue : 0;
                    unavailableReason = "RTD fault 0x" + rtdFault.ToString("X2");
                    break;
                case "correction":
                    unavailableReason = "Invalid resistance correction; recalibrate";
                    break;
                case "range":
                    unavailableReason = "RTD value outside PT100 range";
                    break;
                case "spi_error":
                    unavailableReason = "SPI communication error";
                    break;
                case "starting":
                    unavailableReason = "Waiting for first measurement";
                    break;
                default:
                    unavailableReason = "No valid measurement (see ESP log)";
                    break;
            }
            PanelPT100.SetTemperatureUnavailable(unavailableReason);
        }

        private void QueueImuAccelerationReadIfNeeded(bool shouldReadImuAcceleration)
        {
            // When IMU reading is off, the poll timestamp is reset and the pending-response flag
            // is cleared, so a late reply is no longer expected.
            if (!shouldReadImuAcceleration)
            {
                _lastImuAccPollUtc = DateTime.MinValue;
                _awaitingImuAccResponse = false;
                return;
            }

            if (!string.IsNullOrEmpty(COMoutString))
            {
                return;
            }

            DateTime nowUtc = DateTime.UtcNow;
            if (nowUtc - _lastImuAccPollUtc < _imuPollInterval)
            {
                return;
            }

            // The awaiting flag lets TryHandleImuAccelerationSample accept the reply even when its
            // text lacks the IMUacc marker.
            COMoutString = "{\"cfgReadAvi\":{\"param\":\"IMUacc\"}}";
            _lastImuAccPollUtc = nowUtc;
            _awaitingImuAccResponse = true;
        }

        private static bool HasJSONtext(string buffer)
        {
            // Returns true at the first point where brace depth falls back to zero. For example
            // "}{a}" gives true, because the leading '}' is skipped while depth is zero.
            if (string.IsNullOrEmpty(buffer))
            {
                return false;
            }

            int depth = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                char c = buffer[i];

                // Braces are counted without regard to quotes. Only whether a balanced span exists
                // is reported, and nothing is extracted.
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && depth > 0)
                {
                    depth--;
                    if (depth == 0)
                    {
                        return true; // Ein balanciertes JSON-Objekt gefunden
                    }
                }
            }

            return false;
        }

        private static List<string> ExtractJSONtexts(string buffer, out string remainder)
        {
            List<string> jsonList = new List<string>();
            // The remainder is everything after the last complete object. It holds incomplete text
            // to be prepended to the next chunk of input.
            remainder = string.Empty;

            if (string.IsNullOrEmpty(buffer))
            {
                return jsonList;
            }

            int depth = 0;
            int startIndex = -1;
            int lastProcessedIndex = -1;

            for (int i = 0; i < buffer.Length; i++)
            {
                char c = buffer[i];

                if (c == '{')
                {
                    if (depth == 0)
                    {
                        // Text before an opening brace at depth zero is never captured. For
                        // example, in "{a}junk{b}" both objects are returned and "junk" is
                        // dropped.
                        startIndex = i; // Startindex für neues JSON
                    }

                    depth++;
                }
                else if (c == '}')
                {
                    // A closing brace at depth zero is ignored, so stray text cannot drive the
                    // depth negative.
                    if (depth > 0)
                    {
                        depth--;

                        if (depth == 0 && startIndex >= 0)
                        {
                            string json = buffer.Substring(startIndex, i - startIndex + 1);
                            jsonList.Add(json);
                            lastProcessedIndex = i;
                            startIndex = -1;
                        }
                    }
                }
            }

            // Rest ist der unvollständige Teil im Puffer
            if (lastProcessedIndex + 1 < buffer.Length)
            {
                remainder = buffer.Substring(lastProcessedIndex + 1);
            }

            return jsonList;
        }

        private static List<string> ExtractAviProtocolMessages(string buffer, out string remainder)
        {
            List<string> messages = new List<string>();
            remainder = string.Empty;

            if (string.IsNullOrEmpty(buffer))
            {
                return messages;
            }

            int searchIndex = 0;
            int unresolvedStartIndex = -1;

            while (searchIndex < buffer.Length)
            {
                // Both marker forms are searched from the same position, and the earlier one wins.
                // When both sit at the same index, the announced form is chosen.
                int announcedIndex = buffer.IndexOf("@AVI:{", searchIndex, StringComparison.Ordinal);
                int plainIndex = buffer.IndexOf("{\"cfgReply-Avi\":", searchIndex, StringComparison.Ordinal);
                int startIndex;
                int jsonStartIndex;
                if (announcedIndex >= 0 && (plainIndex < 0 || announcedIndex <= plainIndex))
                {
                    startIndex = announcedIndex;
                    // For announced messages, the captured JSON starts after AviProtocolPrefix, so
                    // the prefix itself is not part of the returned text.
                    jsonStartIndex = announcedIndex + AviProtocolPrefix.Length;
                }
                else if (plainIndex >= 0)
                {
                    startIndex = plainIndex;
                    jsonStartIndex = plainIndex;
                }
                else
                {
                    break;
                }

                int depth = 0;
                bool inString = false;
                bool isEscaped = false;
                bool startsNextMessage = false;
                bool foundComplete = false;

                for (int i = jsonStartIndex; i < buffer.Length; i++)
                {
                    // A new announced marker at the start of a line abandons the current
                    // unfinished message. Scanning restarts at the marker, and the truncated text
                    // is dropped.
                    if (i > jsonStartIndex && buffer[i - 1] == '\n' &&
                        string.CompareOrdinal(buffer, i, "@AVI:{", 0, AviProtocolPrefix.Length + 1) == 0)
                    {
                        searchIndex = i;
                        startsNextMessage = true;
                        break;
                    }

                    char c = buffer[i];
                    // Inside a quoted string, braces are ignored and only an unescaped quote ends
                    // the string, so a '}' within a value cannot close the object early.
                    if (inString)
                    {
                        if (isEscaped)
                        {
                            isEscaped = false;
                        }
                        else if (c == '\\')
                        {
                            isEscaped = true;
                        }
                        else if (c == '"')
                        {
                            inString = false;
                        }

                        continue;
                    }

                    if (c == '"')
                    {
                        inString = true;
                    }
                    else if (c == '{')
                    {
                        depth++;
                    }
                    else if (c == '}' && depth > 0)
                    {
                        depth--;
                        if (depth == 0)
                        {
                            // The message runs from jsonStartIndex to the matching brace, and the
                            // search continues right after it.
                            messages.Add(buffer.Substring(jsonStartIndex, i - jsonStartIndex + 1));
                            searchIndex = i + 1;
                            foundComplete = true;
                            break;
                        }
                    }
                }

                // A message still open at the end of the buffer stops the scan. Its start,
                // including any prefix, becomes the remainder, so the next call finds it again.
                if (!startsNextMessage && !foundComplete)
                {
                    unresolvedStartIndex = startIndex;
                    break;
                }
            }

            if (unresolvedStartIndex >= 0 && unresolvedStartIndex < buffer.Length)
            {
                remainder = buffer.Substring(unresolvedStartIndex);
            }
            else
            {
                // With nothing left open, the buffer tail is kept only if it matches the start of
                // a marker. For example, a buffer ending in "@AV" keeps "@AV", so a marker split
                // across two chunks is not lost.
                string[] prefixes = { "@AVI:{", "{\"cfgReply-Avi\":" };
                for (int prefixIndex = 0; prefixIndex < prefixes.Length; prefixIndex++)
                {
                    string prefix = prefixes[prefixIndex];
                    int maxPrefixLength = Math.Min(prefix.Length - 1, buffer.Length);
                    // Lengths are tried from longest to shortest, and only lengths longer than the
                    // current remainder are tried. The second marker therefore replaces the first
                    // match only with a longer one.
                    for (int prefixLength = maxPrefixLength; prefixLength > remainder.Length; prefixLength--)
                    {
                        if (buffer.EndsWith(prefix.Substring(0, prefixLength), StringComparison.Ordinal))
                        {
                            remainder = buffer.Substring(buffer.Length - prefixLength);
                            break;
                        }
                    }
                }
            }

            return messages;
        }

        private void TryHandleImuAccelerationSample(string jsonText, JsonElement root)
        {
            // The handler runs only for a pending IMUacc request or for text that names IMUacc.
            // Other replies pass through untouched.
            if (PanelIMU == null || string.IsNullOrEmpty(jsonText))
            {
                return;
            }

            if (!_awaitingImuAccResponse && !jsonText.Contains("IMUacc"))
            {
                return;
            }

            // The wake status is refreshed from any cfgReadAvi content before the acceleration
            // check, even when no acceleration values are present.
            if (root.TryGetProperty("cfgReadAvi", out JsonElement readAviElement))
            {
                UpdateImuWakeStatusFromSystemStatus(readAviElement);
            }

            if (!TryExtractImuAccelerationRaw(root, out double rawMagnitude, out double rawLowG, out double rawHighG))
            {
                return;
            }

            // Temperature is optional. The pending flag is cleared only once a valid acceleration
            // sample has been extracted.
            double? temperatureC = TryExtractImuTemperatureC(root, out double temperature) ? temperature : (double?)null;
            _awaitingImuAccResponse = false;
            PanelIMU.AddRawAccelerationSample(DateTime.Now, rawMagnitude, rawLowG, rawHighG, temperatureC);
        }

        private void RequestUsbStickInfoRead()
        {
            if (PanelStorage == null)
            {
                return;
            }

            // The poll time is stamped before sending, so the interval is measured from the
            // request and not from the reply.
            _lastUsbStickInfoPollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"usbstickinfo\"}}");
        }

        private void QueueUsbStickInfoReadIfNeeded()
        {
            // USB info is polled only while the storage panel is visible and its USB memory tab is
            // active. Resetting to DateTime.MinValue makes the first poll after returning
            // immediate.
            if (PanelStorage == null || !PanelStorage.Visible || !PanelStorage.IsUsbMemoryTabActive())
            {
                _lastUsbStickInfoPollUtc = DateTime.MinValue;
                return;
            }

            if (DateTime.UtcNow - _lastUsbStickInfoPollUtc < _usbStickInfoPollInterval)
            {
                return;
            }

            RequestUsbStickInfoRead();
        }

        private void RequestWiFiInfoRead()
        {
            if (PanelNetwork == null)
            {
                return;
            }

            _lastWiFiInfoPollUtc = DateTime.UtcNow;
            // The WiFi fields and state are cleared before the request, so values from an earlier
            // read are not shown while the new reply is pending.
            if (PanelNetwork.IsWiFiInfoTabActive())
            {
                ResetWiFiInfoState();
                ClearWiFiInfoFields();
                SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"wifiinfo\"}}");
            }

            // A new ping is requested only while the IP settings tab is active and no earlier ping
            // result is still awaited.
            if (PanelNetwork.IsIpSettingsTabActive() && !_internetPingAwaitingResult)
            {
                SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"internet_ping\"}}");
            }
        }

        private void RequestBufferInfoRead()
        {
            if (PanelResources == null)
            {
                return;
            }

            _lastBufferInfoPollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"bufferinfo\"}}");
        }

        private void RequestCan1LossInfoRead()
        {
            if (PanelCAN == null)
            {
                return;
            }

            _lastCan1LossInfoPollUtc = DateTime.UtcNow;
            // The awaiting flag is set alongside the poll time, before the command is sent.
            _awaitingCan1LossInfoResponse = true;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"can1lossinfo\"}}");
        }

        private void RequestDeviceTimeRead()
        {
            if (PanelDateTime == null)
            {
                return;
            }

            _lastDeviceTimePollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"devicetime\"}}");
        }

        private void RequestGpsGnssSystemStatusRead()
        {
            // System status is requested when either the RS232 or the IMU panel exists, and the
            // awaiting flag records that a reply is expected.
            if (PanelRS232 == null && PanelIMU == null)
            {
                return;
            }

            _lastGpsGnssStatusPollUtc = DateTime.UtcNow;
            _awaitingGpsGnssStatusResponse = true;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"systemstatus\"}}");
        }
    }
}
