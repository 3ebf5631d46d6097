/*
 * Handles the device's JSON replies for configuration saves and live status, and turns them into
 * UI state. A normal write starts with BeginNormalConfigurationWrite, which records the edit
 * revision and a 30 s deadline under a lock. It ends exactly once: through
 * TryHandleConfigWriteResponse on an ack, or through CheckNormalConfigurationWriteTimeout when the
 * deadline passes. The parse_error path resends the cached command JSON up to three times and
 * pushes every pending deadline forward. The cfgReadAvi handlers merge partial replies into cached
 * USB, WiFi, buffer and clock fields. The static helpers read loosely typed JSON values, accepting
 * alternative key names, numbers or strings, and falling back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Must run before the command is sent, because CompleteNormalConfigurationWrite ignores an
        /// ack while no write is awaited. It captures the edit revision at submission time so a
        /// later ack can tell whether the user edited again during the write. It touches controls
        /// directly, so it is expected to run on the UI thread.
        /// </summary>
        private void BeginNormalConfigurationWrite()
        {
            // Revision, deadline and awaiting flag are written together under the lock, so a
            // completion on another thread never sees a new flag paired with an old revision.
            lock (_configurationWriteSync)
            {
                _configurationWriteEditRevision =
                    Volatile.Read(ref _configurationEditRevision);
                _configurationWriteDeadlineUtc =
                    DateTime.UtcNow.AddSeconds(30);
                _configurationWriteAwaitingAck = true;
            }

            WriteCFG.Text = "Writing configuration...";
            WriteCFG.BackColor = System.Drawing.Color.Khaki;
            // Visual styles are switched off because otherwise the button draws its themed
            // background and ignores BackColor.
            COMstatus.UseVisualStyleBackColor = false;
            COMstatus.Text = "Writing configuration...";
            COMstatus.BackColor = System.Drawing.Color.Yellow;
        }

        /// <summary>
        /// Returns true only for the call that actually ends a pending write; later calls return
        /// false. This lets the timeout path and a late device reply race without both finishing
        /// the same write. UI changes are marshalled through SafeInvoke, so the method may be
        /// called from a non-UI thread.
        /// </summary>
        private bool CompleteNormalConfigurationWrite(bool success)
        {
            int submittedRevision;
            lock (_configurationWriteSync)
            {
                // Nothing is pending, for example because the timeout already completed this
                // write, so the caller must skip the follow-up it would do for a completed write.
                if (!_configurationWriteAwaitingAck)
                {
                    return false;
                }

                submittedRevision = _configurationWriteEditRevision;
                _configurationWriteAwaitingAck = false;
            }

            // The flag is cleared under the lock before this point, so a second completion cannot
            // slip in while the UI update is queued.
            SafeInvoke(this, () =>
            {
                // On failure the edits stay marked as unsaved and the revert button stays offered,
                // so the user can retry or discard.
                if (!success)
                {
                    isChanged = true;
                    WriteCFG.BackColor = System.Drawing.Color.MistyRose;
                    WriteCFG.Text = "Write config needed";
                    RevertChanges.Visible = true;
                    return;
                }

                // Change tracking is reset only if no edit happened since submission. Example:
                // revision 4 is submitted, the user edits and the revision becomes 5, then the ack
                // arrives; 4 differs from 5, so the newer edits remain flagged as unwritten.
                if (submittedRevision
                    == Volatile.Read(ref _configurationEditRevision))
                {
                    ResetChangeTrackingState();
                }
            });

            return true;
        }

        /// <summary>
        /// Polling check that turns a missing ack into a failure once 30 s have passed. It writes
        /// COMstatus without SafeInvoke, so it expects to be called on the UI thread.
        /// </summary>
        private void CheckNormalConfigurationWriteTimeout()
        {
            if (!_configurationWriteAwaitingAck
                || DateTime.UtcNow < _configurationWriteDeadlineUtc)
            {
                return;
            }

            // Returns here if the ack arrived between the check above and this call, so a
            // confirmed write is never reported as missing.
            if (!CompleteNormalConfigurationWrite(false))
            {
                return;
            }

            // Clearing the cached command makes a late parse_error for this write a no-op, because
            // the parse_error branch only resends when the cache is non-empty.
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;

            COMstatus.UseVisualStyleBackColor = false;
            COMstatus.Text = "Configuration confirmation missing";
            COMstatus.BackColor = System.Drawing.Color.Yellow;
            AppendDebug("Configuration write was not confirmed. Check the connection and retry Write Config."
                        + Environment.NewLine);
        }


        /// <summary>
        /// Dispatches the device's cfgWriteAvi reply by its status: "ok" completes every pending
        /// save and may lead to a reboot; "save_error" or "error" fails them all; "parse_error"
        /// resends the last command or gives up after three retries. Any other status, a missing
        /// cfgWriteAvi, or a non-object root is ignored. The status match ignores case.
        /// </summary>
        private void TryHandleConfigWriteResponse(JsonElement responseRoot)
        {
            if (responseRoot.ValueKind != JsonValueKind.Object)
                return;

            if (!responseRoot.TryGetProperty("cfgWriteAvi", out var cfgWriteAvi))
                return;

            string status = TryGetStringProperty(cfgWriteAvi, "status");

            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                // Every pending save kind is completed on one ack, because the device answers all
                // config writes with the same cfgWriteAvi message.
                CompletePt100CalibrationSave(true, null);
                // Captured here, before the UI lambda runs, so the maintenance branch below sees
                // whether a maintenance reset was really in progress.
                bool maintenanceReset = FinishDwoMaintenanceReset();

                AppendDebug("PC configuration: device confirmed successful save"
                            + Environment.NewLine);

                // A reboot is requested only for a literal JSON true; the strings "true" and 1 do
                // not count.
                bool rebootRequired =
                    cfgWriteAvi.TryGetProperty("reboot_required", out JsonElement rebootRequiredValue)
                    && rebootRequiredValue.ValueKind == JsonValueKind.True;
                // True only when this ack ended a normal write started by
                // BeginNormalConfigurationWrite; it decides further down whether "Configuration
                // applied" is shown.
                bool configurationWrite =
                    CompleteNormalConfigurationWrite(true);

                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;
                CompleteImuCalibrationSave(true, null);

                // The branches run in priority order: maintenance reset first, then a
                // configuration restore, then a hardware-change reboot prompt, then the plain
                // success status. Only the first matching branch acts.
                SafeInvoke(this, () =>
                {
                    if (maintenanceReset)
                    {
                        PanelRS232.RS232_1_mode.Text = "RS232";
                        PanelRS232.RS232_1_flow.Text = "none";
                        // Cached config read state is invalidated because the device's RS232
                        // settings just changed. Without a reboot, a full read is requested at
                        // once to refresh the panels.
                        InvalidateConfigReadState();
                        if (rebootRequired)
                        {
                            RequestDeviceReboot(
                                "ContiDWO maintenance complete -> reboot requested");
                        }
                        else
                        {
                            TryRequestFullConfigRead();
                        }
                        return;
                    }

                    // A finished restore always reboots, whatever reboot_required says.
                    if (CompleteCurrentConfigurationRestoreOperation())
                    {
                        RequestDeviceReboot(
                            "Configuration restore complete -> reboot requested");
                        return;
                    }

                    if (rebootRequired)
                    {
                        COMstatus.UseVisualStyleBackColor = false;
                        COMstatus.Text = "Restart required";
                        COMstatus.BackColor = System.Drawing.Color.Yellow;

                        // The dialog is modal inside the UI-thread callback, and the reboot is
                        // sent only on Yes; on No the "Restart required" status stays visible.
                        DialogResult result = MessageBox.Show(
                            "The base module or connector board has been changed. The new hardware assignment will become active after a restart.\n\nRestart the device now?",
                            "Restart required",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                        if (result == DialogResult.Yes)
                        {
                            RequestDeviceReboot(
                                "Hardware assignment changed -> reboot requested");
                        }
                    }
                    else if (configurationWrite)
                    {
                        COMstatus.UseVisualStyleBackColor = false;
                        COMstatus.Text = "Configuration applied";
                        COMstatus.BackColor = System.Drawing.Color.Green;
                    }
                });
            }
            else if (string.Equals(status, "save_error", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
            {
                // Completing the normal write with failure marks the edits as unsaved again, so
                // "Write config needed" reappears.
                CompleteNormalConfigurationWrite(false);
                FinishDwoMaintenanceReset();
                CompletePt100CalibrationSave(false, "ESP could not save the calibration.");
                CompleteImuCalibrationSave(false, "ESP could not save the calibration.");
                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;

                // A failed restore is reported only in COMstatus, and the method returns before
                // the generic save-failed dialog.
                if (IsConfigurationRestorePending())
                {
                    CancelConfigurationRestoreOperation();
                    PanelConfiguration.SetRestoreConfigurationBusy(false);
                    SafeInvoke(COMstatus, () =>
                    {
                        COMstatus.UseVisualStyleBackColor = false;
                        COMstatus.Text = "Restore failed";
                        COMstatus.BackColor = System.Drawing.Color.Red;
                    });
                    return;
                }

                SafeInvoke(this, () =>
                {
                    COMstatus.UseVisualStyleBackColor = false;
                    COMstatus.Text = "Configuration save failed";
                    COMstatus.BackColor = System.Drawing.Color.Red;
                    MessageBox.Show(
                        "The ESP32 could not persist the configuration. The previous configuration remains active after the next restart. No successful save was confirmed.",
                        "Configuration save failed",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                });
            }
            else if (string.Equals(status, "parse_error", StringComparison.OrdinalIgnoreCase))
            {
                // An empty cache means there is nothing to resend, for example after a timeout or
                // a finished attempt, so the parse_error is ignored.
                if (string.IsNullOrEmpty(_lastConfigWriteJson))
                    return;

                // The counter allows three resends: the counter goes 0 to 1, 2, 3, and the fourth
                // parse_error in a row falls to the give-up branch.
                if (_configWriteRetryCount < MaxConfigWriteRetries)
                {
                    _configWriteRetryCount++;
                    // Each resend restarts the deadlines of the pending operations, so the timeout
                    // checks do not fire while a retry is in flight. A normal write gets 30 s
                    // again and the calibration saves get 5 s.
                    if (_configurationWriteAwaitingAck)
                    {
                        _configurationWriteDeadlineUtc =
                            DateTime.UtcNow.AddSeconds(30);
                    }
                    if (_pt100CalibrationSavePending)
                    {
                        _pt100CalibrationSaveDeadlineUtc =
                            DateTime.UtcNow.AddSeconds(5);
                    }
                    if (_imuCalibrationWritePending)
                    {
                        _imuCalibrationWriteDeadlineUtc =
                            DateTime.UtcNow.AddSeconds(5);
                    }

                    // Logs, for example, "retry 2/3".
                    AppendDebug($"cfgWriteAvi parse_error -> retry {_configWriteRetryCount}/{MaxConfigWriteRetries}{Environment.NewLine}");
                    // The exact cached JSON is resent unchanged.
                    SendJsonCommand(_lastConfigWriteJson);
                }
                else
                {
                    CompletePt100CalibrationSave(false, "ESP rejected the calibration values.");
                    FinishDwoMaintenanceReset();
                    CompleteImuCalibrationSave(false, "ESP rejected the calibration values.");
                    AppendDebug($"cfgWriteAvi parse_error -> retries exhausted{Environment.NewLine}");

                    // The normal write is failed after the calibration and maintenance
                    // completions, so its unsaved-edits state is what the user sees after the
                    // dialog.
                    CompleteNormalConfigurationWrite(false);

                    SafeInvoke(this, () =>
                    {
                        MessageBox.Show(
                            "Die Konfiguration konnte nicht fehlerfrei zum ESP32 übertragen werden. Nach 3 Wiederholungen wurde der Vorgang abgebrochen.",
                            "Konfigurationsfehler",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                    });

                    // The cache and counter are cleared so that a later parse_error does not
                    // restart the retry cycle for this abandoned write.
                    _lastConfigWriteJson = string.Empty;
                    _configWriteRetryCount = 0;

                    if (IsConfigurationRestorePending())
                    {
                        CancelConfigurationRestoreOperation();
                        PanelConfiguration.SetRestoreConfigurationBusy(false);
                        SafeInvoke(COMstatus, () =>
                        {
                            COMstatus.UseVisualStyleBackColor = false;
                            COMstatus.Text = "Restore failed";
                            COMstatus.BackColor = System.Drawing.Color.Red;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Merges a USB stick info reply into the cached _usb fields and shows them. The no_device
        /// and unavailable statuses wipe both the cache and the shown fields. In a reply object,
        /// only keys that are present overwrite the cache, so a partial reply keeps the earlier
        /// values of missing keys.
        /// </summary>
        private void HandleUsbStickInfoUiUpdate(JsonElement cfgReadAvi)
        {
            var status = TryGetStringProperty(cfgReadAvi, "status");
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

            // Without a reply object the cached fields are left as they are and only the info text
            // changes.
            if (!cfgReadAvi.TryGetProperty("reply", out var reply) || reply.ValueKind != JsonValueKind.Object)
            {
                UpdateUsbStickInfoText("Keine USB-Stick-Daten verfuegbar.");
                return;
            }

            if (reply.TryGetProperty("manufacturer", out _))
                _usbManufacturer = TryGetStringProperty(reply, "manufacturer");
            if (reply.TryGetProperty("product", out _))
                _usbProduct = TryGetStringProperty(reply, "product");
            if (reply.TryGetProperty("serialNumber", out _))
                _usbSerialNumber = TryGetStringProperty(reply, "serialNumber");
            if (reply.TryGetProperty("vendorId", out _))
                _usbVendorId = TryGetStringProperty(reply, "vendorId");
            if (reply.TryGetProperty("productId", out _))
                _usbProductId = TryGetStringProperty(reply, "productId");
            // Capacity and sector size may come as a number or as a non-blank string; otherwise
            // the cached value becomes an empty string.
            if (reply.TryGetProperty("capacityMB", out _))
                _usbCapacityMb = FormatNumber(reply, "capacityMB", string.Empty);
            if (reply.TryGetProperty("sectorSize", out _))
                _usbSectorSize = FormatNumber(reply, "sectorSize", string.Empty);

            // Flush-cache support is shown only when the device states it knows the answer and
            // flushCache is true. A reply that has "connected" but no flushCacheKnown counts as
            // not supported. A reply with neither key leaves the current indicator unchanged.
            if (reply.TryGetProperty("flushCacheKnown", out _))
            {
                bool known = TryGetBooleanProperty(reply, "flushCacheKnown", out bool knownValue) && knownValue;
                bool supported = known && TryGetBooleanProperty(reply, "flushCache", out bool supportedValue) && supportedValue;
                UpdateUsbFlushCacheSupport(supported);
            }
            else if (reply.TryGetProperty("connected", out _))
            {
                UpdateUsbFlushCacheSupport(false);
            }

            UpdateUsbMetadataFields(
                _usbManufacturer,
                _usbProduct,
                _usbSerialNumber,
                _usbVendorId,
                _usbProductId,
                _usbCapacityMb,
                _usbSectorSize);

            // The detected text is set only for status "ok"; other statuses that carry a reply
            // keep whatever info text was shown before.
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                UpdateUsbStickInfoText("USB-Stick erkannt.");
            }
        }

        /// <summary>
        /// Merges a WiFi info reply into the cached _wifiInfo fields, following the same
        /// present-keys-only rule as the USB handler. The unavailable and not_connected statuses
        /// blank the link fields and show "Not Connected".
        /// </summary>
        private void HandleWiFiInfoUiUpdate(JsonElement cfgReadAvi)
        {
            var status = TryGetStringProperty(cfgReadAvi, "status");
            if (string.Equals(status, "unavailable", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(status, "not_connected", StringComparison.OrdinalIgnoreCase))
            {
                _wifiInfoStatus = "Not Connected";
                ResetWiFiInfoState();
                // Set again after the reset so the shown status is "Not Connected" whatever the
                // reset leaves in the field.
                _wifiInfoStatus = "Not Connected";

                ClearWiFiInfoFields();
                UpdateWiFiInfoFields(
                    _wifiInfoStatus,
                    string.Empty,
                    string.Empty,
                    string.Empty);
                return;
            }

            // A reply without an object leaves the displayed WiFi data untouched.
            if (!cfgReadAvi.TryGetProperty("reply", out var reply) || reply.ValueKind != JsonValueKind.Object)
                return;

            if (reply.TryGetProperty("bssid", out _))
                _wifiInfoBssid = TryGetStringProperty(reply, "bssid");
            if (reply.TryGetProperty("rssi", out _))
                _wifiInfoRssi = FormatNumber(reply, "rssi", string.Empty);
            if (reply.TryGetProperty("channel", out _))
                _wifiInfoChannel = FormatNumber(reply, "channel", string.Empty);

            // Only "ok" marks the link as connected. Another status keeps the previous status
            // text, and "Reading ..." appears only when no status has been shown yet.
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                _wifiInfoStatus = "Connected";
            }
            else if (string.IsNullOrEmpty(_wifiInfoStatus))
            {
                _wifiInfoStatus = "Reading ...";
            }

            UpdateWiFiInfoFields(
                _wifiInfoStatus,
                _wifiInfoBssid,
                _wifiInfoRssi,
                _wifiInfoChannel);
        }

        /// <summary>
        /// Adds one buffer usage sample, stamped with the PC's local time, to the resources panel.
        /// This happens only for an "ok" reply with a maxUsedBuffers or usedBuffers value;
        /// maxUsedBuffers wins when both exist.
        /// </summary>
        private void HandleBufferInfoUiUpdate(JsonElement cfgReadAvi)
        {
            if (!string.Equals(TryGetStringProperty(cfgReadAvi, "status"), "ok", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!cfgReadAvi.TryGetProperty("reply", out var reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            if (!reply.TryGetProperty("maxUsedBuffers", out var maxUsedBuffersElement) &&
                !reply.TryGetProperty("usedBuffers", out maxUsedBuffersElement))
            {
                return;
            }

            // GetInt32 expects an integer JSON number that fits Int32; another kind or a fraction
            // throws instead of being skipped.
            var maxUsedBuffers = maxUsedBuffersElement.GetInt32();
            // Without totalBuffers the sample counts as full capacity. For example, 12 used is
            // recorded as 12 of 12.
            var totalBuffers = reply.TryGetProperty("totalBuffers", out var totalBuffersElement)
                ? totalBuffersElement.GetInt32()
                : maxUsedBuffers;
            PanelResources.AddBufferSample(DateTime.Now, maxUsedBuffers, totalBuffers);
        }

        /// <summary>
        /// Shows the device's UTC string and, for each time-sync source enabled in PanelDateTime,
        /// the device-reported offset in whole seconds. A missing utc shows as empty.
        /// </summary>
        private void HandleDeviceTimeUiUpdate(JsonElement cfgReadAvi)
        {
            if (!string.Equals(TryGetStringProperty(cfgReadAvi, "status"), "ok", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (!cfgReadAvi.TryGetProperty("reply", out var reply) || reply.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            var utc = TryGetStringProperty(reply, "utc", string.Empty);
            UpdateDeviceTimeField(utc);

            string foundSntpTimeOffset = string.Empty;
            // sok flags a valid SNTP sync and sd carries its offset. A false or missing sok shows
            // "no SNTP". With sok true but sd missing or not a number, the field is blank. A
            // disabled source also shows blank.
            if (PanelDateTime != null && PanelDateTime.TimeSyncSntpEnabled)
            {
                var sok = reply.TryGetProperty("sok", out var sokElement) &&
                          sokElement.ValueKind == JsonValueKind.True;
                if (!sok)
                {
                    foundSntpTimeOffset = "no SNTP";
                }
                else if (reply.TryGetProperty("sd", out var sdElement) &&
                         sdElement.ValueKind == JsonValueKind.Number)
                {
                    // The offset is formatted with invariant culture, so sd = -2 shows as "-2 s"
                    // on every locale.
                    foundSntpTimeOffset =
                        sdElement.GetInt64().ToString(CultureInfo.InvariantCulture) + " s";
                }
            }

            string foundGpsTimeOffset = string.Empty;
            // Same rules for GPS, using the gok and gd keys.
            if (PanelDateTime != null && PanelDateTime.TimeSyncGpsEnabled)
            {
                var gok = reply.TryGetProperty("gok", out var gokElement) &&
                          gokElement.ValueKind == JsonValueKind.True;
                if (!gok)
                {
                    foundGpsTimeOffset = "no GPS";
                }
                else if (reply.TryGetProperty("gd", out var gdElement) &&
                         gdElement.ValueKind == JsonValueKind.Number)
                {
                    foundGpsTimeOffset =
                        gdElement.GetInt64().ToString(CultureInfo.InvariantCulture) + " s";
                }
            }

            UpdateFoundSntpTimeField(foundSntpTimeOffset);
            UpdateFoundGpsTimeField(foundGpsTimeOffset);
        }

        /// <summary>
        /// Formats a reply as if it had just arrived, that is, with zero elapsed time since it was
        /// received.
        /// </summary>
        private static string FormatSystemStatusDisplayText(DateTime timestamp, JsonElement cfgReadAvi)
        {
            return FormatSystemStatusDisplayTextAtAge(timestamp, cfgReadAvi, 0);
        }

        /// <summary>
        /// Builds the multi-line system status text: a Time line, then a Status line, then either a
        /// GPS and position summary for an object reply, or the raw reply. elapsedMs is the time
        /// since the reply was received, so re-rendering a cached reply later can age the GPS fix
        /// out. The status defaults to "ok" when it is absent.
        /// </summary>
        private static string FormatSystemStatusDisplayTextAtAge(
            DateTime timestamp,
            JsonElement cfgReadAvi,
            long elapsedMs)
        {
            var state = TryGetStringProperty(cfgReadAvi, "status", "ok");
            var lines = new List<string>
            {
                "Time:     " + timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            };

            if (cfgReadAvi.TryGetProperty("reply", out var reply))
            {
                if (reply.ValueKind == JsonValueKind.Object)
                {
                    // The fix shows "Yes" only when the reply status is "ok" and the fix checks
                    // pass. The Age column still shows the reported age even when the status is
                    // not ok.
                    bool gpsFixValid = string.Equals(state, "ok", StringComparison.OrdinalIgnoreCase)
                        && HasValidSystemStatusGpsFix(reply, elapsedMs);
                    string gpsFix = gpsFixValid ? "Yes" : "No";
                    lines.Add("Status:   " + state + "    GPS fix: " + gpsFix + "    Age: "
                        + FormatSystemStatusGpsAge(reply, elapsedMs));
                    // Position takes the short keys lat and lon first and falls back to
                    // latitudeDeg and longitudeDeg; each side shows "n/a" on its own if it is
                    // missing.
                    lines.Add("Position: " +
                              FormatSystemStatusValue(reply, "lat", "latitudeDeg") + ", " +
                              FormatSystemStatusValue(reply, "lon", "longitudeDeg"));
                }
                else if (reply.ValueKind != JsonValueKind.Null &&
                         reply.ValueKind != JsonValueKind.Undefined)
                {
                    lines.Add("Status:   " + state);
                    lines.Add("Reply:    " + FormatJsonElementValue(reply));
                }
                else
                {
                    lines.Add("Status:   " + state);
                    lines.Add("Reply:    n/a");
                }
            }
            else
            {
                lines.Add("Status:   " + state);
                lines.Add("Reply:    n/a");
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Returns the IMU wake text of a reply object, or "n/a" when no recognised key gives a
        /// usable value.
        /// </summary>
        private static string FormatSystemStatusWakeState(JsonElement reply)
        {
            if (!TryGetImuWakeStatusDisplayText(reply, out string wakeStatusText))
            {
                return "n/a";
            }

            return wakeStatusText;
        }

        /// <summary>
        /// Accepts either the whole cfgReadAvi message or its reply object, and unwraps "reply"
        /// when it is present. Keys are tried in the order given, and the wake-style keys win over
        /// the awake-style keys. A key that exists but cannot be converted, such as an object or a
        /// fraction, falls through to the next group instead of failing.
        /// </summary>
        private static bool TryGetImuWakeStatusDisplayText(JsonElement cfgReadAviOrReply, out string wakeStatusText)
        {
            wakeStatusText = string.Empty;
            var replyObject = cfgReadAviOrReply;
            if (cfgReadAviOrReply.ValueKind == JsonValueKind.Object &&
                cfgReadAviOrReply.TryGetProperty("reply", out var replyProperty))
            {
                replyObject = replyProperty;
            }

            if (replyObject.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            if (TryGetSystemStatusProperty(
                    replyObject,
                    out var wakeStatus,
                    "wake",
                    "w",
                    "imu",
                    "imuStatus",
                    "imu_status"))
            {
                if (TryConvertWakeStatusValue(wakeStatus, out wakeStatusText))
                {
                    return true;
                }
            }

            if (TryGetSystemStatusProperty(
                    replyObject,
                    out var awakeValue,
                    "awake",
                    "isAwake",
                    "imuAwake",
                    "imu_awake"))
            {
                if (TryConvertWakeStatusValue(awakeValue, out wakeStatusText))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a JSON value to "Awake" or "Sleep". True, non-zero integers and the strings awake,
        /// wake, true, on or 1 map to Awake; their opposites map to Sleep. Any other non-blank
        /// string is returned trimmed as it stands, so "idle" shows as "idle". Fractions, blanks,
        /// null, objects and arrays return false.
        /// </summary>
        private static bool TryConvertWakeStatusValue(JsonElement value, out string wakeStatusText)
        {
            wakeStatusText = string.Empty;
            switch (value.ValueKind)
            {
                case JsonValueKind.True:
                    wakeStatusText = "Awake";
                    return true;
                case JsonValueKind.False:
                    wakeStatusText = "Sleep";
                    return true;
                case JsonValueKind.Number:
                {
                    // TryGetInt32 fails for fractions and out-of-range values such as 1.5, so
                    // these count as unreadable rather than as Awake.
                    if (!value.TryGetInt32(out var numericValue))
                    {
                        return false;
                    }

                    wakeStatusText = numericValue != 0 ? "Awake" : "Sleep";
                    return true;
                }
                case JsonValueKind.String:
                {
                    var text = value.GetString();
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return false;
                    }

                    text = text.Trim();
                    if (string.Equals(text, "awake", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "wake", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "on", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "1", StringComparison.OrdinalIgnoreCase))
                    {
                        wakeStatusText = "Awake";
                        return true;
                    }

                    if (string.Equals(text, "sleep", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "asleep", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "off", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "0", StringComparison.OrdinalIgnoreCase))
                    {
                        wakeStatusText = "Sleep";
                        return true;
                    }

                    wakeStatusText = text;
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// A fix is valid only if all of these hold: the fix type is one of the four listed codes
        /// (exact, case-sensitive); the gps flag, or hasGpsFix when gps is absent, reads as true;
        /// an age is present; and the age plus the elapsed time stays within GpsFixMaximumAgeMs.
        /// </summary>
        private static bool HasValidSystemStatusGpsFix(JsonElement reply, long elapsedMs)
        {
            if (!TryGetSystemStatusProperty(reply, out var gpsFixTypeElement, "f", "gpsFixType") ||
                gpsFixTypeElement.ValueKind != JsonValueKind.String)
            {
                return false;
            }

            string gpsFixType = gpsFixTypeElement.GetString();
            if (gpsFixType != "G2" && gpsFixType != "G3" &&
                gpsFixType != "D2" && gpsFixType != "D3")
            {
                return false;
            }

            // "gps" is preferred whenever it exists, even with an unreadable value; in that case
            // the check fails instead of falling back to hasGpsFix.
            string gpsPropertyName = reply.TryGetProperty("gps", out _)
                ? "gps"
                : "hasGpsFix";
            // The limit is tested as elapsedMs > max - ageMs rather than as an addition, so large
            // values cannot overflow. Example: age 1200 ms and elapsed 500 ms pass exactly when
            // 500 <= max - 1200, that is, when 1700 ms is within the limit. A negative elapsed
            // time makes the fix invalid.
            if (!TryGetBooleanProperty(reply, gpsPropertyName, out bool hasGpsFix) ||
                !hasGpsFix || !TryGetSystemStatusGpsAge(reply, out long ageMs) ||
                elapsedMs < 0 || ageMs > GpsFixMaximumAgeMs ||
                elapsedMs > GpsFixMaximumAgeMs - ageMs)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first existing key's value as display text, or "n/a" when none of the keys
        /// exists.
        /// </summary>
        private static string FormatSystemStatusValue(JsonElement reply, params string[] propertyNames)
        {
            if (!TryGetSystemStatusProperty(reply, out var value, propertyNames))
            {
                return "n/a";
            }

            return FormatJsonElementValue(value);
        }

        /// <summary>
        /// Reads the GPS age in milliseconds from "a" or else "gpsAgeMs". It accepts an integer
        /// JSON number or an integer string, for example 850 or "850". Negative values, fractions
        /// and non-numeric text return false.
        /// </summary>
        private static bool TryGetSystemStatusGpsAge(JsonElement reply, out long ageMs)
        {
            ageMs = 0;
            if (!TryGetSystemStatusProperty(reply, out var value, "a", "gpsAgeMs"))
            {
                return false;
            }

            if ((value.ValueKind == JsonValueKind.Number && value.TryGetInt64(out ageMs)
                    || value.ValueKind == JsonValueKind.String
                    && long.TryParse(
                        value.GetString(),
                        NumberStyles.Integer,
                        CultureInfo.InvariantCulture,
                        out ageMs))
                && ageMs >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the reported age in seconds with one decimal, so 1234 ms shows as "1.2 s". The
        /// elapsed time only decides staleness and is not added to the shown value.
        /// </summary>
        private static string FormatSystemStatusGpsAge(JsonElement reply, long elapsedMs)
        {
            if (!TryGetSystemStatusGpsAge(reply, out long ageMs))
            {
                return "n/a";
            }

            // Unlike the fix check, a negative elapsed time is clamped to zero here rather than
            // making the value stale.
            elapsedMs = Math.Max(0, elapsedMs);
            if (ageMs > GpsFixMaximumAgeMs || elapsedMs > GpsFixMaximumAgeMs - ageMs)
            {
                return "stale (>3 s)";
            }

            return (ageMs / 1000.0).ToString("0.0", CultureInfo.InvariantCulture) + " s";
        }

        /// <summary>
        /// Returns the first name, in argument order, that exists on the element.
        /// JsonElement.TryGetProperty matches names case-sensitively and throws for non-objects, so
        /// callers pass only object replies.
        /// </summary>
        private static bool TryGetSystemStatusProperty(JsonElement reply, out JsonElement value, params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                if (reply.TryGetProperty(propertyName, out value))
                {
                    return true;
                }
            }

            value = default(JsonElement);
            return false;
        }

        /// <summary>
        /// Renders any JSON value as one display string: strings unquoted (null text becomes
        /// empty), numbers and booleans through ToString, null or undefined as "n/a", and objects
        /// or arrays as their raw JSON text.
        /// </summary>
        private static string FormatJsonElementValue(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return value.GetString() ?? string.Empty;
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.ToString();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return "n/a";
                default:
                    return value.GetRawText();
            }
        }

        /// <summary>
        /// Only the JSON literals true and false count here; strings such as "true" and numbers
        /// give "n/a", unlike in TryGetBooleanProperty.
        /// </summary>
        private static string FormatBoolean(JsonElement element, string propertyName)
        {
            if (!element.TryGetProperty(propertyName, out var value))
            {
                return "n/a";
            }

            if (value.ValueKind == JsonValueKind.True)
            {
                return "Yes";
            }

            if (value.ValueKind == JsonValueKind.False)
            {
                return "No";
            }

            return "n/a";
        }

        /// <summary>
        /// Numbers come back as their JSON text. Strings are passed through without checking that
        /// they are numeric, and a blank string or any other kind gives the fallback.
        /// </summary>
        private static string FormatNumber(JsonElement element, string propertyName, string fallback)
        {
            if (!element.TryGetProperty(propertyName, out var value))
            {
                return fallback;
            }

            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return string.IsNullOrWhiteSpace(value.GetString()) ? fallback : value.GetString();
                case JsonValueKind.Number:
                    return value.ToString();
                default:
                    return fallback;
            }
        }

        /// <summary>
        /// A missing key, null, or a blank string gives the fallback. Non-string values such as
        /// numbers, booleans, objects and arrays are returned through ToString, so 42 becomes "42".
        /// </summary>
        private static string TryGetStringProperty(JsonElement element, string propertyName, string fallback = "")
        {
            if (!element.TryGetProperty(propertyName, out var value))
            {
                return fallback;
            }

            if (value.ValueKind == JsonValueKind.String)
            {
                var text = value.GetString();
                return string.IsNullOrWhiteSpace(text) ? fallback : text;
            }

            if (value.ValueKind == JsonValueKind.Null || value.ValueKind == JsonValueKind.Undefined)
            {
                return fallback;
            }

            return value.ToString();
        }

        /// <summary>
        /// The return value says whether the value could be read, and the out value holds the
        /// result. true, false, integers (0 is false, anything else true) and the case-insensitive
        /// strings true, on, 1, false, off, 0 are accepted. Other text such as "yes", fractions and
        /// other kinds return false, with the value left false.
        /// </summary>
        private static bool TryGetBooleanProperty(JsonElement element, string propertyName, out bool value)
        {
            value = false;
            if (!element.TryGetProperty(propertyName, out var item))
            {
                return false;
            }

            switch (item.ValueKind)
            {
                case JsonValueKind.True:
                    value = true;
                    return true;
                case JsonValueKind.False:
                    value = false;
                    return true;
                case JsonValueKind.Number:
                    if (!item.TryGetInt32(out var number))
                    {
                        return false;
                    }

                    value = number != 0;
                    return true;
                case JsonValueKind.String:
                    var text = item.GetString();
                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return false;
                    }

                    if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "on", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "1", StringComparison.OrdinalIgnoreCase))
                    {
                        value = true;
                        return true;
                    }

                    if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "off", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(text, "0", StringComparison.OrdinalIgnoreCase))
                    {
                        value = false;
                        return true;
                    }

                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Accepts an integral JSON number that fits Int32, or a string that int.TryParse accepts.
        /// Fractions, overflow and other kinds return false with the value 0.
        /// </summary>
        private static bool TryGetInt32Property(JsonElement element, string propertyName, out int value)
        {
            value = 0;
            if (!element.TryGetProperty(propertyName, out var item))
            {
                return false;
            }

            if (item.ValueKind == JsonValueKind.Number)
            {
                return item.TryGetInt32(out value);
            }

            if (item.ValueKind == JsonValueKind.String && int.TryParse(item.GetString(), out var parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first search for the first object, in document order, that has all three raw axis
        /// values. Nested objects and array items are searched when the current object does not
        /// match. The out values are meaningful only when the method returns true.
        /// </summary>
        private static bool TryExtractImuAccelerationRaw(JsonElement element, out double x, out double y, out double z)
        {
            x = 0;
            y = 0;
            z = 0;

            if (element.ValueKind == JsonValueKind.Object)
            {
                if (TryReadRawAxisSet(element, out x, out y, out z))
                {
                    return true;
                }

                // Nested values are searched only after the current object fails, so a top-level
                // axis set wins over deeper ones.
                foreach (var property in element.EnumerateObject())
                {
                    if (TryExtractImuAccelerationRaw(property.Value, out x, out y, out z))
                    {
                        return true;
                    }
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in element.EnumerateArray())
                {
                    if (TryExtractImuAccelerationRaw(item, out x, out y, out z))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first search, in document order, for the first temperature under any of the listed
        /// names. Names match case-insensitively, so the single-letter "t" also matches "T" at any
        /// depth.
        /// </summary>
        private static bool TryExtractImuTemperatureC(JsonElement element, out double temperatureC)
        {
            temperatureC = 0;

            if (element.ValueKind == JsonValueKind.Object)
            {
                if (TryReadAnyPropertyAsDouble(
                        element,
                        new[]
                        {
                            "temperature_c",
                            "temp_c",
                            "imu_temperature_c",
                            "imu_temp_c",
                            "temperatureC",
                            "t"
                        },
                        out temperatureC))
                {
                    return true;
                }

                foreach (var property in element.EnumerateObject())
                {
                    if (TryExtractImuTemperatureC(property.Value, out temperatureC))
                    {
                        return true;
                    }
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var item in element.EnumerateArray())
                {
                    if (TryExtractImuTemperatureC(item, out temperatureC))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each axis accepts the bare names x, y and z as well as the raw-suffixed variants, so any
        /// nested object with x, y and z keys counts as an axis set.
        /// </summary>
        private static bool TryReadRawAxisSet(JsonElement element, out double x, out double y, out double z)
        {
            x = 0;
            y = 0;
            z = 0;

            return TryReadAxisTriple(
                       element,
                       new[] { "ax_raw", "raw_x", "x_raw", "x" },
                       new[] { "ay_raw", "raw_y", "y_raw", "y" },
                       new[] { "az_raw", "raw_z", "z_raw", "z" },
                       out x,
                       out y,
                       out z);
        }

        private static bool TryReadAxisTriple(
            JsonElement element,
            string[] xKeys,
            string[] yKeys,
            string[] zKeys,
            out double x,
            out double y,
            out double z)
        {
            // All three axes are always read, with no early exit, and the set counts only if every
            // axis was found.
            var hasX = TryReadAnyPropertyAsDouble(element, xKeys, out x);
            var hasY = TryReadAnyPropertyAsDouble(element, yKeys, out y);
            var hasZ = TryReadAnyPropertyAsDouble(element, zKeys, out z);
            return hasX && hasY && hasZ;
        }

        /// <summary>
        /// The outer loop runs over the object's properties and the inner loop over the candidates.
        /// The first property in document order that matches any candidate wins, not the first
        /// candidate in the list. A name match whose value does not convert is skipped and the
        /// search continues.
        /// </summary>
        private static bool TryReadAnyPropertyAsDouble(JsonElement element, string[] candidateNames, out double value)
        {
            value = 0;
            foreach (var property in element.EnumerateObject())
            {
                foreach (var candidateName in candidateNames)
                {
                    if (string.Equals(property.Name, candidateName, StringComparison.OrdinalIgnoreCase) &&
                        TryConvertJsonValueToDouble(property.Value, out value))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
