/*
 * Reads CAN channel settings from device configuration JSON into cached fields, shows them on the
 * CAN and hardware panels, turns panel values back into settings for a write, and rebuilds the
 * navigation tree for the selected function profile. A configuration read starts with
 * ResetCanConfigurationRead, which bumps a revision counter and clears every cached value. Reply
 * objects then go to ApplyCan1Configuration and ApplyCan2Configuration, and
 * CompleteCanConfigurationRead decides whether every required field arrived. User edits are
 * recorded per channel, through flags for CAN1 and the _can2EditedControls collection for CAN2,
 * and every apply step skips controls the user has changed, so a device reply never overwrites an
 * edit. The write helpers take the panel value for a control the user touched and the loaded
 * device value otherwise.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using System.IO.Ports;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ProgressBar;
using System.Net.NetworkInformation;
using System.IO;




namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns the panel's CAN2 protocol only after a user edit. Otherwise it returns the value
        /// read from the device, which stays null when the device never reported it, so an unknown
        /// protocol is passed on as null rather than taken from an unset combo box.
        /// </summary>
        private int? GetCan2ProtocolForWrite()
        {
            return _can2ProtocolUserEdited ? PanelCAN!.Can2Protocol : _loadedCanExternalProtocol;
        }

        /// <summary>
        /// The protocol combo box is enabled only once a valid can0_protocol was read, and a user
        /// edit always wins over the loaded value. With no loaded value the selection is cleared to
        /// index -1 instead of keeping an old entry.
        /// </summary>
        private void ApplyLoadedCan2ProtocolToPanel()
        {
            if (PanelCAN is null) return;
            PanelCAN.CAN_2_prot.Enabled = _configReadSawCan2Protocol;
            if (_can2ProtocolUserEdited) return;
            if (_loadedCanExternalProtocol is int protocol) PanelCAN.Can2Protocol = protocol;
            else PanelCAN.CAN_2_prot.SelectedIndex = -1;
        }

        /// <summary>
        /// Accepts can0_protocol only when TryGetInt32Property yields 0 or 1; any other value is
        /// logged with its raw JSON text and returns false. An absent or rejected value leaves the
        /// previously loaded protocol and its saw-flag untouched, so a later reply in the same read
        /// can still supply it.
        /// </summary>
        private bool ApplyCan2ProtocolConfiguration(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("can0_protocol", out var protocolProperty))
            {
                return false;
            }
            if (!TryGetInt32Property(root, "can0_protocol", out int protocolId) || protocolId < 0 || protocolId > 1)
            {
                AppendDebug($"PC CAN2 read: invalid can0_protocol={protocolProperty}{Environment.NewLine}");
                return false;
            }
            // The flag is set before the panel update so that ApplyLoadedCan2ProtocolToPanel
            // enables the combo box in the same pass.
            _configReadSawCan2Protocol = true;
            _loadedCanExternalProtocol = protocolId;
            SafeInvoke(this, ApplyLoadedCan2ProtocolToPanel);
            AppendDebug($"PC CAN2 read: can0_protocol={protocolId}{Environment.NewLine}");
            return true;
        }
        /// <summary>
        /// Recording the edit keeps ApplyLoadedCan1SettingsToPanel from replacing the filter mode
        /// and range boxes with device values until the next ResetCanConfigurationRead.
        /// </summary>
        private void PanelCAN_Can1FilterEdited(object? sender, EventArgs e)
        {
            _can1FilterUserEdited = true;
            MarkConfigurationChanged();
        }

        /// <summary>
        /// A present twai_speed key first clears the cached bitrate, so a non-number, a value
        /// outside uint or zero leaves it null, and GetMissingCanConfigurationFields then reports
        /// twai_speed. A valid value is shown with dot grouping: 500000 becomes "500,000" under the
        /// invariant culture and then "500.000".
        /// </summary>
        private void ApplyCan1BitrateConfiguration(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("twai_speed", out var speedNode)) return;
            _loadedCan1Bitrate = null;
            if (speedNode.ValueKind != JsonValueKind.Number || !speedNode.TryGetUInt32(out uint speed) || speed == 0) return;
            _loadedCan1Bitrate = speed;
            string text = speed.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
            // The edit flag is checked inside the UI callback, so an edit made before the callback
            // runs is still respected.
            SafeInvoke(this, () => { if (!_can1BitrateUserEdited) PanelCAN.CAN_1_Baud.Text = text; });
        }

        private void PanelCAN_Can1BitrateEdited(object? sender, EventArgs e)
        {
            _can1BitrateUserEdited = true;
            MarkConfigurationChanged();
        }

        private void PanelCAN_Can1StorageFormatEdited(object? sender, EventArgs e)
        {
            _can1StorageFormatUserEdited = true;
            MarkConfigurationChanged();
        }

        /// <summary>
        /// Rebuilds the bitrate by stripping both dots and commas, so "500.000" and "500,000" both
        /// parse to 500000. Anything not in the fixed list, such as "33.333", throws, and the
        /// caller gets no settings at all. Termination counts as on only when the text is "120 Ohm"
        /// ignoring case, so empty or any other text means off.
        /// </summary>
        private HugGeneralSettings GetHugGeneralConfiguration()
        {
            uint[] validBitrates = [25000, 50000, 100000, 125000, 250000, 500000, 1000000];
            if (!uint.TryParse(PanelCAN!.CAN_1_Baud.Text.Replace(".", "").Replace(",", ""), out uint bitrate)
                || Array.IndexOf(validBitrates, bitrate) < 0)
            {
                throw new InvalidOperationException("Unsupported CAN-Bus(1) baud rate.");
            }
            return new HugGeneralSettings
            {
                FolderName = PanelStorage!.folder_name.Text.Trim(),
                Can1Bitrate = bitrate,
                Can1Termination = string.Equals(PanelCAN.CAN_1_Termination.Text, "120 Ohm", StringComparison.OrdinalIgnoreCase)
            };
        }

        /// <summary>
        /// Null fields leave their controls as they are. Setting a value also marks the control as
        /// user-edited, so a later device configuration read does not overwrite the applied
        /// setting. The bitrate uses the same dot-grouped format that GetHugGeneralConfiguration
        /// parses back.
        /// </summary>
        private void ApplyHugGeneralConfiguration(HugGeneralSettings settings)
        {
            if (settings.FolderName is not null) PanelStorage!.folder_name.Text = settings.FolderName;
            if (settings.Can1Bitrate is uint bitrate)
            {
                _can1BitrateUserEdited = true;
                PanelCAN!.CAN_1_Baud.Text = bitrate.ToString("N0", CultureInfo.InvariantCulture).Replace(",", ".");
            }
            if (settings.Can1Termination is bool termination)
            {
                _can1TerminationUserEdited = true;
                PanelCAN!.CAN_1_Termination.Text = termination
                    ? "120 Ohm"
                    : "OFF";
            }
        }

        private void PanelCAN_Can1TerminationEdited(object? sender, EventArgs e)
        {
            _can1TerminationUserEdited = true;
            MarkConfigurationChanged();
        }

        /// <summary>
        /// Every block needs both an unset user-edit flag and a saw-flag from the current read, so
        /// fields the device did not report keep their current text.
        /// </summary>
        private void ApplyLoadedCan1SettingsToPanel()
        {
            if (PanelCAN is null) return;
            if (!_can1TerminationUserEdited && _configReadSawCan1Termination)
            {
                PanelCAN.CAN_1_Termination.Text = _loadedCanInternalTermination ? "120 Ohm" : "OFF";
            }
            // The storage format entry combines two device fields, so it is shown only when both
            // can1_format and log_can_int_dest were valid.
            if (!_can1StorageFormatUserEdited && _configReadSawCan1Format && _configReadSawCan1Destination)
            {
                string formatValue = GetCanStorageFormatDisplayName(_loadedCanInternalFormat, _loadedCanInternalDestination);
                int index = PanelCAN.CAN_1_format.FindStringExact(formatValue);
                if (index >= 0)
                {
                    PanelCAN.CAN_1_format.SelectedIndex = index;
                }
                // Show the device value even when this firmware does not also offer it as an editable item.
                PanelCAN.CAN_1_format.Text = formatValue;
            }
            if (!_can1FilterUserEdited && _configReadSawCan1Filter)
            {
                // Mode 2 shows "ID to File (HUG)", mode 1 shows "Range", and 0 or any other value
                // shows "OFF".
                PanelCAN.CAN1_Filter.Text = _loadedCan1FilterMode == 2
                    ? "ID to File (HUG)"
                    : _loadedCan1FilterMode == 1
                        ? "Range"
                        : "OFF";
                // The range boxes sit inside the filter block and follow its edit flag. IDs are
                // written as eight hex digits, so 0x7FF appears as "000007FF".
                if (_configReadSawCan1RangeStart) PanelCAN.CAN1_RangeStart.Text = _loadedCan1RangeStart.ToString("X8", CultureInfo.InvariantCulture);
                if (_configReadSawCan1RangeEnd) PanelCAN.CAN1_RangeEnd.Text = _loadedCan1RangeEnd.ToString("X8", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Can run for several partial replies within one read. Each key is handled only when
        /// present, and values from earlier replies survive when a key is absent. An invalid value
        /// clears the matching saw-flag, which makes GetMissingCanConfigurationFields list that
        /// key.
        /// </summary>
        private void ApplyCan1Configuration(JsonElement root)
        {
            if (root.TryGetProperty("can_int_en", out _))
            {
                // A present can_int_en that is not a boolean sets the cache to null, which counts
                // as missing, and leaves the hardware check box unchanged.
                _loadedCan1Enabled = TryGetBooleanProperty(root, "can_int_en", out bool can1Enabled)
                    ? can1Enabled
                    : null;
                if (_loadedCan1Enabled is bool enabled)
                {
                    SafeInvoke(this, () => PanelHWModules!.checkBox1.Checked = enabled);
                }
            }

            // The flag is cleared whenever the key is present, so an invalid value in this reply
            // cancels a valid one seen earlier.
            if (root.TryGetProperty("can_int_term", out _))
            {
                _configReadSawCan1Termination = false;
            }
            if (TryGetBooleanProperty(root, "can_int_term", out bool can1Termination))
            {
                _loadedCanInternalTermination = can1Termination;
                _configReadSawCan1Termination = true;
            }

            ApplyCan1BitrateConfiguration(root);

            bool hasCan1Format = root.TryGetProperty("can1_format", out _);
            bool hasCan1Destination = root.TryGetProperty("log_can_int_dest", out _);
            // Format must be 0 to 4 and destination 0 or 1. A rejected value clears its saw-flag
            // but keeps the earlier cached number, which is then not shown because the flag is
            // false.
            if (hasCan1Format)
            {
                _configReadSawCan1Format = TryGetInt32Property(root, "can1_format", out int canInternalFormat)
                    && canInternalFormat >= 0 && canInternalFormat <= 4;
                if (_configReadSawCan1Format) _loadedCanInternalFormat = canInternalFormat;
            }
            if (hasCan1Destination)
            {
                _configReadSawCan1Destination = TryGetInt32Property(root, "log_can_int_dest", out int canInternalDestination)
                    && canInternalDestination >= 0 && canInternalDestination <= 1;
                if (_configReadSawCan1Destination) _loadedCanInternalDestination = canInternalDestination;
            }
            if (root.TryGetProperty("can1_filter_en", out _))
            {
                _configReadSawCan1Filter = false;
            }
            // On its own, can1_filter_en maps true to mode 1 (Range) and false to mode 0, but only
            // while no explicit can1_filter_mode has been read. This way an earlier mode of 2 is
            // not reduced to 1 by a later boolean.
            if (TryGetBooleanProperty(root, "can1_filter_en", out bool can1FilterEnabled))
            {
                _loadedCan1FilterEnabled = can1FilterEnabled;
                if (!_configReadSawCan1FilterMode)
                {
                    _loadedCan1FilterMode = can1FilterEnabled ? 1 : 0;
                }
                _configReadSawCan1Filter = true;
            }
            // can1_filter_mode is read after the boolean, so when both arrive in one reply the
            // explicit mode 0 to 2 wins. It also counts as seeing the filter even without
            // can1_filter_en.
            if (root.TryGetProperty("can1_filter_mode", out var can1FilterMode)
                && can1FilterMode.ValueKind == JsonValueKind.Number
                && can1FilterMode.TryGetInt32(out int filterMode)
                && filterMode >= 0
                && filterMode <= 2)
            {
                _loadedCan1FilterMode = filterMode;
                _configReadSawCan1FilterMode = true;
                _configReadSawCan1Filter = true;
            }

            // Non-numbers, or IDs above 0x1FFFFFFF (the largest 29-bit extended CAN identifier),
            // mark that bound as not seen.
            if (root.TryGetProperty("can1_id_start", out var rangeStartValue))
            {
                _configReadSawCan1RangeStart = rangeStartValue.ValueKind == JsonValueKind.Number
                    && rangeStartValue.TryGetUInt32(out _loadedCan1RangeStart)
                    && _loadedCan1RangeStart <= 0x1FFFFFFF;
            }
            if (root.TryGetProperty("can1_id_end", out var rangeEndValue))
            {
                _configReadSawCan1RangeEnd = rangeEndValue.ValueKind == JsonValueKind.Number
                    && rangeEndValue.TryGetUInt32(out _loadedCan1RangeEnd)
                    && _loadedCan1RangeEnd <= 0x1FFFFFFF;
            }
            // The panel is updated once, on the UI thread, after all fields are cached.
            SafeInvoke(this, ApplyLoadedCan1SettingsToPanel);
        }

        /// <summary>
        /// ComboBox SelectionChangeCommitted and TextUpdate fire only for user input. TextChanged
        /// and CheckedChanged also fire when code sets a value, and the suppression counter checked
        /// in Can2SettingEdited is what keeps those from counting as edits.
        /// </summary>
        private void RegisterCan2SettingEdits()
        {
            foreach (var control in new ComboBox[]
                     {
                         PanelCAN.CAN_2_Baud, PanelCAN.CAN_2_format, PanelCAN.CAN_2_Termination, PanelCAN.CAN2_Filter
                     })
            {
                control.SelectionChangeCommitted += Can2SettingEdited;
                control.TextUpdate += Can2SettingEdited;
            }
            PanelCAN.CAN2_RangeStart.TextChanged += Can2SettingEdited;
            PanelCAN.CAN2_RangeEnd.TextChanged += Can2SettingEdited;
            PanelCAN.CAN2_ListenOnly.CheckedChanged += Can2SettingEdited;
            PanelCAN.CAN2_NoAck.CheckedChanged += Can2SettingEdited;
            PanelHWModules.checkBox2.CheckedChanged += Can2SettingEdited;
        }

        /// <summary>
        /// The sender itself is stored, so every apply and write helper can decide per control
        /// whether the user value or the device value applies. A control stays recorded until
        /// ResetCanConfigurationRead clears the collection.
        /// </summary>
        private void Can2SettingEdited(object? sender, EventArgs e)
        {
            if (_changeTrackingSuppressionCount > 0) return;
            _can2EditedControls.Add((Control)sender!);
            MarkConfigurationChanged();
        }

        /// <summary>
        /// For each known CAN2 key present in the reply, the key is recorded as reported and its
        /// old value is dropped before validation, so a rejected value leaves the key absent from
        /// _loadedCan2Settings. Values are boxed as uint for the ID bounds, int for the numbers and
        /// bool for the rest. ApplyLoadedCan2SettingsToPanel and the write helpers cast them back
        /// with exactly those types.
        /// </summary>
        private void ApplyCan2Configuration(JsonElement root)
        {
            foreach (string key in Can2ConfigurationSettings)
            {
                if (!root.TryGetProperty(key, out var value)) continue;
                // In this code only the keys of _reportedCan2Settings are checked, to tell a
                // rejected optional value from one the device never sent.
                _reportedCan2Settings[key] = 0;
                _loadedCan2Settings.TryRemove(key, out _);
                if (key is "can0_id_start" or "can0_id_end")
                {
                    if (value.ValueKind == JsonValueKind.Number && value.TryGetUInt32(out uint id) && id <= 0x1FFFFFFF)
                    {
                        _loadedCan2Settings[key] = id;
                    }
                }
                else if (key is "mcp_speed" or "can0_format" or "log_can_ext_dest")
                {
                    // mcp_speed is an index into Panel_CAN.Can2Bitrates and must be below its
                    // length. can0_format allows 0 to 4 and log_can_ext_dest allows 0 or 1, the
                    // same ranges as CAN1.
                    if (TryGetInt32Property(root, key, out int number)
                        && number >= 0
                        && (key != "mcp_speed" || number < Panel_CAN.Can2Bitrates.Length)
                        && (key != "can0_format" || number <= 4)
                        && (key != "log_can_ext_dest" || number <= 1))
                    {
                        _loadedCan2Settings[key] = number;
                    }
                }
                else if (TryGetBooleanProperty(root, key, out bool boolean))
                {
                    _loadedCan2Settings[key] = boolean;
                }
            }
            // The protocol is parsed after the loop, so its result is cached before the panel
            // refresh below reads it.
            ApplyCan2ProtocolConfiguration(root);
            SafeInvoke(this, ApplyLoadedCan2SettingsToPanel);
        }

        /// <summary>
        /// format receives the boxed cached value, so each lambda's cast must match the type stored
        /// by ApplyCan2Configuration.
        /// </summary>
        private void SetLoadedCan2Text(Control control, string key, Func<object, string> format)
        {
            if (!_can2EditedControls.Contains(control) && _loadedCan2Settings.TryGetValue(key, out object? value))
            {
                control.Text = format(value);
            }
        }

        /// <summary>
        /// Must run on the UI thread. Each control takes the device value only when the user has
        /// not edited it. The optional controls are enabled only when the device reported that
        /// setting, so after a reset all of them are disabled.
        /// </summary>
        private void ApplyLoadedCan2SettingsToPanel()
        {
            if (!_can2EditedControls.Contains(PanelHWModules.checkBox2)
                && _loadedCan2Settings.TryGetValue("can_ext_en", out object? enabled))
            {
                PanelHWModules.checkBox2.Checked = (bool)enabled;
            }
            SetLoadedCan2Text(PanelCAN.CAN_2_Baud, "mcp_speed", value => Panel_CAN.Can2Bitrates[(int)value].ToString("N0", CultureInfo.InvariantCulture).Replace(",", "."));
            // Unlike the other fields, the baud box is blanked when no valid speed was loaded, so
            // the rate from an earlier read is not left behind.
            if (!_can2EditedControls.Contains(PanelCAN.CAN_2_Baud) && !_loadedCan2Settings.ContainsKey("mcp_speed"))
            {
                PanelCAN.CAN_2_Baud.Text = string.Empty;
            }
            SetLoadedCan2Text(PanelCAN.CAN_2_Termination, "can_ext_term", value => (bool)value ? "120 Ohm" : "OFF");
            SetLoadedCan2Text(PanelCAN.CAN2_Filter, "can0_filter_en", value => (bool)value ? "Range" : "OFF");
            SetLoadedCan2Text(PanelCAN.CAN2_RangeStart, "can0_id_start", value => ((uint)value).ToString("X8"));
            SetLoadedCan2Text(PanelCAN.CAN2_RangeEnd, "can0_id_end", value => ((uint)value).ToString("X8"));
            // The format text needs both the format and the destination values, as with CAN1.
            if (!_can2EditedControls.Contains(PanelCAN.CAN_2_format) && _loadedCan2Settings.TryGetValue("can0_format", out object? format) && _loadedCan2Settings.TryGetValue("log_can_ext_dest", out object? destination))
            {
                PanelCAN.CAN_2_format.Text = GetCanStorageFormatDisplayName((int)format, (int)destination);
            }
            if (!_can2EditedControls.Contains(PanelCAN.CAN2_ListenOnly) && _loadedCan2Settings.TryGetValue("can_ext_listen_only", out object? listenOnly))
            {
                PanelCAN.CAN2_ListenOnly.Checked = (bool)listenOnly;
            }
            if (!_can2EditedControls.Contains(PanelCAN.CAN2_NoAck) && _loadedCan2Settings.TryGetValue("can_ext_no_ack", out object? noAck))
            {
                PanelCAN.CAN2_NoAck.Checked = (bool)noAck;
            }
            ApplyLoadedCan2ProtocolToPanel();
            PanelCAN.CAN_2_Termination.Enabled = _loadedCan2Settings.ContainsKey("can_ext_term");
            PanelCAN.CAN2_Filter.Enabled = _loadedCan2Settings.ContainsKey("can0_filter_en");
            PanelCAN.CAN2_ListenOnly.Enabled = _loadedCan2Settings.ContainsKey("can_ext_listen_only");
            PanelCAN.CAN2_NoAck.Enabled = _loadedCan2Settings.ContainsKey("can_ext_no_ack");
        }

        /// <summary>
        /// Returns null when the device never supplied a valid value for the key, so the setting
        /// stays unset in the write. Otherwise it returns the panel value when the user touched the
        /// control, and the loaded value if not.
        /// </summary>
        private bool? GetOptionalCan2BooleanForWrite(string key, Control control, bool editedValue)
        {
            return !_loadedCan2Settings.TryGetValue(key, out object? value)
                ? null
                : _can2EditedControls.Contains(control) ? editedValue : (bool)value;
        }

        /// <summary>
        /// Fills only the optional CAN2 fields and the protocol on the passed configuration, then
        /// returns it, so callers should continue with the returned value.
        /// </summary>
        private ConfigStruct ApplyOptionalCan2SettingsForWrite(ConfigStruct configuration)
        {
            configuration.can_ext_term = GetOptionalCan2BooleanForWrite("can_ext_term", PanelCAN.CAN_2_Termination, string.Equals(PanelCAN.CAN_2_Termination.Text, "120 Ohm", StringComparison.OrdinalIgnoreCase));
            configuration.can0_filter_en = GetOptionalCan2BooleanForWrite("can0_filter_en", PanelCAN.CAN2_Filter, string.Equals(PanelCAN.CAN2_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase));
            configuration.can_ext_listen_only = GetOptionalCan2BooleanForWrite("can_ext_listen_only", PanelCAN.CAN2_ListenOnly, PanelCAN.CAN2_ListenOnly.Checked);
            configuration.can_ext_no_ack = GetOptionalCan2BooleanForWrite("can_ext_no_ack", PanelCAN.CAN2_NoAck, PanelCAN.CAN2_NoAck.Checked);
            configuration.can0_protocol = GetCan2ProtocolForWrite();
            return configuration;
        }

        /// <summary>
        /// True only when the device reported can_ext_en as false; an unreported enable flag does
        /// not count as disabled.
        /// </summary>
        private bool IsLoadedCan2Disabled()
        {
            return _loadedCan2Settings.TryGetValue("can_ext_en", out object? enabled) && !(bool)enabled;
        }

        /// <summary>
        /// Returns true with an index when the user edited the baud box and
        /// Panel_CAN.TryGetCan2Speed accepts its text, or when a loaded speed exists. An edited box
        /// that does not parse returns false even if a loaded speed exists. With neither, the only
        /// accepted case is a channel the device reported disabled and the user left unchecked,
        /// which returns true with a null speed.
        /// </summary>
        private bool TryGetCan2BitrateForWrite(out int? speed)
        {
            speed = null;
            if (_can2EditedControls.Contains(PanelCAN.CAN_2_Baud))
            {
                if (!Panel_CAN.TryGetCan2Speed(PanelCAN.CAN_2_Baud.Text, out int bitrateIndex))
                {
                    return false;
                }
                speed = bitrateIndex;
                return true;
            }
            if (_loadedCan2Settings.TryGetValue("mcp_speed", out object? loadedSpeed))
            {
                speed = (int)loadedSpeed;
                return true;
            }
            return IsLoadedCan2Disabled() && !PanelHWModules.checkBox2.Checked;
        }

        /// <summary>
        /// Builds a comma-separated list of keys still missing or invalid after the read; an empty
        /// string means complete. For example, a reply without twai_speed and with can1_format of 7
        /// yields "twai_speed, can1_format".
        /// </summary>
        private string GetMissingCanConfigurationFields()
        {
            var missingFields = new List<string>();
            if (_loadedCan1Enabled is null) missingFields.Add("can_int_en");
            if (_loadedCan1Bitrate is null) missingFields.Add("twai_speed");
            if (!_configReadSawCan1Format) missingFields.Add("can1_format");
            if (!_configReadSawCan1Destination) missingFields.Add("log_can_int_dest");
            if (!_configReadSawCan1Termination) missingFields.Add("can_int_term");
            if (!_configReadSawCan1Filter) missingFields.Add("can1_filter_en");
            if (!_configReadSawCan1RangeStart) missingFields.Add("can1_id_start");
            if (!_configReadSawCan1RangeEnd) missingFields.Add("can1_id_end");
            // A CAN2 key is required when it is not optional, or when it is optional but the
            // device sent it and the value was rejected. mcp_speed is excused while the device
            // reports CAN2 disabled.
            missingFields.AddRange(Can2ConfigurationSettings.Where(key => !_loadedCan2Settings.ContainsKey(key) && (!OptionalCan2Settings.Contains(key) || _reportedCan2Settings.ContainsKey(key)) && !(key == "mcp_speed" && IsLoadedCan2Disabled())));
            return string.Join(", ", missingFields);
        }

        /// <summary>
        /// The revision captured here lets the UI callback drop its work if
        /// ResetCanConfigurationRead starts a new read before the callback runs, so old values are
        /// never applied or marked valid.
        /// </summary>
        private void CompleteCanConfigurationRead()
        {
            int revision = Volatile.Read(ref _configurationReadRevision);
            string missingFields = GetMissingCanConfigurationFields();
            // The CAN list and the two RS232 baud keys are joined into one message, and any entry
            // in it makes the read incomplete.
            var missingFieldParts = new List<string>();
            if (missingFields.Length > 0) missingFieldParts.Add(missingFields);
            foreach (string key in new[] { "rs232a_baud", "rs232b_baud" })
                if (!_loadedRs232BaudRates.ContainsKey(key)) missingFieldParts.Add(key);
            missingFields = string.Join(", ", missingFieldParts);
            bool complete = missingFields.Length == 0;
            // Validity is cleared before deciding and set again only inside the UI callback, after
            // the panels are refreshed and change tracking is reset. So nothing sees a valid read
            // with a half-applied panel.
            ConfigReadisValid = false;
            if (complete)
            {
                // A missing protocol does not block completion, and GetCan2ProtocolForWrite then
                // keeps returning null.
                if (!_configReadSawCan2Protocol)
                {
                    AppendDebug($"PC CAN2 read: device did not report can0_protocol; selection remains unknown and will not be overwritten on save.{Environment.NewLine}");
                }
                SafeInvoke(this, () =>
                {
                    if (revision != Volatile.Read(ref _configurationReadRevision)) return;
                    ApplyLoadedCan1SettingsToPanel();
                    ApplyLoadedCan2SettingsToPanel();
                    // Change tracking is reset after the panels are filled, which makes the device
                    // values the unchanged baseline.
                    ResetChangeTrackingState();
                    _configReadPending = false;
                    ConfigReadisValid = true;
                    COMstatus.UseVisualStyleBackColor = false;
                    // The status shows the detected port name when one is known, otherwise
                    // "Connected".
                    COMstatus.Text = string.IsNullOrWhiteSpace(PortAvifound) ? "Connected" : PortAvifound;
                    COMstatus.BackColor = Color.Green;
                    UpdateNavigationConnectionState(true);
                });
            }
            else
            {
                // An incomplete read ends the pending state but leaves ConfigReadisValid false,
                // and the status turns yellow instead of green.
                _configReadPending = false;
                AppendDebug($"Incomplete configuration reply: missing or invalid fields: {missingFields}{Environment.NewLine}");
                SafeInvoke(COMstatus, () =>
                {
                    COMstatus.UseVisualStyleBackColor = false;
                    COMstatus.Text = "Incomplete device configuration";
                    COMstatus.BackColor = Color.Yellow;
                });
            }
        }

        /// <summary>
        /// Starts a new read. Bumping the revision makes any pending completion callback from the
        /// previous read return without effect. The cached values fall back to defaults with every
        /// saw-flag false, so defaults such as destination 1 and end ID 0x1FFFFFFF are not shown
        /// until the device reports values.
        /// </summary>
        private void ResetCanConfigurationRead()
        {
            Interlocked.Increment(ref _configurationReadRevision);
            ConfigReadisValid = false;
            _loadedRs232BaudRates.Clear();
            _loadedCan1Bitrate = null;
            _loadedCan1Enabled = null;
            _loadedCan2Settings.Clear();
            _reportedCan2Settings.Clear();
            _loadedCanInternalTermination = false;
            _loadedCanInternalFormat = 0;
            _loadedCanInternalDestination = 1;
            _loadedCan1FilterEnabled = false;
            _loadedCan1FilterMode = 0;
            _loadedCan1RangeStart = 0;
            _loadedCan1RangeEnd = 0x1FFFFFFF;
            _configReadSawCan1Format = false;
            _configReadSawCan1Destination = false;
            _configReadSawCan1Termination = false;
            _configReadSawCan1Filter = false;
            _configReadSawCan1FilterMode = false;
            _configReadSawCan1RangeStart = false;
            _configReadSawCan1RangeEnd = false;
            _loadedCanExternalProtocol = null;
            _configReadSawCan2Protocol = false;
            // Edit flags and edited-control collections are cleared on the UI thread together with
            // the control texts. The final apply calls then run with empty caches, which clears
            // the protocol selection and disables the optional CAN2 controls.
            SafeInvoke(this, () =>
            {
                _can2EditedControls.Clear();
                _rs232BaudEditedControls.Clear();
                _can1FilterUserEdited = false;
                _can1BitrateUserEdited = false;
                _can1StorageFormatUserEdited = false;
                _can1TerminationUserEdited = false;
                _can2ProtocolUserEdited = false;
                foreach (var control in new Control[]
                         {
                             PanelCAN.CAN_1_Baud, PanelCAN.CAN_1_format, PanelCAN.CAN_1_Termination,
                             PanelCAN.CAN1_Filter, PanelCAN.CAN1_RangeStart, PanelCAN.CAN1_RangeEnd,
                             PanelCAN.CAN_2_Baud, PanelCAN.CAN_2_format, PanelCAN.CAN_2_Termination,
                             PanelCAN.CAN2_Filter, PanelCAN.CAN2_RangeStart, PanelCAN.CAN2_RangeEnd
                         })
                {
                    control.Text = string.Empty;
                }
                PanelCAN.CAN2_ListenOnly.Checked = false;
                PanelCAN.CAN2_NoAck.Checked = false;
                ApplyLoadedCan2ProtocolToPanel();
                ApplyLoadedCan2SettingsToPanel();
            });
        }
        /// <summary>
        /// Rebuilds the navigation tree for the given function and keeps the user's open groups and
        /// selected page across rebuilds. Which nodes appear depends on the resolved profile
        /// together with the enabled hardware features.
        /// </summary>
        private void ApplyTreeVisibilityForGlobalFunction(string globalFunction, bool expandRootNodes = true)
        {
            string normalizedGlobalFunction = NormalizeGlobalFunction(globalFunction);
            bool isCora = string.Equals(normalizedGlobalFunction, GlobalFunctionCoraDisplayName, StringComparison.OrdinalIgnoreCase);

            // Apply any panel-specific control visibility for the selected function before rebuilding the tree.
            PanelHWModules!.SysMqttCora.Visible = isCora;
            PanelHWModules.labelMqttCora.Visible = isCora;
            // The FTP server toggles on both panels are disabled while IsCoraFtpServerManaged is
            // true.
            PanelHWModules.SysFTPServer.Enabled = !IsCoraFtpServerManaged;
            PanelSFTP!.ServerToggleEnabled = !IsCoraFtpServerManaged;
            // The UTC log hint matches both the display names and the plain "CORA" and "DWO"
            // texts, since the normalized name can be either.
            PanelDateTime?.SetUtcLogProfileHint(
                string.Equals(normalizedGlobalFunction, GlobalFunctionCoraDisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalizedGlobalFunction, GlobalFunctionDwoDisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalizedGlobalFunction, "CORA", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalizedGlobalFunction, "DWO", StringComparison.OrdinalIgnoreCase)
            );

            NavigationVisibilityProfile profile = ResolveNavigationVisibilityProfile(normalizedGlobalFunction);
            HashSet<string> enabledFeatures = GetEnabledNavigationHardwareFeatures();
            // Selection and expanded group names are captured before Nodes.Clear, because the
            // rebuilt nodes are new objects and only names carry over.
            string preferredNodeName = treeView1.SelectedNode?.Name;
            // An initial native tree has no expanded/selected row; after this first rebuild keep the user's groups open.
            HashSet<string> expandedGroupNodeNames = new HashSet<string>(
                treeView1.Nodes.Cast<TreeNode>().Where(node => node.IsExpanded).Select(node => node.Name),
                StringComparer.Ordinal);
            // No expanded group means a first build: all groups start collapsed and the preferred
            // or first root node is selected.
            bool initializeGroups = expandedGroupNodeNames.Count == 0;

            // The flag stays true for the whole rebuild, including the SelectedNode change. The
            // finally block clears it and ends the update even if building nodes throws.
            _isUpdatingNavigationTree = true;
            treeView1.BeginUpdate();
            try
            {
                treeView1.Nodes.Clear();
                foreach (NavigationNodeDefinition definition in NavigationTreeDefinitions)
                {
                    // A null node is left out of the tree.
                    TreeNode? node = CreateVisibleTreeNode(definition, profile, normalizedGlobalFunction, enabledFeatures);
                    if (node is not null)
                    {
                        treeView1.Nodes.Add(node);
                    }
                }

                foreach (TreeNode groupNode in treeView1.Nodes)
                {
                    if (!initializeGroups && expandedGroupNodeNames.Contains(groupNode.Name))
                        groupNode.Expand();
                    else
                        groupNode.Collapse();
                }

                TreeNode? selectedNode;
                if (initializeGroups)
                {
                    // On a first build only root nodes are searched by name, and an empty tree
                    // leaves nothing selected.
                    selectedNode = treeView1.Nodes.Cast<TreeNode>()
                        .FirstOrDefault(node => string.Equals(node.Name, preferredNodeName, StringComparison.Ordinal))
                        ?? (treeView1.Nodes.Count > 0 ? treeView1.Nodes[0] : null);
                }
                else if (expandRootNodes)
                {
                    // A function/capability rebuild must expose a currently selected child tab (for example CORA 5.0).
                    // Restore the last user-opened tab, falling back to the first enabled child only if it is absent.
                    selectedNode = FindNodeByName(treeView1.Nodes, preferredNodeName) ?? GetFirstSelectableNode(treeView1.Nodes);
                }
                else
                {
                    // Without expandRootNodes the first root is selected and the previous page is
                    // not restored.
                    selectedNode = treeView1.Nodes.Count > 0 ? treeView1.Nodes[0] : null;
                }
                if (selectedNode is not null)
                {
                    treeView1.SelectedNode = selectedNode;
                }
            }
            finally
            {
                treeView1.EndUpdate();
                _isUpdatingNavigationTree = false;
            }

            // Connection state is refreshed after every rebuild, and the last panel is reopened
            // only once navigation is initialized and the serial link is ready.
            UpdateNavigationConnectionState(true);

            if (_navigationConnectionInitialized && IsSerialConnectionReady())
            {
                RestoreLastNavigationPanel();
            }
        }

        /// <summary>
        /// Blank or null input maps to the generic function name. Other text is only trimmed and
        /// keeps its case.
        /// </summary>
        private static string NormalizeGlobalFunction(string globalFunction)
        {
            return string.IsNullOrWhiteSpace(globalFunction) ? GlobalFunctionGenericDisplayName : globalFunction.Trim();
        }

        /// <summary>
        /// Unknown function names fall back to the generic profile, so NavigationVisibilityProfiles
        /// must contain that key or the indexer throws KeyNotFoundException.
        /// </summary>
        private static NavigationVisibilityProfile ResolveNavigationVisibilityProfile(string globalFunction)
        {
            if (NavigationVisibilityProfiles.TryGetValue(globalFunction, out NavigationVisibilityProfile? profile))
            {
                return profile;
            }

            return NavigationVisibilityProfiles[GlobalFunctionGenericDisplayName];
        }

    }
}
