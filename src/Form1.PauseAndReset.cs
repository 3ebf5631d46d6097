/*
 * Lets the user pause or resume the serial link to the logger and send a hardware reset, and
 * converts logger setting codes to and from the texts shown in the form. Pausing and resetting
 * share the _pause and _serialResetInProgress flags and the text buffers with the serial code. For
 * that reason the incoming collector and the JSON queue are emptied under their locks. After a
 * reset on a port that is still open, a full configuration read is scheduled. The converters come
 * in pairs, and unknown input falls back to a default instead of throwing.
 */
using CyteTo.Properties;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using static System.Collections.Specialized.BitVector32;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Toggles between a manual pause and a reconnect request, depending on
        /// _manualComPauseActive. Clicks are ignored while a firmware update is in progress.
        /// </summary>
        private void COMstatus_Click_1(object sender, EventArgs e)
        {
            if (_firmwareUpdateInProgress)
                return;

            if (!_manualComPauseActive)
            {
                // The flags are raised before the buffers are cleared and the link is torn down,
                // so serial handlers see a paused, unusable port while HandleSerialDisconnect
                // runs. _serialResetInProgress is dropped only afterwards.
                _manualComPauseActive = true;
                _pause = true;
                _serialResetInProgress = true;
                COMportOKtoUse = false;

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

                HandleSerialDisconnect();
                _serialResetInProgress = false;
                UpdateComPauseAppearance();
                return;
            }

            // Resume path: the pause flags are cleared, but COMportOKtoUse stays false and the
            // cached configuration state is invalidated. This method opens no port itself.
            _manualComPauseActive = false;
            _pause = false;
            _serialResetInProgress = false;
            COMportOKtoUse = false;
            InvalidateConfigReadState();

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

            SafeInvoke(COMstatus, () => COMstatus.Text = "Reconnect...");
            SafeInvoke(COMstatus, () => COMstatus.BackColor = Color.Yellow);
        }

        private async void button1_Click(object sender, EventArgs e)
        {
            // The connection is captured once, so later checks can compare it with the current
            // _serialPort and ignore a port that was replaced during the awaits.
            SerialPortConnection connection = Volatile.Read(ref _serialPort);
            if (!IsSerialConnectionReady() || connection == null)
                return;

            bool previousPauseState = _pause;
            bool resetPulseSent = false;
            _pause = true;
            _serialResetInProgress = true;

            COMoutString = "";
            COMinString = "";

            // Queued writes are dropped so that no stale command reaches the logger around the
            // reset pulse.
            connection.CancelPendingWrites();

            try
            {
                await Task.Run(() =>
                {
                    // The pulse is skipped if the port was replaced in the meantime. In that case
                    // resetPulseSent stays false, which blocks the configuration read later on.
                    if (!ReferenceEquals(Volatile.Read(ref _serialPort), connection))
                        return;

                    connection.PulseReset();
                    resetPulseSent = true;
                });
            }
            catch (Exception ex)
            {
                LogSerialEvent(connection.PortName + " hardware reset", ex);
                HandleSerialFault(connection, "hardware reset", ex);
            }
            finally
            {
                // The 500 ms wait also runs after a failure, before the flags are released.
                await Task.Delay(500);
                _serialResetInProgress = false;
                // The pause stays on if it was on before, or if a manual pause or a firmware
                // update is now active. A reset therefore never lifts a pause that was set
                // elsewhere.
                _pause = previousPauseState || _manualComPauseActive || _firmwareUpdateInProgress;

                if (resetPulseSent &&
                    ReferenceEquals(Volatile.Read(ref _serialPort), connection) &&
                    connection.IsOpen)
                {
                    ScheduleFullConfigReadAfterHardwareReset();
                }
            }
        }


        /// <summary>
        /// Unknown codes are shown as "One file", so they read back as 0.
        /// </summary>
        static string GetFileMethodDisplayName(int value)
        {
            switch (value)
            {
                case 6: return "Defined by CAN";
                case 5: return "R117/R186 format";
                case 4: return "OFF";
                case 0: return "One file";
                case 1: return "New file each start";
                case 2: return "New file each day";
                case 3: return "New file each hour";
                default: return "One file";
            }
        }

        static int GetFileMethodValue(string displayName)
        {
            // Only "OFF" is matched without regard to case. Every other text must match exactly,
            // and unrecognised text gives 0.
            if (string.Equals(displayName, "OFF", StringComparison.OrdinalIgnoreCase))
                return 4;

            switch (displayName)
            {
                case "One file": return 0;
                case "New file each start": return 1;
                case "New file each day": return 2;
                case "New file each hour": return 3;
                case "R117/R186 format": return 5;
                case "Defined by CAN": return 6;
                default: return 0;
            }
        }

        static string GetRs232ProtocolDisplayName(int value)
        {
            switch (value)
            {
                case 2: return "Predefined sensor";
                case 1: return "GPS/GNSS (NMEA)";
                case 0:
                default: return "Raw UART";
            }
        }

        static int GetRs232ProtocolValue(string displayName)
        {
            switch (displayName)
            {
                case "Predefined sensor": return 2;
                case "GPS/GNSS (NMEA)":
                // The shorter text "GPS/NMEA" is also accepted as code 1, although only the longer
                // text is ever displayed.
                case "GPS/NMEA": return 1;
                case "Raw UART":
                default: return 0;
            }
        }

        static string GetRs232StorageFormatDisplayName(int value)
        {
            switch (value)
            {
                case 0: return "OFF";
                case 2: return "Timestamp Ascii";
                case 3: return "Timestamp Hex";
                case 4: return "Lorsatec HEX";
                // Code 1 and any unknown code are shown as "RAW".
                default: return "RAW";
            }
        }

        static int GetRs232StorageFormatValue(string displayName)
        {
            switch (displayName)
            {
                case "OFF": return 0;
                case "Timestamp Ascii": return 2;
                case "Timestamp Hex": return 3;
                case "Lorsatec HEX": return 4;
                case "RAW":
                // "Count", "RAW" and any unknown text all give code 1.
                case "Count":
                default: return 1;
            }
        }

        static uint GetGpsSampleRateMilliseconds(string displayText)
        {
            if (string.IsNullOrWhiteSpace(displayText))
                return GpsSampleRateMsDefault;

            // A comma is read as a decimal point, so "2,5 Hz" parses as 2.5.
            string text = displayText.Trim().Replace(',', '.');
            bool hasMilliseconds = text.IndexOf("ms", StringComparison.OrdinalIgnoreCase) >= 0;
            Match match = Regex.Match(text, @"[-+]?\d+(\.\d+)?");
            double value;
            if (!match.Success ||
                !double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                value <= 0.0)
            {
                return GpsSampleRateMsDefault;
            }

            // Without "ms" the number is read as a frequency: "5 Hz" gives 1000 / 5 = 200 ms. That
            // value is kept only if it lies between GpsSampleRateMsMin and GpsSampleRateMsMax; otherwise the
            // default is returned.
            double milliseconds = hasMilliseconds ? value : 1000.0 / value;
            uint result = (uint)Math.Round(milliseconds, MidpointRounding.AwayFromZero);
            if (result < GpsSampleRateMsMin || result > GpsSampleRateMsMax)
                return GpsSampleRateMsDefault;

            return result;
        }

        static string FormatGpsSampleRateText(uint sampleRateMs)
        {
            if (sampleRateMs < GpsSampleRateMsMin || sampleRateMs > GpsSampleRateMsMax)
                sampleRateMs = GpsSampleRateMsDefault;

            // A rate that is no longer than GpsSampleRateMsDefault and divides it evenly is shown
            // as the quotient in Hz. Any other rate is shown in ms.
            if (sampleRateMs <= GpsSampleRateMsDefault &&
                GpsSampleRateMsDefault % sampleRateMs == 0)
            {
                return (GpsSampleRateMsDefault / sampleRateMs).ToString(CultureInfo.InvariantCulture) + " Hz";
            }

            return sampleRateMs.ToString(CultureInfo.InvariantCulture) + " ms";
        }

        static uint GetRs232AggregationDelayMilliseconds(string displayText)
        {
            if (string.IsNullOrWhiteSpace(displayText))
                return 0;

            string text = displayText.Trim();
            if (text.EndsWith("ms", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(0, text.Length - 2).Trim();

            // Dots are removed as digit grouping, so "1.500 ms" becomes 1500.
            text = text.Replace(".", "");

            uint value;
            // Non-numeric text gives 0, and values above 60000 are capped at 60000.
            if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return 0;

            return Math.Min(value, Rs232AggregationDelayMsMax);
        }
    }
}
