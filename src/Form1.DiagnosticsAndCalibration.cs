/*
 * Handles three request-and-reply exchanges with the logger over JSON commands: reading reset
 * diagnostics, storing accelerometer offset and gain calibration, and running the mounting-angle
 * calibration in level, tilted or driving mode. Each exchange sends a command through
 * SendJsonCommand and records its progress in form fields, either a pending flag with a UTC
 * deadline or a running timer. It is then finished by whichever comes first: a matching parsed
 * reply handled by a TryHandle method, or a deadline check in a Check method. Fields are cleared
 * on the caller's thread, while panel updates are passed through SafeInvoke so they run on the UI
 * thread.
 */
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Clears the pending flag before queuing the UI update, so a reply whose handler runs on
        /// the UI thread afterwards finds nothing pending and leaves this text in place.
        /// </summary>
        private void CompleteResetDiagnosticsRead(string text)
        {
            _resetDiagnosticsPending = false;
            SafeInvoke(this, () =>
            {
                PanelDebugging?.SetResetDiagnostics(text, false);
            });
        }

        /// <summary>
        /// Has an effect only when a read is pending and the deadline has been reached; otherwise
        /// it returns without doing anything, so calling it repeatedly is harmless.
        /// </summary>
        private void CheckResetDiagnosticsTimeout()
        {
            if (!_resetDiagnosticsPending || DateTime.UtcNow < _resetDiagnosticsDeadlineUtc)
            {
                return;
            }

            CompleteResetDiagnosticsRead("No response. Check the connection and whether the firmware supports reset diagnostics.");
        }

        /// <summary>
        /// Only a JSON object whose cfgReadAvi member is an object with param "resetinfo" is
        /// accepted, and only while a read is pending, so any incoming message can be offered here.
        /// The text is formatted on the caller's thread, and the flag is tested again on the UI
        /// thread because a timeout may have ended the read in the meantime.
        /// </summary>
        private void TryHandleResetDiagnosticsResponse(JsonElement root)
        {
            if (!_resetDiagnosticsPending
                || root.ValueKind != JsonValueKind.Object
                || !root.TryGetProperty("cfgReadAvi", out var read)
                || read.ValueKind != JsonValueKind.Object
                || TryGetStringProperty(read, "param", string.Empty) != "resetinfo")
            {
                return;
            }

            var resetText = FormatResetDiagnostics(read);
            SafeInvoke(this, () =>
            {
                if (!_resetDiagnosticsPending)
                {
                    return;
                }

                _resetDiagnosticsPending = false;
                PanelDebugging.SetResetDiagnostics(resetText, false);
            });
        }

        /// <summary>
        /// Validates the reply in two stages, because stored and current are only needed when ready
        /// is true. For example, reply {"boot":1,"ready":false} gives "Current boot reason: Power
        /// on" plus the RTC note. Reply {"boot":3,"ready":true,"stored":128,"current":true} gives
        /// "Task watchdog (0x80)" and "Yes".
        /// </summary>
        private static string FormatResetDiagnostics(JsonElement response)
        {
            // && binds tighter than ||, so the final clause rejects a ready value only when it is
            // neither true nor false.
            if (!response.TryGetProperty("reply", out var reply)
                || reply.ValueKind != JsonValueKind.Object
                || !reply.TryGetProperty("boot", out var bootElement)
                || bootElement.ValueKind != JsonValueKind.Number
                || !bootElement.TryGetInt32(out var boot)
                || !reply.TryGetProperty("ready", out var readyElement)
                || readyElement.ValueKind != JsonValueKind.True
                    && readyElement.ValueKind != JsonValueKind.False)
            {
                return "Invalid reset diagnostics response. Please try again.";
            }

            var bootText = "Current boot reason: " + ResetBootReasonText(boot);
            if (!readyElement.GetBoolean())
            {
                return bootText + Environment.NewLine
                    + "Stored fault: RTC diagnostics unavailable or not ready." + Environment.NewLine
                    + "Read again after checking the RTC module.";
            }

            // stored must be an integer from 0 to 255, which keeps StoredResetFaultText to a
            // byte-sized code, and current must be a JSON boolean.
            if (!reply.TryGetProperty("stored", out var storedElement)
                || storedElement.ValueKind != JsonValueKind.Number
                || !storedElement.TryGetInt32(out var stored)
                || stored < 0 || stored > 255
                || !reply.TryGetProperty("current", out var currentElement)
                || currentElement.ValueKind != JsonValueKind.True
                    && currentElement.ValueKind != JsonValueKind.False)
            {
                return "Invalid reset diagnostics response. Please try again.";
            }

            // When stored is 0, the current-boot line shows n/a instead of the current flag.
            return bootText + Environment.NewLine
                + "Stored fault: " + StoredResetFaultText(stored) + Environment.NewLine
                + "Stored fault belongs to current boot: " + (stored == 0
                    ? "n/a (no stored fault)"
                    : (currentElement.GetBoolean() ? "Yes" : "No")) + Environment.NewLine
                + "Reading does not clear the stored fault.";
        }

        /// <summary>
        /// Maps the boot reason by array index. A value outside the table, such as -1 or 16, is
        /// still shown with its number, for example "Unknown (16)".
        /// </summary>
        private static string ResetBootReasonText(int reason)
        {
            string[] reasons =
            {
                "Unknown", "Power on", "External reset", "Software restart", "Panic / exception",
                "Interrupt watchdog", "Task watchdog", "Other watchdog", "Wake from deep sleep",
                "Brown-out", "SDIO reset", "USB peripheral reset", "JTAG reset", "eFuse error",
                "Power glitch", "CPU lockup"
            };
            return reason >= 0 && reason < reasons.Length
                ? reasons[reason]
                : "Unknown (" + reason + ")";
        }

        /// <summary>
        /// Codes not listed fall back to a generic name. The hex suffix uses at least two uppercase
        /// digits, so 131 gives "Panic / exception (0x83)" and 200 gives "Unknown stored event
        /// (0xC8)".
        /// </summary>
        private static string StoredResetFaultText(int code)
        {
            string name;
            switch (code)
            {
                case 0: name = "None"; break;
                case 1: name = "USB data write error"; break;
                case 2: name = "USB debug write error"; break;
                case 3: name = "USB data flush error"; break;
                case 4: name = "USB data sync error"; break;
                case 5: name = "USB benchmark error"; break;
                case 6: name = "USB debug flush error"; break;
                case 7: name = "USB data reopen error"; break;
                case 8: name = "USB debug sync error"; break;
                case 9: name = "USB data close error"; break;
                case 128: name = "Task watchdog"; break;
                case 129: name = "Interrupt watchdog"; break;
                case 130: name = "Other watchdog"; break;
                case 131: name = "Panic / exception"; break;
                case 132: name = "Brown-out"; break;
                default: name = "Unknown stored event"; break;
            }
            return name + " (0x" + code.ToString("X2") + ")";
        }
        /// <summary>
        /// Calibration transfers are refused while communication is paused or a firmware update is
        /// running, even if the serial link itself is ready.
        /// </summary>
        private bool CanTransferImuCalibration()
        {
            if (_pause || _firmwareUpdateInProgress)
            {
                return false;
            }

            return IsSerialConnectionReady();
        }

        /// <summary>
        /// A read is refused unless the logger is connected, a valid configuration has already been
        /// read, and no configuration read or write is outstanding. A non-empty
        /// _lastConfigWriteJson marks a write still in flight. The reply is not handled in this
        /// method.
        /// </summary>
        private void PanelIMU_CalibrationReadRequested(object sender, EventArgs e)
        {
            if (!CanTransferImuCalibration())
            {
                PanelIMU.FailCalibrationOperation("Connect the logger and resume communication first.");
                return;
            }

            if (!ConfigReadisValid || _configReadPending || !string.IsNullOrEmpty(_lastConfigWriteJson))
            {
                PanelIMU.FailCalibrationOperation("Wait for the current configuration transfer, then try again.");
                return;
            }

            // Requests the full configuration rather than only the IMU fields.
            SendJsonCommand("{\"cfgReadAvi\":{\"param\":\"all\"}}");
        }

        /// <summary>
        /// Builds the configuration-write command from the three offsets and three gains carried in
        /// the panel's event arguments.
        /// </summary>
        private static string CreateImuCalibrationWriteJson(Panel_IMU.ImuCalibrationStoreRequestedEventArgs e)
        {
            return JsonSerializer.Serialize(new ImuCalibrationConfigWrapper
            {
                cfgWriteAvi = new ImuCalibrationConfigStruct
                {
                    imu_acc_offset_x = e.OffsetX,
                    imu_acc_offset_y = e.OffsetY,
                    imu_acc_offset_z = e.OffsetZ,
                    imu_acc_gain_x = e.GainX,
                    imu_acc_gain_y = e.GainY,
                    imu_acc_gain_z = e.GainZ
                }
            });
        }

        /// <summary>
        /// Uses the same guards as the read, so at most one configuration transfer is outstanding
        /// at a time.
        /// </summary>
        private void BeginImuCalibrationStore(Panel_IMU.ImuCalibrationStoreRequestedEventArgs e)
        {
            if (!CanTransferImuCalibration())
            {
                PanelIMU.FailCalibrationOperation("Connect the logger and resume communication first.");
                return;
            }

            if (!ConfigReadisValid || _configReadPending || !string.IsNullOrEmpty(_lastConfigWriteJson))
            {
                PanelIMU.FailCalibrationOperation("Wait for the current configuration transfer, then try again.");
                return;
            }

            // Storing the command before sending it makes later transfer requests see a write in
            // flight until CompleteImuCalibrationSave clears it.
            _lastConfigWriteJson = CreateImuCalibrationWriteJson(e);
            _configWriteRetryCount = 0;
            // Gives the logger 5 seconds to confirm; CheckImuCalibrationTimeout fails the save
            // once this passes.
            _imuCalibrationWriteDeadlineUtc = DateTime.UtcNow.AddSeconds(5.0);
            _imuCalibrationWritePending = true;
            SendJsonCommand(_lastConfigWriteJson);
        }

        /// <summary>
        /// Returns early when no save is pending, so a confirmation arriving after a timeout, or a
        /// second completion, never reaches the panel twice. Write state is reset before the UI
        /// update is queued. A null message falls back to the generic failure text.
        /// </summary>
        private void CompleteImuCalibrationSave(bool success, string message = null)
        {
            if (!_imuCalibrationWritePending)
            {
                return;
            }

            _imuCalibrationWritePending = false;
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            SafeInvoke(this, () =>
            {
                if (success)
                {
                    PanelIMU.ConfirmCalibrationSaved();
                }
                else
                {
                    PanelIMU.FailCalibrationOperation(message ?? "ESP could not save the calibration.");
                }
            });
        }

        /// <summary>
        /// Takes effect only when called at or after the 5-second deadline set in
        /// BeginImuCalibrationStore while the save is still pending.
        /// </summary>
        private void CheckImuCalibrationTimeout()
        {
            if (_imuCalibrationWritePending && DateTime.UtcNow >= _imuCalibrationWriteDeadlineUtc)
            {
                CompleteImuCalibrationSave(false, "No save confirmation from ESP. Read values or try again.");
            }
        }
        
        /// <summary>
        /// Starts the level XY calibration, which uses no tilt, no verify-only mode and no drive.
        /// </summary>
        private void StartDwoMountingXY(object sender, EventArgs e)
        {
            StartDwoMounting(tilt: false, verify: false);
        }
        /// <summary>
        /// Sets the mode fields, deadline and status before sending the start command, so the first
        /// poll and any early reply already see the current mode. The timer is started before the
        /// command is sent, so TryHandleDwoMountingResponse accepts a reply that arrives
        /// immediately.
        /// </summary>
        private void StartDwoMounting(bool tilt, bool verify, bool drive = false)
        {
            if (!IsSerialConnectionReady())
            {
                PanelDWO.SetMountingXYStatus("Connect to a DWO logger first.");
                return;
            }
            // The timer is created once and reused across runs. Adding it to components ties its
            // disposal to the form's container.
            if (_dwoMountTimer == null)
            {
                _dwoMountTimer = new System.Windows.Forms.Timer(components) { Interval = 500 };
                // The tick reads _dwoMountDrive and _dwoMountTilt on every call, so a later run in
                // a different mode polls the matching status key without creating a new timer.
                _dwoMountTimer.Tick += (s, args) =>
                {
                    // Every 500 ms, the run is abandoned if the connection drops or the deadline
                    // passes; otherwise the mode's status is requested. With the 35-second
                    // deadline, that is at most about 70 polls.
                    if (!IsSerialConnectionReady() || DateTime.UtcNow > _dwoMountDeadline)
                    {
                        _dwoMountTimer.Stop();
                        PanelDWO.SetMountingTiltCountdown(null);
                        PanelDWO.SetMountingXYStatus("Calibration response missing. Read configuration before retrying.");
                        return;
                    }
                    SendJsonCommand("{\"cfgCmdAvi\":{\""
                        + (_dwoMountDrive ? "dwo_mount_z_drive_status" : (_dwoMountTilt ? "dwo_mount_z_tilt_status" : "dwo_mount_xy_status"))
                        + "\":true}}");
                };
            }
            _dwoMountTilt = tilt;
            _dwoMountDrive = drive;
            // Drive-In gets 200 seconds, which covers the logger's 3-minute drive timeout. Level
            // and tilted runs get 35 seconds.
            _dwoMountDeadline = DateTime.UtcNow.AddSeconds(drive ? 200 : 35);
            // Clears any countdown left by an earlier run before the new status is shown.
            PanelDWO.SetMountingTiltCountdown(null);
            PanelDWO.SetMountingXYStatus(
                drive ? "Stop vehicle; waiting for logger..." : (tilt ? "Hold tilted; waiting for logger to start..." : "Waiting for logger to start XY calibration..."), true);
            _dwoMountTimer.Start();
            string param = drive ? "dwo_mount_z_drive" : (tilt ? "dwo_mount_z_tilt" : "dwo_mount_xy");
            // Verify-only mode sends the string "verify" instead of true, so a tilt check sends
            // {"cfgCmdAvi":{"dwo_mount_z_tilt":"verify"}}.
            SendJsonCommand("{\"cfgCmdAvi\":{\"" + param + "\":" + (verify ? "\"verify\"" : "true") + "}}");
        }
        /// <summary>
        /// All values are parsed into locals on the caller's thread, and only the lambda touches
        /// the timer and panel. Defaults apply when the logger omits a field: elapsed 0 ms and
        /// duration 15000 ms.
        /// </summary>
        private void TryHandleDwoMountingResponse(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object) return;
            // Accepts the command object either at top level or wrapped in a cfgReply-Avi object.
            if (root.TryGetProperty("cfgReply-Avi", out var reply) && reply.ValueKind == JsonValueKind.Object) root = reply;
            if (!root.TryGetProperty("cfgCmdAvi", out var command)) return;
            string param = TryGetStringProperty(command, "param", "");
            // Ignores every command reply except the three mounting-calibration parameters.
            if (param != "dwo_mount_xy" && param != "dwo_mount_z_tilt" && param != "dwo_mount_z_drive") return;
            bool tilt = param == "dwo_mount_z_tilt";
            bool drive = param == "dwo_mount_z_drive";
            int phase = 0;
            double speed = 0;
            string state = TryGetStringProperty(command, "status", ""), reason = "";
            int elapsed = 0, duration = 15000;
            bool verify = false;
            float? x = null, y = null;
            float? z = null, mountingTemperature = null;
            DwoOrientation? longitudinal = null, lateral = null;
            if (command.TryGetProperty("reply", out var cmdReply) && cmdReply.ValueKind == JsonValueKind.Object)
            {
                reason = TryGetStringProperty(cmdReply, "reason", "");
                if (cmdReply.TryGetProperty("temperature_c", out var temperatureElement)
                    && temperatureElement.TryGetSingle(out var temperature)
                    && !float.IsNaN(temperature) && !float.IsInfinity(temperature))
                {
                    mountingTemperature = temperature;
                }
                if (cmdReply.TryGetProperty("drive_phase", out var phaseElement)) phaseElement.TryGetInt32(out phase);
                if (cmdReply.TryGetProperty("speed_kmh", out var speedElement)) speedElement.TryGetDouble(out speed);
                if (cmdReply.TryGetProperty("elapsed_ms", out var elapsedElement)) elapsedElement.TryGetInt32(out elapsed);
                // A duration that is missing, zero or negative, or above 180000 ms keeps the 15000
                // ms default, which bounds the countdown.
                if (cmdReply.TryGetProperty("duration_ms", out var durationElement) && durationElement.TryGetInt32(out int parsedDuration) && parsedDuration > 0 && parsedDuration <= 180000) duration = parsedDuration;
                // Verify-only is set only by a literal JSON true; any other value counts as a
                // normal run.
                verify = cmdReply.TryGetProperty("verify_only", out var verifyElement) && verifyElement.ValueKind == JsonValueKind.True;
                // A Z result is taken only from a successful tilt or drive run and only if it is
                // finite. The orientations are read only alongside a valid Z and only when their
                // integers are defined DwoOrientation values.
                if (state == "ok" && (tilt || drive) && cmdReply.TryGetProperty("MountResultZ", out var zElement) && zElement.TryGetSingle(out var rz) && !float.IsNaN(rz) && !float.IsInfinity(rz))
                {
                    z = rz;
                    if (cmdReply.TryGetProperty("OrientationLong", out var orientationLongElement) && orientationLongElement.TryGetInt32(out var orientationLong) && Enum.IsDefined(typeof(DwoOrientation), orientationLong)) longitudinal = (DwoOrientation)orientationLong;
                    if (cmdReply.TryGetProperty("OrientationLat", out var orientationLatElement) && orientationLatElement.TryGetInt32(out var orientationLat) && Enum.IsDefined(typeof(DwoOrientation), orientationLat)) lateral = (DwoOrientation)orientationLat;
                }
                // X and Y are taken only from a successful level run, and only when both are
                // present and finite.
                if (state == "ok" && !tilt && !drive
                    && cmdReply.TryGetProperty("MountResultX", out var xElement)
                    && cmdReply.TryGetProperty("MountResultY", out var yElement)
                    && xElement.TryGetSingle(out var rx) && yElement.TryGetSingle(out var ry)
                    && !float.IsNaN(rx) && !float.IsInfinity(rx) && !float.IsNaN(ry) && !float.IsInfinity(ry))
                {
                    x = rx;
                    y = ry;
                }
            }
            SafeInvoke(this, () =>
            {
                // Drops the reply if the timer has stopped, meaning the run already ended or timed
                // out, or if its mode differs from the current run, such as a late tilt reply
                // during an XY run.
                if (_dwoMountTimer == null || !_dwoMountTimer.Enabled || tilt != _dwoMountTilt || drive != _dwoMountDrive) return;
                bool active = state == "started" || state == "progress" || state == "saving";
                // Any state other than started, progress or saving ends polling, including ok and
                // failures.
                if (!active) _dwoMountTimer.Stop();
                string status;
                // Maps the failure reason to user text. An empty or unlisted reason gives the
                // default, and this text is shown only when no progress or result message applies.
                switch (reason)
                {
                    case "not_ready_or_busy": status = "DWO/IMU unavailable or calibration already running."; break;
                    case "not_dwo": status = "DWO is not active. Write DWO configuration and reboot."; break;
                    case "calibration_busy": status = "A calibration is already running. Wait for it to finish."; break;
                    case "invalid_parameters": status = "Request or calibration settings invalid. Check firmware and settings."; break;
                    case "start_failed": status = "Logger could not start calibration. Check its log."; break;
                    case "imu_unavailable": status = "IMU data missing. Check the sensor and retry."; break;
                    case "temperature_unavailable": status = "IMU temperature unavailable. Calibration not started; check the sensor and retry."; break;
                    case "gps_unavailable": status = "GPS fix/speed missing. Check GPS and retry."; break;
                    case "drive_timeout": status = "Drive-In timed out after 3 minutes. Retry."; break;
                    case "drive_interrupted": status = "Acceleration during braking. Repeat Drive-In."; break;
                    case "insufficient_braking": status = "Braking vector too small. Repeat Drive-In."; break;
                    case "movement": status = "Too much movement. Keep the logger still and retry."; break;
                    case "invalid_gravity":
                    case "invalid_sample": status = "Invalid acceleration. Check IMU calibration."; break;
                    case "insufficient_samples": status = "Too few IMU samples. Check sampling settings."; break;
                    case "insufficient_tilt": status = "Tilt is too small. Incline in travel direction and retry."; break;
                    case "save_failed": status = "Could not save calibration. Read configuration and retry."; break;
                    case "no_memory": status = "Logger memory unavailable. Retry calibration."; break;
                    default: status = "No valid calibration result received."; break;
                }
                // Rounds the remaining time up to whole seconds after clamping elapsed to the
                // range 0 to duration. For example, duration 15000 and elapsed 4200 give (10800 +
                // 999) / 1000 = 11, and elapsed 15000 gives 0.
                int remainingSeconds = (duration - Math.Max(0, Math.Min(duration, elapsed)) + 999) / 1000;
                // Picks the message in this order: saving, then an active run, then a Z result,
                // then an XY result, then the reason text. An active Drive-In shows phase 0 as
                // stop, phase 1 as accelerate and any other phase as brake, followed by the speed.
                // Other active runs show the countdown. A verify result shows its angles with "not
                // saved".
                string display = state == "saving" ? (verify ? "Finishing verification..." : ((tilt || drive) ? "Saving Z calibration..." : "Saving XY calibration..."))
                    : active ? (drive ? ((phase == 0 ? "Stop vehicle (max. 1 km/h)" : phase == 1 ? "Accelerate to 40 km/h" : "Brake now to stop") + " | " + speed.ToString("F1", CultureInfo.CurrentCulture) + " km/h") : ((tilt ? "Hold tilted: " : "Keep still: ") + remainingSeconds + " s remaining"))
                    : (state == "ok" && (tilt || drive) && z.HasValue ? (verify ? ((drive ? "Drive-In check: Z=" : "Tilt check: Z=") + Panel_DWO.FormatMountAngle(z.Value) + " degrees; not saved.") : "Z calibration and orientations saved in logger (degrees).")
                    : (state == "ok" && x.HasValue && y.HasValue ? (verify ? ("XY check: X=" + Panel_DWO.FormatMountAngle(x.Value) + ", Y=" + Panel_DWO.FormatMountAngle(y.Value) + " deg; not saved.") : "XY calibration saved in logger (degrees).") : status));
                // Temperature reasons have no entry in the switch above, so they are added as a
                // suffix to whatever message was chosen.
                if (reason == "too_cold_verify_only") display += " | below 20 C (too cold)";
                else if (reason == "too_warm_verify_only") display += " | above 40 C (too warm)";
                bool temperatureThresholdReason = reason == "too_cold_verify_only" || reason == "too_warm_verify_only";
                // The IMU temperature is appended only for the two temperature-threshold reasons,
                // and only if the reply contained a finite value.
                if (mountingTemperature.HasValue && temperatureThresholdReason) display += " | IMU: "
                    + mountingTemperature.Value.ToString("F1", CultureInfo.CurrentCulture) + " C";
                if (active && verify && state != "saving") display += " | Verify only - not saved";
                // In verify mode every angle and orientation is passed as null, so checked values
                // appear only in the text and never in the panel's result fields.
                PanelDWO.SetMountingXYStatus(display, active, verify ? (float?)null : x, verify ? (float?)null : y, verify ? (float?)null : z, verify ? (DwoOrientation?)null : longitudinal, verify ? (DwoOrientation?)null : lateral);
                // Only a tilted run that is started or in progress shows the separate countdown;
                // every other state clears it.
                PanelDWO.SetMountingTiltCountdown(tilt && (state == "started" || state == "progress") ? (int?)remainingSeconds : null);
            });
        }
    }
}
