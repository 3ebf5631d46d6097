/*
 * Saves the device configuration to an XML file, restores it from one, and turns device identity
 * fields into display text, all over JSON commands on the serial link. A save sets up a pending
 * capture and clears the serial input state. It then requests a full config read, and each JSON
 * object given to the capture method adds its settings to a sorted set until an "end":"final"
 * value arrives, at which point the file is written. A restore reads the XML, converts each
 * Setting back to a typed value and sends them all as one cfgWriteAvi command. It then starts a
 * generation-tagged fallback that re-sends the command and reboots the device if the restore is
 * still pending five seconds later. Config read requests pass through a not-before deadline, a
 * bounded quiet period after serial traffic, and a retry and reply-timeout check.
 */
using CyteTo.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Runtime.Versioning;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Collections.Concurrent;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// TryRequestFullConfigRead resets these to 0 and 1, their starting values here, whenever
        /// it starts a new read rather than a retry.
        /// </summary>
        private int _loadedCanExternalFormat;
        private int _loadedCanExternalDestination = 1;

        /// <summary>
        /// Marks the configuration stale and clears the pending flag and timestamps, so the next
        /// TryRequestFullConfigRead treats its request as a new read and not a retry. It also
        /// restarts the quiet-wait window from the next attempt. It leaves _configReadNotBeforeUtc
        /// as it is, so callers clear that themselves when needed.
        /// </summary>
        private void InvalidateConfigReadState()
        {
            ConfigReadisValid = false;
            _configReadPending = false;
            _lastConfigReadRequestUtc = DateTime.MinValue;
            _configReadQuietWaitStartedUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Returns true to postpone a request only if all four hold: no request is pending, some
        /// serial data has arrived, that data came within the quiet period, and the total wait
        /// since waitStartedUtc is still below the maximum. With lastReceiveUtc at MinValue,
        /// meaning nothing has been received, it returns false and the request goes out at once. A
        /// pending request also returns false and leaves the decision to the retry check in the
        /// caller.
        /// </summary>
        internal static bool ShouldWaitForConfigQuietPeriod(
            DateTime nowUtc,
            DateTime lastReceiveUtc,
            DateTime waitStartedUtc,
            bool requestPending)
        {
            // Once the bounded idle window has elapsed, allow a retry/request
            // to run even if unrelated device traffic continues.
            return !requestPending
                && lastReceiveUtc != DateTime.MinValue
                && nowUtc - lastReceiveUtc < _configReadQuietPeriod
                && nowUtc - waitStartedUtc < _configReadMaximumQuietWait;
        }

        /// <summary>
        /// Every gate returns early without side effects, so the method can be called again and
        /// again. Buffers are cleared and the request is sent only when all gates pass.
        /// </summary>
        private void TryRequestFullConfigRead()
        {
            if (ConfigReadisValid)
            {
                return;
            }

            DateTime nowUtc = DateTime.UtcNow;
            // The not-before deadline is checked first; while it is in the future nothing else is
            // evaluated.
            if (_configReadNotBeforeUtc != DateTime.MinValue)
            {
                if (nowUtc < _configReadNotBeforeUtc)
                {
                    return;
                }

                // Clear only this deadline after it elapses so the gate below
                // can perform its bounded idle/retry check.
                _configReadNotBeforeUtc = DateTime.MinValue;
            }

            // The start of the quiet wait is set on the first attempt after invalidation and kept
            // across calls, so the maximum quiet wait caps the total delay even when traffic never
            // stops.
            if (_configReadQuietWaitStartedUtc == DateTime.MinValue)
            {
                _configReadQuietWaitStartedUtc = nowUtc;
            }

            if (ShouldWaitForConfigQuietPeriod(
                    nowUtc,
                    _lastSerialReceiveUtc,
                    _configReadQuietWaitStartedUtc,
                    _configReadPending))
            {
                return;
            }

            // A reply that has begun to arrive is not requested again until it is overdue.
            if (_configReadPending &&
                (nowUtc - _lastConfigReadRequestUtc < _configReadRetryInterval ||
                 _lastConfigReadProgressUtc > _lastConfigReadRequestUtc && nowUtc - _lastConfigReadProgressUtc < _configReadReplyTimeout))
            {
                // Waits while either condition holds: the retry interval since the last request
                // has not yet passed, or data arrived after the request and the reply timeout
                // since that progress has not yet run out.
                return;
            }

            // Stale bytes are dropped under the port lock, and only when the port is open and not
            // being reset, so that old partial replies do not mix into the new response.
            lock (_serialPortSync)
            {
                if (!_serialResetInProgress && _serialPort != null && _serialPort.IsOpen)
                {
                    try
                    {
                        _serialPort.DiscardInBuffer();
                        _serialPort.DiscardOutBuffer();
                    }
                    catch
                    {
                        // Keep the config path responsive even if the
                        // buffers cannot be discarded right now.
                    }
                }
            }
            // Each lock is taken and released in turn, never nested, while the collected input,
            // the queued JSON messages and the debug buffer are cleared.
            lock (_serialInputSync)
            {
                COMinStringCollect = "";
            }
            lock (_receivedJsonSync)
            {
                _receivedJsonMessages.Clear();
            }
            _serialDebugBuffer.Clear();

            // Only a new read, not a retry, resets the panels, the user-edited flags and the
            // loaded CAN values. A retry keeps whatever state earlier replies have already set.
            if (!_configReadPending)
            {
                SafeInvoke(PanelPT100, () => PanelPT100.ResetConfiguration());
                SafeInvoke(PanelAnalog, () => PanelAnalog.ResetConfiguration());
                SafeInvoke(PanelHWModules.I2C_ADS1115, () => PanelHWModules.I2C_ADS1115.Text = "OFF");
                SafeInvoke(PanelHWModules.I2C_MAX31865, () => PanelHWModules.I2C_MAX31865.Text = "OFF");
                SafeInvoke(PanelHWModules.I2C_SC18IS606, () => PanelHWModules.I2C_SC18IS606.Text = "DETECT");
                _can1TerminationUserEdited = false;
                _can1BitrateUserEdited = false;
                _can1FilterUserEdited = false;
                _can1StorageFormatUserEdited = false;
                _loadedCanInternalTermination = false;
                _loadedCanInternalFormat = 0;
                _loadedCanInternalDestination = 1;
                _loadedCan1FilterEnabled = false;
                _loadedCan1FilterMode = 0;
                _loadedCan1RangeStart = 0;
                _loadedCan1RangeEnd = 536870911;
                _loadedCanExternalFormat = 0;
                _loadedCanExternalDestination = 1;
            }

            // The "saw" flags are cleared on every request, retries included, so they reflect only
            // the reply to this request.
            _configReadPending = true;
            _configReadSawCan1Format = false;
            _configReadSawCan1Destination = false;
            _configReadSawCan1Termination = false;
            _configReadSawCan1Filter = false;
            _configReadSawCan1FilterMode = false;
            _configReadSawCan1RangeStart = false;
            _configReadSawCan1RangeEnd = false;
            // The time of this request is what the retry interval check above measures against.
            _lastConfigReadRequestUtc = nowUtc;

            // Change tracking is reset through SafeInvoke, so the reset runs via the form.
            SafeInvoke(this, () => ResetChangeTrackingState());
            AppendDebug("PC configuration: requesting device settings" + Environment.NewLine);
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"all\"}}");

            if (ShowPCDebug.Checked)
            {
                AppendDebug("\n\n********** CONFIG REQUEST ********\n\n");
            }
        }

        /// <summary>
        /// Sets up the capture under its lock with an empty, ordinally sorted dictionary, then
        /// clears the read and receive state and asks for a full read. The busy indicator set here
        /// is cleared only in WriteConfigurationSaveFile's finally block, which runs after the
        /// final marker has been captured.
        /// </summary>
        private void BeginConfigurationSave(string filePath)
        {
            lock (_configurationSaveSync)
            {
                _configurationSavePending = true;
                _configurationSaveFilePath = filePath;
                // The current firmware version is taken as a fallback in case the reply carries no
                // version key.
                _configurationSaveFirmwareVersion = _deviceFirmwareVersion;
                _configurationSaveValues = new SortedDictionary<string, XElement>(StringComparer.Ordinal);
            }

            InvalidateConfigReadState();
            // With no last receive time, ShouldWaitForConfigQuietPeriod returns false. With no
            // not-before deadline either, TryRequestFullConfigRead sends the request without
            // waiting.
            _lastSerialReceiveUtc = DateTime.MinValue;
            _configReadNotBeforeUtc = DateTime.MinValue;
            COMoutString = "";
            COMinString = "";
            lock (_serialInputSync)
            {
                COMinStringCollect = "";
            }
            lock (_receivedJsonSync)
            {
                _receivedJsonMessages.Clear();
            }

            PanelConfiguration.SetSaveConfigurationBusy(true);
            SafeInvoke(COMstatus, () =>
            {
                COMstatus.Text = "Saving config...";
                COMstatus.BackColor = Color.Yellow;
            });
            TryRequestFullConfigRead();
        }

        /// <summary>
        /// Does nothing unless a save is pending. Every property that is not an end marker, command
        /// echo or metadata becomes one Setting keyed by its name. On "end":"final" it takes a
        /// snapshot and resets the capture state under the lock, then writes the file outside it.
        /// Settings in the same object as the final marker are still captured, because finalizing
        /// happens after the loop.
        /// </summary>
        private void CaptureConfigurationSaveData(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            bool finalized = false;
            string filePath = string.Empty;
            string firmwareVersion = string.Empty;
            List<XElement> settings = null;
            lock (_configurationSaveSync)
            {
                if (!_configurationSavePending)
                {
                    return;
                }

                foreach (JsonProperty property in root.EnumerateObject())
                {
                    // Only the value "final" finishes the capture; any other end value is skipped.
                    if (string.Equals(property.Name, "end", StringComparison.OrdinalIgnoreCase))
                    {
                        string responseTag = TryGetStringProperty(root, "end", string.Empty);
                        if (responseTag == "final")
                        {
                            finalized = true;
                        }

                        continue;
                    }

                    // Echoed command names are skipped so they are never stored as settings.
                    if (string.Equals(property.Name, "cfgReadAvi", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(property.Name, "cfgWriteAvi", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The firmware version updates the version recorded for the file. Hardware ID
                    // keys are dropped, so the file never carries them.
                    if (IsConfigurationMetadataProperty(property.Name))
                    {
                        if (IsFirmwareVersionProperty(property.Name))
                        {
                            _configurationSaveFirmwareVersion = GetJsonElementDisplayText(
                                property.Value,
                                _configurationSaveFirmwareVersion);
                        }

                        continue;
                    }

                    // Keys are sorted ordinally, so the file lists settings by name, and a
                    // repeated name keeps its latest value.
                    _configurationSaveValues[property.Name] = CreateConfigurationSettingElement(property);
                }

                // XElement's copy constructor detaches the written elements from the dictionary,
                // which is then replaced. A blank firmware version falls back to the device's
                // current one.
                if (finalized)
                {
                    _configurationSavePending = false;
                    filePath = _configurationSaveFilePath;
                    settings = _configurationSaveValues.Values
                        .Select(setting => new XElement(setting))
                        .ToList();
                    _configurationSaveFilePath = string.Empty;
                    if (string.IsNullOrWhiteSpace(_configurationSaveFirmwareVersion))
                    {
                        _configurationSaveFirmwareVersion = _deviceFirmwareVersion;
                    }
                    firmwareVersion = _configurationSaveFirmwareVersion;
                    _configurationSaveFirmwareVersion = string.Empty;
                    _configurationSaveValues = new SortedDictionary<string, XElement>(StringComparer.Ordinal);
                }
            }

            // The file is written outside the lock, so file I/O never holds
            // _configurationSaveSync.
            if (finalized)
            {
                WriteConfigurationSaveFile(filePath, settings ?? new List<XElement>(), firmwareVersion);
            }
        }

        /// <summary>
        /// For example, "rate": 115200 becomes &lt;Setting name="rate"
        /// type="Number"&gt;115200&lt;/Setting&gt;. Strings are stored without quotes, null becomes
        /// empty text, and booleans, objects and arrays keep their raw JSON text; true becomes type
        /// "True" with text "true".
        /// </summary>
        private static XElement CreateConfigurationSettingElement(JsonProperty property)
        {
            XElement setting = new XElement("Setting",
                new XAttribute("name", property.Name),
                new XAttribute("type", GetConfigurationSettingType(property)));

            switch (property.Value.ValueKind)
            {
                case JsonValueKind.String:
                    setting.Value = property.Value.GetString() ?? string.Empty;
                    break;
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    setting.Value = string.Empty;
                    break;
                default:
                    setting.Value = property.Value.GetRawText();
                    break;
            }

            return setting;
        }

        /// <summary>
        /// Used both when saving and when restoring, so firmware version and hardware ID keys never
        /// round-trip through a file.
        /// </summary>
        private static bool IsConfigurationMetadataProperty(string propertyName)
        {
            return IsFirmwareVersionProperty(propertyName)
                || IsHardwareIdProperty(propertyName);
        }

        private static bool IsFirmwareVersionProperty(string propertyName)
        {
            return string.Equals(propertyName, DeviceFirmwareVersionConfigKey, StringComparison.OrdinalIgnoreCase)
                || string.Equals(propertyName, DeviceFirmwareVersionLegacyConfigKey, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsHardwareIdProperty(string propertyName)
        {
            return DeviceHardwareIdConfigKeys.Any(key =>
                string.Equals(propertyName, key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The five named keys are tagged "Enumerate" whatever their JSON kind, and the restore
        /// side returns Enumerate values as strings. A saved number 3 under one of these keys
        /// therefore comes back as the string "3".
        /// </summary>
        private static string GetConfigurationSettingType(JsonProperty property)
        {
            if (string.Equals(property.Name, ModuleVersionConfigKey, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(property.Name, ConnectorBoardConfigKey, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(property.Name, LedSourceConfigKey, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(property.Name, ImuSleepConfigKey, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(property.Name, WiFiEncryptConfigKey, StringComparison.OrdinalIgnoreCase))
            {
                return "Enumerate";
            }

            return property.Value.ValueKind.ToString();
        }

        /// <summary>
        /// Blank strings, null and undefined values give the fallback; other kinds use
        /// JsonElement.ToString.
        /// </summary>
        private static string GetJsonElementDisplayText(JsonElement value, string fallback = "")
        {
            if (value.ValueKind == JsonValueKind.String)
            {
                string text = value.GetString();
                return string.IsNullOrWhiteSpace(text) ? fallback : text;
            }

            if (value.ValueKind == JsonValueKind.Null || value.ValueKind == JsonValueKind.Undefined)
            {
                return fallback;
            }

            return value.ToString();
        }

        /// <summary>
        /// The current key is tried before the legacy key. If both are blank, the stored version
        /// and the label stay unchanged.
        /// </summary>
        private void TryUpdateDeviceFirmwareVersion(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            string firmwareVersion = TryGetStringProperty(root, DeviceFirmwareVersionConfigKey, string.Empty);
            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                firmwareVersion = TryGetStringProperty(root, DeviceFirmwareVersionLegacyConfigKey, string.Empty);
            }

            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                return;
            }

            _deviceFirmwareVersion = firmwareVersion;
            SafeInvoke(PanelDevice.DeviceFW, () => PanelDevice.DeviceFW.Text = firmwareVersion);
        }

        /// <summary>
        /// The first non-blank value, in the order of DeviceHardwareIdConfigKeys, is used; a value
        /// that formats to blank changes nothing.
        /// </summary>
        private void TryUpdateDeviceHardwareId(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            string rawHardwareId = string.Empty;
            foreach (string key in DeviceHardwareIdConfigKeys)
            {
                rawHardwareId = TryGetStringProperty(root, key, string.Empty);
                if (!string.IsNullOrWhiteSpace(rawHardwareId))
                {
                    break;
                }
            }

            if (string.IsNullOrWhiteSpace(rawHardwareId))
            {
                return;
            }

            string displayText = FormatHardwareIdDisplayText(rawHardwareId);
            if (string.IsNullOrWhiteSpace(displayText))
            {
                return;
            }

            SafeInvoke(PanelDevice.hardwareID, () => PanelDevice.hardwareID.Text = displayText);
        }

        /// <summary>
        /// Keeps only letters and digits and upper-cases them, then tries each form in order:
        /// decimal, hex, this base-32 alphabet, base-36, and finally the trimmed, upper-cased
        /// original. For example, "AA:BB:CC:DD:EE:FF" normalizes to 12 hex digits and becomes a
        /// ten-character base-32 string. Because the decimal test comes first, a 12-digit string
        /// such as "001122334455" is read as decimal, not hex.
        /// </summary>
        private static string FormatHardwareIdDisplayText(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string normalized = new string(value.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
            if (string.IsNullOrWhiteSpace(normalized))
            {
                // Input made only of punctuation or spaces is returned trimmed and otherwise
                // unchanged.
                return value.Trim();
            }

            if (normalized.All(char.IsDigit) &&
                ulong.TryParse(normalized, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong decimalValue))
            {
                return FormatHardwareIdBase32(decimalValue);
            }

            // Hex is assumed only for 12 characters or input with separators. For example,
            // "ABCDEF" has neither, and since all its letters are in the base-32 alphabet it is
            // returned as is.
            if ((normalized.Length == 12 || value.Any(ch => ch == ':' || ch == '-' || ch == ' ')) &&
                normalized.All(IsHexDigit) &&
                ulong.TryParse(normalized, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong hexValue))
            {
                return FormatHardwareIdBase32(hexValue);
            }

            // An all-digit value too large for ulong fails the decimal parse and ends up here;
            // because digits are base-32 digits, it is returned as the normalized string.
            if (normalized.All(IsHardwareIdBase32Digit))
            {
                return normalized;
            }

            // Only reached when some character is outside the alphabet, meaning I, L, O or U.
            if (TryParseBase36(normalized, out ulong base36Value))
            {
                return FormatHardwareIdBase32(base36Value);
            }

            return value.Trim().ToUpperInvariant();
        }

        /// <summary>
        /// Fills ten characters from the right, so short values get leading '0's; 33 gives
        /// "0000000011". Ten base-32 digits hold 50 bits, and any higher bits of the value are
        /// dropped.
        /// </summary>
        private static string FormatHardwareIdBase32(ulong value)
        {
            // The 32 symbols omit I, L, O and U.
            const string alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
            char[] output = new char[10];
            for (int index = output.Length - 1; index >= 0; index--)
            {
                output[index] = alphabet[(int)(value % 32UL)];
                value /= 32UL;
            }
            return new string(output);
        }

        private static bool IsHexDigit(char value)
        {
            return (value >= '0' && value <= '9')
                || (value >= 'a' && value <= 'f')
                || (value >= 'A' && value <= 'F');
        }

        /// <summary>
        /// Accepts only uppercase characters from the alphabet above, which is why input is
        /// upper-cased beforehand.
        /// </summary>
        private static bool IsHardwareIdBase32Digit(char value)
        {
            return (value >= '0' && value <= '9')
                || (value >= 'A' && value <= 'H')
                || (value >= 'J' && value <= 'K')
                || (value >= 'M' && value <= 'N')
                || (value >= 'P' && value <= 'T')
                || (value >= 'V' && value <= 'Z');
        }

        /// <summary>
        /// Reads ASCII 0-9 and A-Z as base-36 digits, so "Z" gives 35 and "10" gives 36. Empty
        /// input, lowercase input or any other character returns false.
        /// </summary>
        private static bool TryParseBase36(string value, out ulong result)
        {
            result = 0;
            if (string.IsNullOrWhiteSpace(value) ||
                !value.All(ch => (ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z')))
            {
                return false;
            }

            foreach (char ch in value)
            {
                ulong digit = ch <= '9' ? (ulong)(ch - '0') : (ulong)(ch - 'A' + 10);
                // If result exceeds (MaxValue - digit) / 36, then result * 36 + digit would
                // overflow ulong, so parsing stops with false.
                if (result > (ulong.MaxValue - digit) / 36UL)
                {
                    return false;
                }
                result = (result * 36UL) + digit;
            }

            return true;
        }

        /// <summary>
        /// Any failure, such as a bad path, I/O or access, is logged and shown in a message box
        /// instead of being thrown. The save busy indicator is cleared in every case.
        /// </summary>
        private void WriteConfigurationSaveFile(
            string filePath,
            List<XElement> settings,
            string firmwareVersion)
        {
            try
            {
                // GetDirectoryName gives no directory for a bare file name, so CreateDirectory is
                // skipped and the file is written relative to the working directory.
                string directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrWhiteSpace(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The root carries format, schema and version metadata plus an ISO 8601 "o"
                // timestamp in UTC; a blank firmware version is written as "unknown".
                XDocument document = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement("LorsatecConfiguration",
                        new XAttribute("fileFormatVersion", ConfigurationFileFormatVersion),
                        new XAttribute("configSchemaVersion", ConfigurationSchemaVersion),
                        new XAttribute("exportedAtUtc", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)),
                        new XAttribute(
                            "sourceFirmwareVersion",
                            string.IsNullOrWhiteSpace(firmwareVersion) ? "unknown" : firmwareVersion),
                        new XAttribute("sourcePcAppVersion", Application.ProductVersion),
                        new XElement("Settings", settings)));

                document.Save(filePath);
                AppendDebug("Configuration saved -> " + filePath + Environment.NewLine);
            }
            catch (Exception ex)
            {
                AppendDebug("Configuration save error: " + ex.Message + Environment.NewLine);
                SafeInvoke(this, () => MessageBox.Show(
                    "Die Konfiguration konnte nicht gespeichert werden.\n\n" + ex.Message,
                    "Konfiguration speichern",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error));
            }
            finally
            {
                PanelConfiguration.SetSaveConfigurationBusy(false);
            }
        }

        /// <summary>
        /// Any exception, whether from the load, an empty file, a bad number or bad JSON, cancels
        /// the generation so its fallback does nothing, and it clears the busy indicator. On
        /// success the busy indicator stays set until CompleteConfigurationRestoreOperation clears
        /// it.
        /// </summary>
        private void RestoreConfigurationFromFile(string filePath)
        {
            PanelConfiguration.SetRestoreConfigurationBusy(true);
            int restoreGeneration = BeginConfigurationRestoreOperation();
            try
            {
                XDocument document = XDocument.Load(filePath);
                Dictionary<string, object> values = ReadConfigurationRestoreValues(document);
                // An empty result is rejected before anything is sent to the device.
                if (values.Count == 0)
                {
                    throw new InvalidDataException("Die XML-Datei enthaelt keine Konfigurationseintraege.");
                }

                // Serializes to {"cfgWriteAvi":{name:value,...}}. Cloned JsonElement values are
                // written as their JSON, and null values as null.
                Dictionary<string, object> command = new Dictionary<string, object>
                {
                    ["cfgWriteAvi"] = values
                };

                string json = JsonSerializer.Serialize(command);
                // The command is kept for the fallback to re-send, with the retry count starting
                // at zero.
                _lastConfigWriteJson = json;
                _configWriteRetryCount = 0;

                SafeInvoke(COMstatus, () =>
                {
                    COMstatus.Text = "Restoring config...";
                    COMstatus.BackColor = Color.Yellow;
                });

                SendJsonCommand(json);
                AppendDebug("Configuration restore -> " + filePath + Environment.NewLine);

                ScheduleConfigurationRestoreRebootFallback(restoreGeneration);
            }
            catch (Exception ex)
            {
                CancelConfigurationRestoreOperation();
                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;
                AppendDebug("Configuration restore error: " + ex.Message + Environment.NewLine);
                SafeInvoke(this, () => MessageBox.Show(
                    "Die Konfiguration konnte nicht geladen werden.\n\n" + ex.Message,
                    "Konfiguration wiederherstellen",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error));
                PanelConfiguration.SetRestoreConfigurationBusy(false);
            }
        }

        /// <summary>
        /// Every restore gets a higher generation number, so a fallback from an earlier restore
        /// sees a mismatch and stops.
        /// </summary>
        private int BeginConfigurationRestoreOperation()
        {
            lock (_configurationRestoreSync)
            {
                _configurationRestorePending = true;
                _configurationRestoreGeneration++;
                return _configurationRestoreGeneration;
            }
        }

        /// <summary>
        /// The generation is bumped here too, so no fallback or completion still holding the old
        /// number can match.
        /// </summary>
        private void CancelConfigurationRestoreOperation()
        {
            lock (_configurationRestoreSync)
            {
                _configurationRestorePending = false;
                _configurationRestoreGeneration++;
            }
        }

        /// <summary>
        /// Completes only when a restore is pending and its number matches. A second call for the
        /// same generation returns false and changes nothing.
        /// </summary>
        private bool CompleteConfigurationRestoreOperation(int restoreGeneration)
        {
            lock (_configurationRestoreSync)
            {
                if (!_configurationRestorePending ||
                    _configurationRestoreGeneration != restoreGeneration)
                {
                    return false;
                }

                _configurationRestorePending = false;
            }

            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            PanelConfiguration.SetRestoreConfigurationBusy(false);
            return true;
        }

        /// <summary>
        /// The generation is read under one lock and checked under another; if a new restore starts
        /// in between, the numbers differ and this returns false.
        /// </summary>
        private bool CompleteCurrentConfigurationRestoreOperation()
        {
            int restoreGeneration;
            lock (_configurationRestoreSync)
            {
                restoreGeneration = _configurationRestoreGeneration;
            }

            return CompleteConfigurationRestoreOperation(restoreGeneration);
        }

        private bool IsConfigurationRestorePending()
        {
            lock (_configurationRestoreSync)
            {
                return _configurationRestorePending;
            }
        }

        /// <summary>
        /// The fallback ends without action if the app is shutting down, the restore is no longer
        /// pending, or a newer generation has replaced it.
        /// </summary>
        private void ScheduleConfigurationRestoreRebootFallback(int restoreGeneration)
        {
            // Give the device time to confirm the write; otherwise re-send it
            // and reboot so the written configuration becomes active.
            _ = Task.Run(async () =>
            {
                await Task.Delay(5000).ConfigureAwait(false);
                if (_isShuttingDown || !IsConfigurationRestorePending())
                {
                    return;
                }

                lock (_configurationRestoreSync)
                {
                    if (_configurationRestoreGeneration != restoreGeneration)
                    {
                        return;
                    }
                }

                // Each scheduled fallback re-sends at most once, and only while the retry count is
                // below 2. The reboot is requested either way.
                if (_configWriteRetryCount < 2 && !string.IsNullOrEmpty(_lastConfigWriteJson))
                {
                    _configWriteRetryCount++;
                    AppendDebug("Configuration restore fallback: re-sending cfgWriteAvi and requesting a complete reboot" + Environment.NewLine);
                    SendJsonCommand(_lastConfigWriteJson);
                    // This leaves 250 ms between the re-sent write and the reboot command.
                    await Task.Delay(250).ConfigureAwait(false);
                }

                RequestDeviceReboot("Configuration restore: requesting device reboot so the written configuration is active.");
            });
        }

        /// <summary>
        /// Logs the message, shows the status, sends the reboot command, and then, unless the app
        /// is shutting down, calls ScheduleFullConfigReadAfterHardwareReset once
        /// _configurationRestoreReadScheduleDelay has passed.
        /// </summary>
        private void RequestDeviceReboot(string debugMessage)
        {
            AppendDebug(debugMessage + Environment.NewLine);

            SafeInvoke(COMstatus, () =>
            {
                // Turning off the visual-style background lets the yellow BackColor show.
                COMstatus.UseVisualStyleBackColor = false;
                COMstatus.Text = "Restarting...";
                COMstatus.BackColor = Color.Yellow;
            });

            SendJsonCommand("{\"cfgRebootAvi\":{\"param\":\"all\"}}");

            _ = Task.Run(async () =>
            {
                await Task.Delay(_configurationRestoreReadScheduleDelay).ConfigureAwait(false);
                if (_isShuttingDown)
                {
                    return;
                }
                ScheduleFullConfigReadAfterHardwareReset();
            });
        }

        /// <summary>
        /// Reads Root/Settings/Setting without checking the root element's name; a missing level
        /// gives an empty result. Settings with no name and metadata keys are skipped, and a
        /// repeated name keeps its last value.
        /// </summary>
        private static Dictionary<string, object> ReadConfigurationRestoreValues(XDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
            IEnumerable<XElement> settings = document.Root?.Element("Settings")?.Elements("Setting")
                ?? Enumerable.Empty<XElement>();

            foreach (XElement setting in settings)
            {
                string name = (string)setting.Attribute("name");
                if (string.IsNullOrWhiteSpace(name) || IsConfigurationMetadataProperty(name))
                {
                    continue;
                }

                string type = (string)setting.Attribute("type") ?? string.Empty;
                values[name] = ConvertConfigurationRestoreValue(type, setting.Value);
            }

            return values;
        }

        /// <summary>
        /// Maps the saved type name back to a value, for example ("Number","42") to long 42 and
        /// ("Number","1.5") to double 1.5. ("Number","abc") throws FormatException, which aborts
        /// the restore. "True" and "False" ignore the text. An unknown or empty type tries bool,
        /// then long, then double, then string, so ("", "false") gives false.
        /// </summary>
        private static object ConvertConfigurationRestoreValue(string type, string value)
        {
            string typeName = type ?? string.Empty;
            string text = value ?? string.Empty;

            if (string.Equals(typeName, "String", StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }

            if (string.Equals(typeName, "Enumerate", StringComparison.OrdinalIgnoreCase))
            {
                return text;
            }

            if (string.Equals(typeName, "True", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.Equals(typeName, "False", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (string.Equals(typeName, "Object", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(typeName, "Array", StringComparison.OrdinalIgnoreCase))
            {
                // Clone detaches the element from its JsonDocument so it stays usable for
                // serialization later. Invalid JSON throws, which aborts the restore.
                return JsonDocument.Parse(text).RootElement.Clone();
            }

            if (string.Equals(typeName, "Null", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(typeName, "Undefined", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (string.Equals(typeName, "Number", StringComparison.OrdinalIgnoreCase))
            {
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long integerValue))
                {
                    return integerValue;
                }

                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
                {
                    return doubleValue;
                }

                throw new FormatException("Ungueltiger Zahlenwert in Konfigurationsdatei: " + text);
            }

            if (bool.TryParse(text, out bool boolValue))
            {
                return boolValue;
            }

            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long inferredInteger))
            {
                return inferredInteger;
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double inferredDouble))
            {
                return inferredDouble;
            }

            return text;
        }
    }
}
