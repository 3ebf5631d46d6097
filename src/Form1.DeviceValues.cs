/*
 * Form1 members that read device values: JSON numbers and versions, the PT100, SPI log and IMU
 * calibration parts of a configuration read, the DWO maintenance defaults, and the COM port
 * clean-ups started from the Resources page.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1
    {
        /// <summary>
        /// The newest firmware this program knows; a newer one still connects, with a warning.
        /// </summary>
        private static readonly Version NewestKnownFirmwareVersion = new Version(2, 2, 0, 0);

        /// <summary>
        /// Accepts a JSON number or a string holding one (invariant culture); NaN and infinities
        /// are refused.
        /// </summary>
        internal static bool TryConvertJsonValueToDouble(JsonElement value, out double result)
        {
            result = 0;
            bool parsed = value.ValueKind == JsonValueKind.Number
                ? value.TryGetDouble(out result)
                : value.ValueKind == JsonValueKind.String
                  && double.TryParse(value.GetString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            if (parsed && !double.IsNaN(result) && !double.IsInfinity(result))
                return true;
            result = 0;
            return false;
        }

        /// <summary>
        /// Parses a version, with an optional "v" or "FW" prefix, and pads a missing build or
        /// revision with 0 as FirmwareCompatibilityProfile.Find does, so "2.1" equals "2.1.0".
        /// </summary>
        internal static bool TryParseComparableVersion(string text, out Version version)
        {
            version = null;
            string trimmed = (text ?? string.Empty).Trim();
            if (trimmed.StartsWith("FW", StringComparison.OrdinalIgnoreCase))
                trimmed = trimmed.Substring(2).Trim();
            else if (trimmed.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                trimmed = trimmed.Substring(1);
            if (!Version.TryParse(trimmed, out Version parsed))
                return false;
            version = new Version(parsed.Major, parsed.Minor, Math.Max(0, parsed.Build), Math.Max(0, parsed.Revision));
            return true;
        }

        /// <summary>
        /// Warns once per version when the connected firmware is newer than this program knows.
        /// Runs on the serial worker, so the message box is only queued to the UI thread.
        /// </summary>
        private void WarnIfFirmwareIsNewer(string firmwareVersion)
        {
            if (!TryParseComparableVersion(firmwareVersion, out Version version) || version <= NewestKnownFirmwareVersion)
                return;
            lock (_warnedNewerFirmwareVersions)
            {
                if (!_warnedNewerFirmwareVersions.Add(firmwareVersion))
                    return;
            }
            string text = "The logger runs firmware " + firmwareVersion + ", which is newer than this program knows ("
                + NewestKnownFirmwareVersion.ToString(3) + "). Some settings may not be shown; please check for a program update.";
            AppendDebug(text + Environment.NewLine);
            SafeInvoke(this, () => MessageBox.Show(this, text, "Newer firmware", MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        /// <summary>
        /// Applies the PT100 keys of a configuration read; keys that are missing or of another
        /// kind leave their controls unchanged.
        /// </summary>
        private void ApplyPt100Configuration(JsonElement data)
        {
            if (data.ValueKind != JsonValueKind.Object)
                return;
            if (data.TryGetProperty("pt100_en", out JsonElement enable) && enable.ValueKind == JsonValueKind.String)
            {
                string text = enable.GetString();
                SafeInvoke(PanelHWModules, () => PanelHWModules.I2C_MAX31865.Text = text);
            }
            if (data.TryGetProperty("sc18is606_en", out JsonElement bridge) && bridge.ValueKind == JsonValueKind.String)
            {
                string text = bridge.GetString();
                SafeInvoke(PanelHWModules, () => PanelHWModules.I2C_SC18IS606.Text = text);
            }
            if (data.TryGetProperty("pt100_sensor_type", out JsonElement sensor) && sensor.ValueKind == JsonValueKind.String)
            {
                string text = sensor.GetString();
                SafeInvoke(PanelPT100, () => PanelPT100.SensorType = text);
            }
            if (data.TryGetProperty("pt100_rate_hz", out JsonElement rate) && TryConvertJsonValueToDouble(rate, out double rateHz))
                SafeInvoke(PanelPT100, () => PanelPT100.SamplingRateHz = rateHz);
            if (data.TryGetProperty("pt100_offset", out JsonElement offset) && TryConvertJsonValueToDouble(offset, out double offsetC))
                SafeInvoke(PanelPT100, () => PanelPT100.OffsetC = offsetC);
            if (data.TryGetProperty("pt100_slope", out JsonElement slope) && TryConvertJsonValueToDouble(slope, out double slopeValue))
                SafeInvoke(PanelPT100, () => PanelPT100.Slope = slopeValue);
            if (TryGetInt32Property(data, "pt100_store_format", out int format))
            {
                string text = GetRs232StorageFormatDisplayName(format);
                SafeInvoke(PanelPT100, () => PanelPT100.PT100_store_format.Text = text);
            }
        }

        /// <summary>
        /// Selects the SPI log level, clamped to the 0..5 range the write sends.
        /// </summary>
        private void ApplySpiLogConfiguration(JsonElement data)
        {
            if (data.ValueKind != JsonValueKind.Object || !TryGetInt32Property(data, "log_spi_level", out int level))
                return;
            SafeInvoke(PanelDebugging.LogSPI, () =>
                PanelDebugging.LogSPI.SelectedIndex = Math.Max(0, Math.Min(Math.Min(5, PanelDebugging.LogSPI.Items.Count - 1), level)));
        }

        private void SetImuCalibrationConfigLabel(JsonElement data, string key, Label label, Func<double, string> format, Action<double> apply)
        {
            if (data.TryGetProperty(key, out JsonElement element) && TryConvertJsonValueToDouble(element, out double value))
            {
                SafeInvoke(label, () =>
                {
                    label.Text = format(value);
                    apply(value);
                });
            }
        }

        private static string FormatImuCalibrationOffsetText(double value)
        {
            return ((int)value).ToString("0", CultureInfo.InvariantCulture);
        }

        private static string FormatImuCalibrationGainText(double value)
        {
            return value.ToString("0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The complete write that puts the DWO settings back to their defaults, with RS232 port A
        /// without flow control (the ack handler then shows that port as plain RS232).
        /// </summary>
        private string CreateDwoMaintenanceDefaultsJson()
        {
            return JsonSerializer.Serialize(new
            {
                cfgWriteAvi = new
                {
                    rs232a_flow_ctrl = 0,
                    customer = new CustomerConfiguration { settings = new DwoSettings() }
                }
            });
        }

        private void PanelDWO_DefaultSettingsResetRequested(object sender, EventArgs e)
        {
            if (!IsSerialConnectionReady() || _pause || _firmwareUpdateInProgress
                || !ConfigReadisValid || _firmwareProfile == null)
            {
                MessageBox.Show(this, "Connect the device and wait until its configuration has been read.", "DWO defaults", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (_configurationWriteAwaitingAck || !string.IsNullOrEmpty(_lastConfigWriteJson)
                || _pt100CalibrationSavePending || _imuCalibrationWritePending
                || _dwoMaintenanceResetPending || IsConfigurationRestorePending()
                || PanelIMU.IsCalibrationTransferBusy)
            {
                MessageBox.Show(this, "Wait for the current configuration transfer to finish.", "DWO defaults", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(this, "All DWO settings will be set to their default values.", "Are you sure?",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;
            StartDwoMaintenanceReset();
        }

        private void CleanupLoggerComPorts(object sender, EventArgs e)
        {
            RunComPortCleanup("Remove the disconnected COM ports that were used by a logger? This needs administrator rights.",
                LoggerComPortCleanup.RemoveDisconnectedLoggerPorts);
        }

        private void CleanupAllSiliconLabsComPorts(object sender, EventArgs e)
        {
            RunComPortCleanup("Remove every disconnected COM port of the logger's USB-UART bridge? This needs administrator rights.",
                LoggerComPortCleanup.RemoveAllDisconnectedBridgePorts);
        }

        /// <summary>
        /// Asks first, then runs the clean-up off the UI thread with both buttons disabled, and
        /// shows its outcome on the Resources page.
        /// </summary>
        private void RunComPortCleanup(string question, Func<string> cleanup)
        {
            if (MessageBox.Show(this, question, "COM port clean-up", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            PanelResources.CleanupComPortsButton.Enabled = false;
            PanelResources.CleanupAllSiliconLabsButton.Enabled = false;
            PanelResources.ComPortCleanupStatus.Text = "Cleaning up...";
            Task.Run(() =>
            {
                string result;
                try { result = cleanup(); }
                catch (Exception ex) { result = "Clean-up failed: " + ex.Message; }
                SafeInvoke(PanelResources, () =>
                {
                    PanelResources.ComPortCleanupStatus.Text = result;
                    PanelResources.CleanupComPortsButton.Enabled = true;
                    PanelResources.CleanupAllSiliconLabsButton.Enabled = true;
                });
            });
        }
    }
}
