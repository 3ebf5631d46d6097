/*
 * Supports the main form: it maps stored setting codes to display text, tracks unsaved edits in
 * configuration controls, buffers debug text for a text box, and schedules and parses polled
 * device readings. Queue methods run repeatedly and decide from per-reading timestamps and
 * awaiting flags whether a request is due. The Request methods send a JSON command and stamp the
 * time. The TryHandle methods pick matching replies out of parsed JSON and push values into the
 * panels. Analog, PT100 and IMU polls share the single COMoutString slot. Other polls call
 * SendJsonCommand directly. Setting a timestamp to DateTime.MinValue makes the next eligible queue
 * call send at once.
 */
using CyteTo.Rs232Driver;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;

namespace CyteTo
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Returns the label for the LED-signal setting. Code 0 and any unlisted value, such as 9,
        /// fall through to "USB Stick".
        /// </summary>
        private static string GetLedSignalDisplayName(int value)
        {
            switch (value)
            {
                case 1:
                    return "TCP/IP Link";
                case 2:
                    return "LED Test";
                case 0:
                default:
                    return "USB Stick";
            }
        }

        /// <summary>
        /// Returns the label for a Wi-Fi encryption code. Code 3 has no case, so it and any other
        /// unlisted value, such as -1, get "WPA2 PSK" from the default branch.
        /// </summary>
        private static string GetWiFiEncryptDisplayName(int value)
        {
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

        /// <summary>
        /// Turns a module display name into the value stored in the configuration. Null, empty or
        /// whitespace-only input gives "None", and anything else is trimmed: " B54000 " becomes
        /// "B54000".
        /// </summary>
        private static string ConvertModuleVersionDisplayNameToConfigValue(string displayName)
        {
            if (string.IsNullOrWhiteSpace(displayName))
            {
                return "None";
            }

            return displayName.Trim();
        }

        /// <summary>
        /// JSON numbers and numeric strings share one mapping: 0 gives B50001, 1 gives B54000, and
        /// 2 gives None. They differ for other values: the number 3 gives "None" through the
        /// default case, but the string "3" is returned as "3". Non-numeric text is passed through
        /// trimmed.
        /// </summary>
        private static string FormatModuleVersionDisplayText(JsonElement element)
        {
            // A number that doesn't fit in an Int32, such as 1.5, skips this switch and is handled
            // as text below.
            if (element.ValueKind == JsonValueKind.Number && element.TryGetInt32(out int numericValue))
            {
                switch (numericValue)
                {
                    case 2:
                        return "None";
                    case 1:
                        return "B54000";
                    case 0:
                        return "B50001";
                    default:
                        return "None";
                }
            }

            // An empty or whitespace result from the display-text helper is reported as "None",
            // the same value the numeric path uses for 2.
            string sourceText = GetJsonElementDisplayText(element, "None");
            if (string.IsNullOrWhiteSpace(sourceText))
            {
                return "None";
            }

            // The text is trimmed before the comparisons, so " 1 " still maps to B54000.
            sourceText = sourceText.Trim();

            if (string.Equals(sourceText, "0", StringComparison.OrdinalIgnoreCase))
            {
                return "B50001";
            }

            if (string.Equals(sourceText, "1", StringComparison.OrdinalIgnoreCase))
            {
                return "B54000";
            }

            if (string.Equals(sourceText, "2", StringComparison.OrdinalIgnoreCase))
            {
                return "None";
            }

            return sourceText;
        }

        /// <summary>
        /// Subscribes to text changes only for editable configuration text boxes.
        /// </summary>
        /// <param name="parent">Root control to scan.</param>
        private void RegisterTextBoxEvents(Control parent)
        {
            // A tracked TextBox is subscribed and not searched further, while containers are
            // searched recursively. Each call adds another subscription to the same boxes, so
            // calling it twice makes one edit run the handler twice. That only repeats the same
            // state writes.
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox tb && ShouldTrackConfigTextBox(tb))
                {
                    // Every tracked box shares one handler, so the form records that some edit
                    // happened but not which field changed.
                    tb.TextChanged += new EventHandler(ConfigurationControl_Changed);
                }
                else if (control.HasChildren)
                {
                    RegisterTextBoxEvents(control);
                }
            }
        }

        /// <summary>
        /// Marks the pending-change bar only for tracked configuration editors.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void ConfigurationControl_Changed(object sender, EventArgs e)
        {
            MarkConfigurationChanged();
        }

        /// <summary>
        /// Marks the UI as changed only when configuration tracking is active.
        /// </summary>
        private void MarkConfigurationChanged()
        {
            // While the suppression counter is above zero, edits are ignored. This lets code that
            // fills the editors itself avoid marking the form dirty. A count rather than a flag
            // allows such sections to nest.
            if (_changeTrackingSuppressionCount > 0)
            {
                return;
            }

            // Sets three pieces of UI state. RevertChanges_Click resets exactly these three.
            isChanged = true;
            WriteCFG.BackColor = Color.MistyRose;
            WriteCFG.Text = "Write config needed";
            RevertChanges.Visible = true;
        }

        /// <summary>
        /// Excludes read-only text boxes and clock fields from dirty tracking.
        /// </summary>
        /// <param name="textBox">Text box to evaluate.</param>
        /// <returns>True when the text box is a real configuration editor.</returns>
        private static bool ShouldTrackConfigTextBox(TextBox? textBox)
        {
            if (textBox == null)
            {
                return false;
            }

            if (textBox.ReadOnly)
            {
                return false;
            }

            // The names are compared ordinally and are case-sensitive, so a box named "devicetime"
            // would still be tracked.
            string name = textBox.Name;
            if (string.Equals(name, "DeviceTime", StringComparison.Ordinal)
                || string.Equals(name, "LokalUTCtime", StringComparison.Ordinal)
                || string.Equals(name, "localusertime", StringComparison.Ordinal))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscribes to checkbox-state changes for configuration widgets.
        /// </summary>
        /// <param name="parent">Root control to scan.</param>
        private void RegisterCheckBoxEvents(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                // Unlike text boxes, every CheckBox is subscribed, with no ReadOnly or name
                // filter. A CheckBox's own children are not searched.
                if (control is CheckBox checkBox)
                {
                    checkBox.CheckedChanged += new EventHandler(ConfigurationControl_Changed);
                }
                else if (control.HasChildren)
                {
                    RegisterCheckBoxEvents(control);
                }
            }
        }

        /// <summary>
        /// Reports pending local changes through the blocking message-box path.
        /// </summary>
        private void SaveChanges()
        {
            // Shows a modal notice and clears the flag. It does not reset the WriteCFG colour, its
            // text, or the revert button.
            if (isChanged)
            {
                MessageBox.Show("Es gibt Änderungen!");
                isChanged = false;
            }
        }

        /// <summary>
        /// Clears the pending-change highlight and hides the revert control.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void RevertChanges_Click(object sender, EventArgs e)
        {
            // Only the pending-change indicator is reset here. The field values stay as they are
            // and nothing is sent to the device.
            isChanged = false;
            WriteCFG.BackColor = Color.Transparent;
            WriteCFG.Text = "Write Config";
            RevertChanges.Visible = false;
        }

        /// <summary>
        /// Requests a reboot of the connected device.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void buttonreboot_Click(object sender, EventArgs e)
        {
            RequestDeviceReboot("Manual reboot requested");
        }

        private void SWUpdateAvailable_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ProcessStartInfo sInfo = new ProcessStartInfo("https://shop.example/de/Z46325.html");
            Process.Start(sInfo);
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ProcessStartInfo sInfo = new ProcessStartInfo("https://docs.google.com/document/d/DOCUMENT_ID/edit?usp=sharing");
            Process.Start(sInfo);
        }

        /// <summary>
        /// No control is touched here. The text is cleaned, written to the log file, and added
        /// under _debugOutputSync to _pendingDebugOutput. FlushPendingDebugOutput later moves it
        /// into DebugOutput.
        /// </summary>
        private void AppendDebug(string text)
        {
            string plainText = StripAnsiEscapeSequences(text);
            // A chunk made only of escape sequences becomes empty and stops here, so it reaches
            // neither the log file nor the screen buffer.
            if (string.IsNullOrEmpty(plainText))
            {
                return;
            }

            plainText = FormatEspDebugText(plainText);
            if (string.IsNullOrEmpty(plainText))
            {
                return;
            }

            // The log file receives the text before the size cap below is applied, so it keeps
            // text the pending buffer may drop.
            AppendDebugLogFile(plainText);

            lock (_debugOutputSync)
            {
                // The cap keeps the newest text. Example with a cap of 100: 90 pending plus 30 new
                // gives an overflow of 20, the first 20 characters are removed, and 70 plus 30
                // fills the buffer exactly. If the overflow is not smaller than the pending
                // length, the buffer is emptied and the new text is appended in full.
                if (_pendingDebugOutput.Length + plainText.Length > MaxPendingDebugChars)
                {
                    int overflow = _pendingDebugOutput.Length + plainText.Length - MaxPendingDebugChars;
                    if (overflow > 0 && overflow < _pendingDebugOutput.Length)
                    {
                        _pendingDebugOutput.Remove(0, overflow);
                    }
                    else
                    {
                        _pendingDebugOutput.Clear();
                    }
                }

                _pendingDebugOutput.Append(plainText);
            }
        }

        private void FlushPendingDebugOutput()
        {
            // Reading DebugOutput.Handle needs a created handle. Until one exists, the text stays
            // pending for a later call.
            if (DebugOutput == null || DebugOutput.IsDisposed || !DebugOutput.IsHandleCreated)
            {
                return;
            }

            string pendingText;
            lock (_debugOutputSync)
            {
                if (_pendingDebugOutput.Length == 0)
                {
                    return;
                }

                // The text is copied and the buffer cleared inside the lock, then the slow control
                // update runs outside it. Writers calling AppendDebug therefore wait only for this
                // copy.
                pendingText = _pendingDebugOutput.ToString();
                _pendingDebugOutput.Clear();
            }

            try
            {
                // The scroll position is read with EM_GETSCROLLPOS before appending. With
                // auto-scroll off, the same position is written back afterwards, so the reader's
                // view doesn't move.
                POINT preservedScrollPosition = new POINT();
                SendMessage(DebugOutput.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref preservedScrollPosition);

                DebugOutput.AppendText(pendingText);
                // Trimming happens before scrolling, so the caret is placed using the final text
                // length.
                TrimDebugOutputIfNeeded();

                // With auto-scroll on, the caret is moved to the end with an empty selection and
                // scrolled into view, which pins the view to the newest line.
                if (autoScroll != null && autoScroll.Checked)
                {
                    DebugOutput.SelectionStart = DebugOutput.Text.Length;
                    DebugOutput.SelectionLength = 0;
                    DebugOutput.ScrollToCaret();
                }
                else
                {
                    SendMessage(DebugOutput.Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref preservedScrollPosition);
                }
            }
            catch
            {
                // Ignore UI update exceptions when the control is being released.
            }
        }

        private void TrimDebugOutputIfNeeded()
        {
            // Removes the oldest characters by selecting them and replacing the selection with
            // nothing. Example with a cap of 100: a length of 130 removes the first 30 characters.
            if (DebugOutput.TextLength <= MaxDebugOutputChars)
            {
                return;
            }

            int removeCount = DebugOutput.TextLength - MaxDebugOutputChars;
            DebugOutput.Select(0, removeCount);
            DebugOutput.SelectedText = string.Empty;
        }

        /// <summary>
        /// Polls the analog values only while the analog chart is active.
        /// </summary>
        private void QueueAnalogReadIfNeeded()
        {
            // When the chart is inactive, the timestamp goes back to MinValue. The next call after
            // it becomes active then passes the interval check at once, because now minus MinValue
            // is huge.
            if (PanelAnalog == null || !PanelAnalog.IsChartActive)
            {
                _lastAnalogPollUtc = DateTime.MinValue;
                return;
            }

            // COMoutString acts as a one-request outgoing slot. If another request is still
            // waiting there, this poll is skipped without updating its timestamp, so it tries
            // again on the next call.
            if (!string.IsNullOrEmpty(COMoutString))
            {
                return;
            }

            DateTime now = DateTime.UtcNow;
            // Uses the same _imuPollInterval as the PT100 and IMU polls, but analog keeps its own
            // timestamp.
            if ((now - _lastAnalogPollUtc) < _imuPollInterval)
            {
                return;
            }

            COMoutString = "{\"cfgReadAvi\":{\"param\":\"Analog\"}}";
            _lastAnalogPollUtc = now;
        }

        /// <summary>
        /// Handles the analog sample reply and adds it to the analog chart.
        /// </summary>
        private void TryHandleAnalogSample(JsonElement root)
        {
            // Only a cfgReadAvi object whose param is exactly "Analog" (case-sensitive) is
            // handled, and only while the chart is active. Every other message returns unchanged.
            if (PanelAnalog == null || !PanelAnalog.IsChartActive
                || root.ValueKind != JsonValueKind.Object
                || !root.TryGetProperty("cfgReadAvi", out JsonElement cfgReadAvi)
                || cfgReadAvi.ValueKind != JsonValueKind.Object
                || !cfgReadAvi.TryGetProperty("param", out JsonElement param)
                || param.ValueKind != JsonValueKind.String
                || param.GetString() != "Analog")
            {
                return;
            }

            // All four reply fields must be present for a sample. The chart receives both the
            // host's local time and the device timestamp in microseconds.
            if (cfgReadAvi.TryGetProperty("reply", out JsonElement reply)
                && reply.ValueKind == JsonValueKind.Object
                && reply.TryGetProperty("channel1_v", out JsonElement channel1)
                && channel1.TryGetDouble(out double voltage1)
                && reply.TryGetProperty("channel2_v", out JsonElement channel2)
                && channel2.TryGetDouble(out double voltage2)
                && reply.TryGetProperty("timestamp_us", out JsonElement timestampUs)
                && timestampUs.TryGetInt64(out long deviceTimestampUs))
            {
                PanelAnalog.AddSample(DateTime.Now, deviceTimestampUs, voltage1, voltage2);
                return;
            }

            // A matching reply without a complete sample marks the chart unavailable, using the
            // reason text or "unavailable" if there is none. Example: a reason of "disabled" shows
            // "Analog: disabled".
            PanelAnalog.SetUnavailable("Analog: " + TryGetStringProperty(cfgReadAvi, "reason", "unavailable"));
        }

        /// <summary>
        /// Applies the analog module settings from the configuration read.
        /// </summary>
        private void ApplyAnalogConfiguration(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            // After trimming and upper-casing, only ON, OFF and DETECT are accepted, so " detect "
            // becomes "DETECT". Other strings leave the field unchanged.
            if (root.TryGetProperty("ads1115_en", out JsonElement adsState)
                && adsState.ValueKind == JsonValueKind.String)
            {
                string rawState = adsState.GetString();
                string selection = rawState?.Trim().ToUpperInvariant();
                if (selection == "ON" || selection == "OFF" || selection == "DETECT")
                {
                    SafeInvoke(PanelHWModules, () => PanelHWModules.I2C_ADS1115.Text = selection);
                }
            }

            // The input mode is applied only when it reads as an Int32. A missing key leaves the
            // panel's current mode.
            if (root.TryGetProperty("analog_input_mode", out JsonElement mode)
                && mode.TryGetInt32(out int inputMode))
            {
                SafeInvoke(PanelAnalog, () => PanelAnalog.InputMode = inputMode);
            }

            // Each setting is applied on its own. A missing or unconvertible key leaves only that
            // field unchanged and the others are still applied.
            ApplyAnalogNumber(root, "analog_rate_hz", value => PanelAnalog.SamplingRateHz = value);
            ApplyAnalogNumber(root, "analog_offset_1", value => PanelAnalog.Offset1 = value);
            ApplyAnalogNumber(root, "analog_slope_1", value => PanelAnalog.Slope1 = value);
            ApplyAnalogNumber(root, "analog_offset_2", value => PanelAnalog.Offset2 = value);
            ApplyAnalogNumber(root, "analog_slope_2", value => PanelAnalog.Slope2 = value);
        }

        /// <summary>
        /// The converted number is captured in the lambda handed to SafeInvoke, so the setter runs
        /// with the value read here.
        /// </summary>
        private void ApplyAnalogNumber(JsonElement root, string key, Action<double> apply)
        {
            if (root.TryGetProperty(key, out JsonElement value)
                && TryConvertJsonValueToDouble(value, out double number))
            {
                SafeInvoke(PanelAnalog, () => apply(number));
            }
        }

        /// <summary>Polls the PT100 temperature only while its chart is active.</summary>
        private void QueuePt100ReadIfNeeded()
        {
            // Works like the analog poll, with its own timestamp. It shares the COMoutString slot,
            // so when several charts are active, whichever queue call finds the slot empty first
            // sends its request.
            if (PanelPT100 == null || !PanelPT100.IsTemperatureChartActive)
            {
                _lastPt100PollUtc = DateTime.MinValue;
                return;
            }
            // A busy slot skips this poll without touching _lastPt100PollUtc, so it tries again on
            // a later call.
            if (!string.IsNullOrEmpty(COMoutString)) return;

            DateTime now = DateTime.UtcNow;
            if ((now - _lastPt100PollUtc) < _imuPollInterval) return;
            COMoutString = "{\"cfgReadAvi\":{\"param\":\"PT100\"}}";
            _lastPt100PollUtc = now;
        }

        /// <summary>Accepts only the strict PT100 reply.</summary>
        private void TryHandlePt100Sample(JsonElement root)
        {
            // Accepted only while the temperature chart is active and param is exactly "PT100".
            // Unlike the analog handler, the value kinds are checked as Number before they are
            // read.
            if (PanelPT100 == null || !PanelPT100.IsTemperatureChartActive
                || root.ValueKind != JsonValueKind.Object
                || !root.TryGetProperty("cfgReadAvi", out JsonElement envelope)
                || envelope.ValueKind != JsonValueKind.Object
                || !envelope.TryGetProperty("param", out JsonElement param)
                || param.ValueKind != JsonValueKind.String
                || param.GetString() != "PT100")
            {
                return;
            }

            if (envelope.TryGetProperty("reply", out JsonElement reply)
                && reply.ValueKind == JsonValueKind.Object
                && reply.TryGetProperty("temperature_c", out JsonElement temperatureElement)
                && temperatureElement.ValueKind == JsonValueKind.Number
                && temperatureElement.TryGetDouble(out double temperatureCelsius)
                && reply.TryGetProperty("timestamp_us", out JsonElement timestampElement)
                && timestampElement.ValueKind == JsonValueKind.Number
                && timestampElement.TryGetInt64(out long deviceTimestampUs))
            {
                PanelPT100.AddTemperatureSample(DateTime.Now, deviceTimestampUs, temperatureCelsius);
                return;
            }

            // A missing reason gives an empty string and falls to the default message. Each known
            // reason has its own message for the chart.
            string reason = TryGetStringProperty(envelope, "reason", string.Empty);
            string message;
            switch (reason)
            {
                case "disabled":
                    message = "PT100 disabled";
                    break;
                case "not_found":
                    message = "MAX31865 not found on SPI CS1";
                    break;
                case "fault":
                    // A missing or non-numeric fault code becomes 0. The X2 format pads to two hex
                    // digits: 5 shows as "RTD fault 0x05" and 200 as "RTD fault 0xC8".
                    int fault = envelope.TryGetProperty("fault", out JsonElement faultElement)
                        && faultElement.ValueKind == JsonValueKind.Number
                        && faultElement.TryGetInt32(out int faultValue)
                            ? faultValue
                            : 0;
                    message = $"RTD fault 0x{fault:X2}";
                    break;
                case "range":
                    message = "RTD value outside PT100 range";
                    break;
                case "spi_error":
                    message = "SPI communication error";
                    break;
                case "starting":
                    message = "Waiting for first measurement";
                    break;
                default:
                    message = "No valid measurement (see ESP log)";
                    break;
            }
            PanelPT100.SetTemperatureUnavailable(message);
        }

        /// <summary>
        /// Polls the IMU acceleration module only while the chart view is active.
        /// </summary>
        /// <param name="shouldReadImuAcceleration">True when the IMU chart should be refreshed.</param>
        private void QueueImuAccelerationReadIfNeeded(bool shouldReadImuAcceleration)
        {
            // When the caller says the chart needs no data, the timestamp and the awaiting flag
            // are both cleared. A stale flag would otherwise let TryHandleImuAccelerationSample
            // accept later replies as samples.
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

            DateTime now = DateTime.UtcNow;
            if ((now - _lastImuAccPollUtc) < _imuPollInterval)
            {
                return;
            }

            COMoutString = "{\"cfgReadAvi\":{\"param\":\"IMUacc\"}}";
            _lastImuAccPollUtc = now;
            // The flag lets the next acceleration reply be accepted even if its text doesn't
            // contain "IMUacc".
            _awaitingImuAccResponse = true;
        }

        /// <summary>
        /// Checks whether the receive buffer contains at least one balanced JSON object.
        /// </summary>
        /// <param name="buffer">Buffer to inspect.</param>
        /// <returns>True when a complete JSON text is available.</returns>
        private static bool HasJSONtext(string buffer)
        {
            // Counts braces without regard to quotes and returns true at the first point where
            // depth returns to zero. A '}' seen at depth 0 is ignored. So "x}{\"a\":{}}" gives
            // true, and "{\"a\":1" gives false.
            if (string.IsNullOrEmpty(buffer))
            {
                return false;
            }

            // Depth never goes below zero, because a closing brace is counted only while an object
            // is open.
            int depth = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                char c = buffer[i];
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && depth > 0)
                {
                    depth--;
                    if (depth == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Extracts complete JSON objects and returns any text after the last one separately.
        /// </summary>
        /// <param name="buffer">Buffer to inspect.</param>
        /// <param name="remainder">Unconsumed text.</param>
        /// <returns>Complete JSON object texts.</returns>
        private static List<string> ExtractJSONtexts(string buffer, out string remainder)
        {
            // Splits the buffer into top-level brace groups, counting braces even inside strings.
            // Text before and between objects is dropped. Example:
            // "junk{\"a\":1}mid{\"b\":2}{\"c\"" returns the two objects and leaves "{\"c\"" as the
            // remainder.
            List<string> texts = new List<string>();
            remainder = string.Empty;

            if (string.IsNullOrEmpty(buffer))
            {
                return texts;
            }

            // consumedUntil stays -1 if no object completes. The check below then returns the
            // whole buffer as the remainder.
            int depth = 0;
            int start = -1;
            int consumedUntil = -1;

            for (int i = 0; i < buffer.Length; i++)
            {
                char c = buffer[i];
                if (c == '{')
                {
                    if (depth == 0)
                    {
                        start = i;
                    }
                    depth++;
                }
                else if (c == '}' && depth > 0)
                {
                    depth--;
                    if (depth == 0 && start >= 0)
                    {
                        texts.Add(buffer.Substring(start, i - start + 1));
                        consumedUntil = i;
                        start = -1;
                    }
                }
            }

            // When the buffer ends exactly on a closing brace, the remainder stays empty.
            if (consumedUntil + 1 < buffer.Length)
            {
                remainder = buffer.Substring(consumedUntil + 1);
            }

            return texts;
        }

        /// <summary>
        /// Extracts only complete protocol messages and retains an unfinished one.
        /// </summary>
        /// <param name="buffer">Buffer to inspect.</param>
        /// <param name="remainder">Unfinished protocol text.</param>
        /// <returns>Complete protocol object texts.</returns>
        private static List<string> ExtractAviProtocolMessages(string buffer, out string remainder)
        {
            // Finds messages that begin either with the "@AVI:{" marker or with a bare
            // {"cfgReply-Avi": object, whichever comes first. A returned text leaves out the
            // marker. Braces inside quoted strings are not counted. Text outside messages is
            // discarded. An unfinished message is kept in the remainder from its start, marker
            // included, so the next call can scan it again once more data arrives.
            List<string> texts = new List<string>();
            remainder = string.Empty;

            if (string.IsNullOrEmpty(buffer))
            {
                return texts;
            }

            int searchStart = 0;
            int retainStart = -1;
            while (searchStart < buffer.Length)
            {
                int prefixStart = buffer.IndexOf("@AVI:{", searchStart, StringComparison.Ordinal);
                int legacyStart = buffer.IndexOf("{\"cfgReply-Avi\":", searchStart, StringComparison.Ordinal);
                int start;
                int objectStart;

                // The earlier of the two matches wins. Legacy starts are used only when no marker
                // start comes first.
                if (prefixStart >= 0 && (legacyStart < 0 || prefixStart <= legacyStart))
                {
                    start = prefixStart;
                    objectStart = prefixStart + AviProtocolPrefix.Length;
                }
                else if (legacyStart >= 0)
                {
                    start = legacyStart;
                    objectStart = legacyStart;
                }
                else
                {
                    break;
                }

                int depth = 0;
                bool inString = false;
                bool escaped = false;
                bool complete = false;

                for (int index = objectStart; index < buffer.Length; index++)
                {
                    char current = buffer[index];

                    // Inside a string, a backslash makes the next character be skipped, so \"
                    // doesn't end the string. In "a\"}" the brace is still inside the string and
                    // is not counted.
                    if (inString)
                    {
                        if (escaped)
                        {
                            escaped = false;
                        }
                        else if (current == '\\')
                        {
                            escaped = true;
                        }
                        else if (current == '"')
                        {
                            inString = false;
                        }
                        continue;
                    }

                    if (current == '"')
                    {
                        inString = true;
                    }
                    else if (current == '{')
                    {
                        depth++;
                    }
                    else if (current == '}' && depth > 0)
                    {
                        // A closing brace at depth 0 is ignored. The depth check above keeps stray
                        // braces from going negative.
                        depth--;
                        if (depth == 0)
                        {
                            // The returned substring begins at objectStart, so it holds only the
                            // JSON object. Scanning resumes just after its closing brace.
                            texts.Add(buffer.Substring(objectStart, index - objectStart + 1));
                            searchStart = index + 1;
                            complete = true;
                            break;
                        }
                    }
                }

                // The first unfinished message stops the scan. Anything after it stays in the
                // remainder and is examined on a later call.
                if (!complete)
                {
                    retainStart = start;
                    break;
                }
            }

            // The remainder is empty when every message found was complete. Trailing text with no
            // start marker is then discarded.
            if (retainStart >= 0 && retainStart < buffer.Length)
            {
                remainder = buffer.Substring(retainStart);
            }

            return texts;
        }

        /// <summary>
        /// Parses the raw acceleration reply and appends it to the IMU chart.
        /// </summary>
        /// <param name="jsonText">Raw JSON text.</param>
        /// <param name="root">Parsed root element.</param>
        private void TryHandleImuAccelerationSample(string jsonText, JsonElement root)
        {
            // Accepts a reply if a request is awaited or the text mentions "IMUacc". That second
            // test is a plain substring search over the whole text.
            if (PanelIMU == null || string.IsNullOrEmpty(jsonText))
            {
                return;
            }

            if (!_awaitingImuAccResponse && !jsonText.Contains("IMUacc"))
            {
                return;
            }

            // The wake status is updated from any cfgReadAvi block that gets here, even one that
            // turns out to hold no acceleration values.
            if (root.TryGetProperty("cfgReadAvi", out JsonElement statusRoot))
            {
                UpdateImuWakeStatusFromSystemStatus(statusRoot);
            }

            if (!TryExtractImuAccelerationRaw(root, out double rawAccX, out double rawAccY, out double rawAccZ))
            {
                return;
            }

            // The temperature is optional: a reply without it still adds a sample, with null for
            // the temperature.
            double? temperatureC = TryExtractImuTemperatureC(root, out double tempValue) ? tempValue : (double?)null;

            // The awaiting flag is cleared only after the values are extracted, so an unrelated
            // reply in between does not end the wait.
            _awaitingImuAccResponse = false;
            PanelIMU.AddRawAccelerationSample(DateTime.Now, rawAccX, rawAccY, rawAccZ, temperatureC);
        }

        /// <summary>
        /// Requests the USB-stick information.
        /// </summary>
        private void RequestUsbStickInfoRead()
        {
            if (PanelStorage == null)
            {
                return;
            }

            // The timestamp is set before sending, so the queue's interval counts from the time of
            // the request. This read goes through SendJsonCommand, not the COMoutString slot.
            _lastUsbStickInfoPollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"usbstickinfo\"}}");
        }

        /// <summary>
        /// Queues the USB-stick info read only while the USB memory tab is visible.
        /// </summary>
        private void QueueUsbStickInfoReadIfNeeded()
        {
            if (PanelStorage == null
                || !PanelStorage.Visible
                || !PanelStorage.IsUsbMemoryTabActive())
            {
                _lastUsbStickInfoPollUtc = DateTime.MinValue;
                return;
            }

            if ((DateTime.UtcNow - _lastUsbStickInfoPollUtc) < _usbStickInfoPollInterval)
            {
                return;
            }

            RequestUsbStickInfoRead();
        }

        /// <summary>
        /// Reads the runtime Wi-Fi status and the independent internet-ping status.
        /// </summary>
        private void RequestWiFiInfoRead()
        {
            if (PanelNetwork == null)
            {
                return;
            }

            _lastWiFiInfoPollUtc = DateTime.UtcNow;
            // Before asking for Wi-Fi info, the stored state and fields are cleared, so old values
            // don't stay visible while the reply is pending.
            if (PanelNetwork.IsWiFiInfoTabActive())
            {
                ResetWiFiInfoState();
                ClearWiFiInfoFields();
                SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"wifiinfo\"}}");
            }
            // The ping read is skipped while a ping test is waiting for its result.
            // QueueInternetPingReadIfNeeded polls at its own pace during that time.
            if (PanelNetwork.IsIpSettingsTabActive() && !_internetPingAwaitingResult)
            {
                SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"internet_ping\"}}");
            }
        }

        /// <summary>
        /// Reads the buffer statistics.
        /// </summary>
        private void RequestBufferInfoRead()
        {
            if (PanelResources == null)
            {
                return;
            }

            _lastBufferInfoPollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"bufferinfo\"}}");
        }

        /// <summary>
        /// Reads the CAN1 loss statistics.
        /// </summary>
        private void RequestCan1LossInfoRead()
        {
            if (PanelCAN == null)
            {
                return;
            }

            _lastCan1LossInfoPollUtc = DateTime.UtcNow;
            // The awaiting flag makes QueueCan1LossInfoReadIfNeeded hold off for at least five
            // seconds before asking again.
            _awaitingCan1LossInfoResponse = true;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"can1lossinfo\"}}");
        }

        /// <summary>
        /// Reads the device runtime clock.
        /// </summary>
        private void RequestDeviceTimeRead()
        {
            if (PanelDateTime == null)
            {
                return;
            }

            _lastDeviceTimePollUtc = DateTime.UtcNow;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"devicetime\"}}");
        }

        /// <summary>
        /// Reads the shared GNSS status from the device system status block.
        /// </summary>
        private void RequestGpsGnssSystemStatusRead()
        {
            if (PanelRS232 == null && PanelIMU == null)
            {
                return;
            }

            _lastGpsGnssStatusPollUtc = DateTime.UtcNow;
            // One systemstatus reply serves both the RS232 and IMU views. That is why either panel
            // is enough to send the request.
            _awaitingGpsGnssStatusResponse = true;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"systemstatus\"}}");
        }

        /// <summary>
        /// Sends the requested epoch seconds to the device clock.
        /// </summary>
        /// <param name="sender">Date/time panel.</param>
        /// <param name="epochSeconds">Epoch seconds to set.</param>
        private void PanelDateTime_UtcTimeSetRequested(object? sender, long epochSeconds)
        {
            // A zero or negative epoch value is ignored. A value of 12345 sends
            // {"cfgCmdAvi":{"time_set_epoch":12345}}, formatted with InvariantCulture so no
            // separators are added.
            if (epochSeconds <= 0)
            {
                return;
            }

            SendJsonCommand("{\"cfgCmdAvi\":{\"time_set_epoch\":"
                + epochSeconds.ToString(CultureInfo.InvariantCulture)
                + "}}");
            // Resetting the timestamp makes the next QueueDeviceTimeReadIfNeeded call read the
            // clock back at once, while the panel is active.
            _lastDeviceTimePollUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Sends one raw debug line supplied explicitly by the operator.
        /// </summary>
        /// <param name="sender">User RAW input panel.</param>
        /// <param name="text">Raw single-line input.</param>
        private void PanelUserRawInput_RawTextSendRequested(object? sender, string text)
        {
            // A null text is sent as an empty string.
            SendRawSerialText(text ?? string.Empty);
        }

        /// <summary>Prompts for a target file and starts saving the configuration.</summary>
        private void PanelConfiguration_SaveConfigurationRequested(object? sender, EventArgs e)
        {
            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                saveDialog.Title = "Save Configuration";
                saveDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                saveDialog.FilterIndex = 1;
                saveDialog.DefaultExt = "xml";
                saveDialog.AddExtension = true;
                saveDialog.OverwritePrompt = true;
                // The suggested file name ends in the local time as yyyyMMdd_HHmmss plus .xml. The
                // invariant culture fixes the digits whatever the user's culture is.
                saveDialog.FileName = "LorsatecConfiguration_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".xml";

                // With the form as owner, the dialog is modal to it. Cancel or closing the dialog
                // does nothing.
                if (saveDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The file name is read while the dialog still exists. The save starts inside the
                // using block before the dialog is disposed.
                BeginConfigurationSave(saveDialog.FileName);
            }
        }

        /// <summary>
        /// Prompts for a configuration file and restores it.
        /// </summary>
        /// <param name="sender">Configuration panel.</param>
        /// <param name="e">Empty event arguments.</param>
        private void PanelConfiguration_RestoreConfigurationRequested(object sender, EventArgs e)
        {
            using (OpenFileDialog openDialog = new OpenFileDialog())
            {
                openDialog.Title = "Restore Configuration";
                openDialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                openDialog.FilterIndex = 1;
                openDialog.DefaultExt = "xml";
                openDialog.CheckFileExists = true;
                openDialog.CheckPathExists = true;

                if (openDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                RestoreConfigurationFromFile(openDialog.FileName);
            }
        }

        /// <summary>Resets the device configuration after explicit user confirmation.</summary>
        private void PanelConfiguration_ResetConfigurationRequested(object? sender, EventArgs e)
        {
            // Only OK proceeds. Cancel or closing the box leaves the configuration unchanged.
            DialogResult result = MessageBox.Show(
                this,
                "All configuration will be deleted. Can't be undone",
                "Are you sure?",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning);

            if (result != DialogResult.OK)
            {
                return;
            }

            ResetConfigurationToDefaults();
        }

        /// <summary>
        /// Starts the device internet ping test.
        /// </summary>
        private void PanelNetwork_PingTestRequested(object? sender, EventArgs e)
        {
            // Sets the awaiting flag, stores the start time for the timeout check, and resets the
            // poll time, so the first result poll can go out at once.
            _internetPingAwaitingResult = true;
            _internetPingStartedUtc = DateTime.UtcNow;
            _lastInternetPingPollUtc = DateTime.MinValue;
            SendJsonCommand("{\"cfgCmdAvi\":{\"internet_ping\":true}}");
        }

        /// <summary>
        /// Requests an SFTP test upload.
        /// </summary>
        private void PanelSFTP_TestUploadRequested(object? sender, EventArgs e)
        {
            SendJsonCommand("{\"cfgCmdAvi\":{\"ftp_test_upload\":true}}");
        }

        /// <summary>
        /// Starts the USB write benchmark.
        /// </summary>
        private void PanelStorage_UsbSpeedTestStartRequested(object? sender, EventArgs e)
        {
            // The stop request and the accumulated results are cleared before starting, so a
            // previous run's data doesn't mix into this one.
            SetUsbWriteBenchmarkStopRequested(false);
            ResetUsbWriteBenchmarkAccumulation();
            SendJsonCommand("{\"cfgCmdAvi\":{\"usb_write_benchmark\":true}}");
        }

        /// <summary>
        /// Requests a stop of the USB write benchmark.
        /// </summary>
        private void PanelStorage_UsbSpeedTestStopRequested(object? sender, EventArgs e)
        {
            // Only records the stop request and sends no command here.
            SetUsbWriteBenchmarkStopRequested(true);
        }

        /// <summary>
        /// Starts the USB mass-storage diagnostic.
        /// </summary>
        private void PanelStorage_UsbMscDiagnosticStartRequested(object? sender, EventArgs e)
        {
            // Starts polling: it records the start for the timeout and resets the poll time, so
            // the first status read is due immediately.
            _usbMscDiagnosticPolling = true;
            _usbMscDiagnosticStartedUtc = DateTime.UtcNow;
            _lastUsbMscDiagnosticPollUtc = DateTime.MinValue;
            SendJsonCommand("{\"cfgCmdAvi\":{\"usb_msc_diagnostic\":true}}");
        }

        /// <summary>
        /// Polls only the active USB mass-storage diagnostic until its final status is available.
        /// </summary>
        private void QueueUsbMscDiagnosticReadIfNeeded()
        {
            if (!_usbMscDiagnosticPolling)
            {
                return;
            }

            DateTime now = DateTime.UtcNow;
            // The timeout is checked before the poll interval, so a late diagnostic ends polling
            // even if a poll would be due. A start time of MinValue turns the timeout off.
            if (_usbMscDiagnosticStartedUtc != DateTime.MinValue
                && (now - _usbMscDiagnosticStartedUtc) >= _usbMscDiagnosticTimeout)
            {
                _usbMscDiagnosticPolling = false;
                SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(
                    false,
                    "USB-Dateilesetest: Zeitüberschreitung." + Environment.NewLine
                    + "Vom ESP32 wurde innerhalb von 10 Minuten kein Endstatus empfangen."));
                return;
            }

            // Between polls, nothing is sent until _usbMscDiagnosticPollInterval has passed since
            // the last status read.
            if ((now - _lastUsbMscDiagnosticPollUtc) < _usbMscDiagnosticPollInterval)
            {
                return;
            }

            _lastUsbMscDiagnosticPollUtc = now;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"usb_msc_diagnostic\"}}");
        }

        /// <summary>Sends an accelerometer offset and gain calibration to the device.</summary>
        private void PanelIMU_CalibrationStoreRequested(object? sender, Panel_IMU.ImuCalibrationStoreRequestedEventArgs e)
        {
            // The six calibration values are copied from the event into the struct. The struct is
            // serialized inside a wrapper as the cfgWriteAvi object.
            ImuCalibrationConfigStruct calibrationConfig = new ImuCalibrationConfigStruct
            {
                imu_acc_offset_x = e.OffsetX,
                imu_acc_offset_y = e.OffsetY,
                imu_acc_offset_z = e.OffsetZ,
                imu_acc_gain_x = e.GainX,
                imu_acc_gain_y = e.GainY,
                imu_acc_gain_z = e.GainZ,
            };

            string json = JsonSerializer.Serialize(
                new ImuCalibrationConfigWrapper { cfgWriteAvi = calibrationConfig });
            // The payload is stored in _lastConfigWriteJson and _configWriteRetryCount is set to
            // zero before sending, tying this write to the shared write-retry state.
            _lastConfigWriteJson = json;
            _configWriteRetryCount = 0;
            SendJsonCommand(json);
        }

        /// <summary>
        /// Resets the GNSS status polling when the protocol selection changes.
        /// </summary>
        /// <param name="sender">RS232 panel.</param>
        /// <param name="e">Unused event arguments.</param>
        private void PanelRS232_GpsGnssProtocolSelectionChanged(object? sender, EventArgs e)
        {
            // Clears the timestamp and the awaiting flag, so the next queue call asks for GNSS
            // status for the new protocol at once.
            _lastGpsGnssStatusPollUtc = DateTime.MinValue;
            _awaitingGpsGnssStatusResponse = false;
        }

        /// <summary>
        /// Queues the live Wi-Fi status read only while that network tab is visible.
        /// </summary>
        private void QueueWiFiInfoReadIfNeeded()
        {
            // Polling continues while either the Wi-Fi info tab or the IP settings tab is active.
            // RequestWiFiInfoRead then chooses which reads to send.
            if (PanelNetwork == null
                || !PanelNetwork.Visible
                || (!PanelNetwork.IsWiFiInfoTabActive()
                    && !PanelNetwork.IsIpSettingsTabActive()))
            {
                _lastWiFiInfoPollUtc = DateTime.MinValue;
                return;
            }

            if ((DateTime.UtcNow - _lastWiFiInfoPollUtc) < _wifiInfoPollInterval)
            {
                return;
            }

            RequestWiFiInfoRead();
        }

        /// <summary>
        /// Polls the internet ping result until it arrives or times out.
        /// </summary>
        private void QueueInternetPingReadIfNeeded()
        {
            if (!_internetPingAwaitingResult)
            {
                return;
            }

            DateTime now = DateTime.UtcNow;
            // After the timeout, all ping state is reset and the panel shows "failed". A start
            // time of MinValue turns the timeout off.
            if (_internetPingStartedUtc != DateTime.MinValue
                && (now - _internetPingStartedUtc) >= _internetPingTimeout)
            {
                _internetPingAwaitingResult = false;
                _internetPingStartedUtc = DateTime.MinValue;
                _lastInternetPingPollUtc = DateTime.MinValue;
                SafeInvoke(PanelNetwork, () => PanelNetwork.SetPingTestStatus("failed"));
                return;
            }

            // Between polls, the ping result is not read again until _internetPingPollInterval has
            // passed.
            if ((now - _lastInternetPingPollUtc) < _internetPingPollInterval)
            {
                return;
            }

            _lastInternetPingPollUtc = now;
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"internet_ping\"}}");
        }

        /// <summary>
        /// Polls resource counters only while the corresponding Resources tab is visible.
        /// </summary>
        private void QueueBufferInfoReadIfNeeded()
        {
            if (PanelResources == null
                || !PanelResources.Visible
                || !PanelResources.IsInternalBufferTabActive())
            {
                _lastBufferInfoPollUtc = DateTime.MinValue;
                return;
            }

            if ((DateTime.UtcNow - _lastBufferInfoPollUtc) < _bufferInfoPollInterval)
            {
                return;
            }

            RequestBufferInfoRead();
        }

        /// <summary>
        /// Polls CAN1 loss counters only while CAN1 is visible with a valid, settled config.
        /// </summary>
        private void QueueCan1LossInfoReadIfNeeded()
        {
            // Polling also stops while no valid configuration has been read or a read is still
            // pending. Stopping clears the awaiting flag, so returning to the tab starts fresh.
            if (PanelCAN == null
                || !PanelCAN.IsCan1TabActive
                || !ConfigReadisValid
                || _configReadPending)
            {
                _lastCan1LossInfoPollUtc = DateTime.MinValue;
                _awaitingCan1LossInfoResponse = false;
                return;
            }

            DateTime now = DateTime.UtcNow;
            // While a reply is awaited, no new request is sent for five seconds from the last one.
            // The normal interval also applies. Example: awaiting for 3 s is blocked here;
            // awaiting for 6 s passes here and then faces the interval check.
            if (_awaitingCan1LossInfoResponse
                && (now - _lastCan1LossInfoPollUtc) < TimeSpan.FromSeconds(5))
            {
                return;
            }

            // Without an awaited reply, only this interval limits how often counters are
            // requested.
            if ((now - _lastCan1LossInfoPollUtc) < _can1LossInfoPollInterval)
            {
                return;
            }

            RequestCan1LossInfoRead();
        }

        /// <summary>
        /// Polls the device clock while its panel is active.
        /// </summary>
        private void QueueDeviceTimeReadIfNeeded()
        {
            if (PanelDateTime == null || !PanelDateTime.IsPanelActive)
            {
                _lastDeviceTimePollUtc = DateTime.MinValue;
                return;
            }

            if ((DateTime.UtcNow - _lastDeviceTimePollUtc) < _deviceTimePollInterval)
            {
                return;
            }

            RequestDeviceTimeRead();
        }

        /// <summary>
        /// Polls the shared GNSS status while either the RS232 or IMU GNSS view needs it.
        /// </summary>
        private void QueueGpsGnssSystemStatusReadIfNeeded()
        {
            // The RS232 view needs the data only while its panel is active and a GNSS protocol is
            // chosen. The IMU view needs it only while its acceleration chart is active.
            bool shouldPollRs232 = PanelRS232 != null
                && _isRs232PanelActive
                && PanelRS232.IsGpsGnssProtocolSelected;
            bool shouldPollImu = PanelIMU != null
                && PanelIMU.IsAccelerationChartActive;

            if (!shouldPollRs232 && !shouldPollImu)
            {
                _lastGpsGnssStatusPollUtc = DateTime.MinValue;
                _awaitingGpsGnssStatusResponse = false;
                return;
            }

            if ((DateTime.UtcNow - _lastGpsGnssStatusPollUtc) < _gpsGnssStatusPollInterval)
            {
                return;
            }

            RequestGpsGnssSystemStatusRead();
        }

        /// <summary>
        /// Applies the USB-stick information returned by the device.
        /// </summary>
        /// <param name="jsonText">Original reply text used only for targeting.</param>
        /// <param name="root">Parsed JSON document.</param>
        private void TryHandleUsbStickInfoResponse(string jsonText, JsonElement root)
        {
            // A quick text search is done first, before the structured property checks below, to
            // skip replies that clearly aren't USB-stick info.
            if (PanelStorage == null
                || string.IsNullOrEmpty(jsonText)
                || !jsonText.Contains("\"cfgReadAvi\"")
                || !jsonText.Contains("usbstickinfo"))
            {
                return;
            }

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement cfgReadAvi))
            {
                return;
            }

            if (!cfgReadAvi.TryGetProperty("param", out JsonElement param))
            {
                return;
            }

            // Unlike the analog and PT100 handlers, the param name here is compared
            // case-insensitively.
            if (!string.Equals(param.GetString(), "usbstickinfo", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            HandleUsbStickInfoUiUpdate(cfgReadAvi);
        }
    }
}
