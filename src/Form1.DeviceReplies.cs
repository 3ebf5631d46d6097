/*
 * Turns the logger's JSON replies into panel text and sends commands out over the serial write
 * queue. Each TryHandle method first runs a cheap substring test on the raw reply text, then
 * checks the param of cfgReadAvi (or cfgCmdAvi) exactly, and hands a match to a panel through
 * SafeInvoke. The USB write benchmark keeps running totals in fields guarded by
 * _usbWriteBenchmarkSync: they are reset before a series, each finished run's max delay and mean
 * speed are added, and the totals are formatted under the per-run report. The awaiting flags for
 * ping, CAN loss and GPS status are cleared here once their reply arrives. Outgoing text goes
 * through SendJsonCommand or SendRawSerialText, which fail any pending calibration saves when no
 * connection accepts the write.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Text.Json;
using System.Text;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Media; // SystemSounds

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maps a CAN storage format label to its numeric code and reports through destination
        /// whether logging is on: 0 for "OFF" and 1 for everything else. Any label not listed, null
        /// included, returns code 0 while destination stays 1, so an unknown label is not the same
        /// as "OFF". Example: "NMEA0183" gives 3 with destination 1.
        /// </summary>
        private static int GetCanStorageFormatValue(string? displayName, out int destination)
        {
            destination = 1;

            switch (displayName)
            {
                case "OFF":
                    destination = 0;
                    return 0;
                case "Vector (ASC)":
                    return 1;
                case "Lorsatec (HEX)":
                    return 2;
                case "NMEA alike":
                case "NMEA0183":
                    return 3;
                case CanFormatCsvHugDisplayName:
                    return 4;
                default:
                    return 0;
            }
        }

        private static string FormatMscDiagnosticMegabytes(JsonElement reply)
        {
            // Builds a two-decimal size string from the first usable source, in a fixed order: the
            // k field divided by 1024, then the b field divided by 1024 squared, then the r and z
            // fields. Each field must be a JSON number that fits an unsigned 64-bit integer; a
            // negative or fractional value fails TryGetUInt64, and the next source is tried.
            // Example: k = 2048 gives "2.00", and with no k, b = 1048576 gives "1.00". Invariant
            // culture keeps the decimal point whatever the Windows locale. When no source applies,
            // the result is "n/a".
            if (reply.TryGetProperty("k", out JsonElement totalKElement)
                && totalKElement.ValueKind == JsonValueKind.Number
                && totalKElement.TryGetUInt64(out ulong totalK))
            {
                return (totalK / 1024.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (reply.TryGetProperty("b", out JsonElement totalBytesElement)
                && totalBytesElement.ValueKind == JsonValueKind.Number
                && totalBytesElement.TryGetUInt64(out ulong totalBytes))
            {
                return (totalBytes / (1024.0 * 1024.0)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }

            if (reply.TryGetProperty("r", out JsonElement blockCountElement)
                && blockCountElement.ValueKind == JsonValueKind.Number
                && blockCountElement.TryGetUInt64(out ulong blockCount)
                && reply.TryGetProperty("z", out JsonElement blockSizeElement)
                && blockSizeElement.ValueKind == JsonValueKind.Number
                && blockSizeElement.TryGetUInt64(out ulong blockSize))
            {
                double total = (double)blockCount * blockSize;
                return (total / (1024.0 * 1024.0)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }

            return "n/a";
        }

        /// <summary>
        /// Finds the benchmark payload either at the top level as cfgCmdAvi or nested as
        /// cfgReply-Avi.cfgCmdAvi, checking the top level first. A top-level cfgCmdAvi is accepted
        /// whatever its JSON kind, while the nested path requires cfgReply-Avi to be an object. On
        /// false the out value is default and must not be read.
        /// </summary>
        private static bool TryGetUsbWriteBenchmarkCommand(JsonElement root, out JsonElement cfgCmdAvi)
        {
            cfgCmdAvi = default;

            // TryGetProperty throws on an element that is not an object, so arrays, strings and
            // null roots are rejected before any lookup.
            if (root.ValueKind != JsonValueKind.Object)
                return false;

            if (root.TryGetProperty("cfgCmdAvi", out cfgCmdAvi))
                return true;

            if (root.TryGetProperty("cfgReply-Avi", out JsonElement configReplyAvi)
                && configReplyAvi.ValueKind == JsonValueKind.Object
                && configReplyAvi.TryGetProperty("cfgCmdAvi", out cfgCmdAvi))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the totals for a new benchmark series under the same lock that
        /// AddUsbWriteBenchmarkResult and GetUsbWriteBenchmarkAccumulation take, so no reader sees
        /// a half-reset set of values. The stop flag is not touched here;
        /// SetUsbWriteBenchmarkStopRequested handles it separately.
        /// </summary>
        private void ResetUsbWriteBenchmarkAccumulation()
        {
            lock (_usbWriteBenchmarkSync)
            {
                _usbWriteBenchmarkCompletedRuns = 0;
                // The has-delay flag, not a zero maximum, marks that no delay has been seen yet,
                // so a real 0 ms run still counts as a value.
                _usbWriteBenchmarkHasDelay = false;
                _usbWriteBenchmarkMaxDelayMs = 0;
                _usbWriteBenchmarkSpeedSumBitsPerSecond = 0.0;
                _usbWriteBenchmarkSpeedSampleCount = 0;
            }
        }

        /// <summary>
        /// The stop flag shares _usbWriteBenchmarkSync with the totals and is only set and read
        /// through this method and the next.
        /// </summary>
        private void SetUsbWriteBenchmarkStopRequested(bool stopRequested)
        {
            lock (_usbWriteBenchmarkSync)
            {
                _usbWriteBenchmarkStopRequested = stopRequested;
            }
        }

        private bool IsUsbWriteBenchmarkStopRequested()
        {
            lock (_usbWriteBenchmarkSync)
            {
                return _usbWriteBenchmarkStopRequested;
            }
        }

        /// <summary>
        /// Records one finished run and returns the updated totals in a single locked step, so the
        /// returned counts always match what was stored even if another run is added at the same
        /// time. Every call counts as a run, even one with neither value. Delay keeps the largest
        /// value seen; speed is a plain mean over the runs that supplied one. Example: delays 12,
        /// none, 30 and speeds 80, none, 96 give 3 runs, a maximum of 30 ms and an average of 88.
        /// </summary>
        private void AddUsbWriteBenchmarkResult(
            int? maxDelayMs,
            double? averageSpeedBitsPerSecond,
            out int completedRuns,
            out int? cumulativeMaxDelayMs,
            out double? cumulativeAverageSpeedBitsPerSecond)
        {
            lock (_usbWriteBenchmarkSync)
            {
                _usbWriteBenchmarkCompletedRuns++;

                if (maxDelayMs.HasValue)
                {
                    // The first delay is taken as it is, even if it is below the zeroed field;
                    // later delays replace it only when they are larger.
                    if (!_usbWriteBenchmarkHasDelay || maxDelayMs.Value > _usbWriteBenchmarkMaxDelayMs)
                        _usbWriteBenchmarkMaxDelayMs = maxDelayMs.Value;
                    _usbWriteBenchmarkHasDelay = true;
                }

                if (averageSpeedBitsPerSecond.HasValue)
                {
                    _usbWriteBenchmarkSpeedSumBitsPerSecond += averageSpeedBitsPerSecond.Value;
                    _usbWriteBenchmarkSpeedSampleCount++;
                }

                completedRuns = _usbWriteBenchmarkCompletedRuns;
                cumulativeMaxDelayMs = _usbWriteBenchmarkHasDelay ? _usbWriteBenchmarkMaxDelayMs : (int?)null;
                // With no speed samples the average is null, so there is no division by zero.
                cumulativeAverageSpeedBitsPerSecond = _usbWriteBenchmarkSpeedSampleCount > 0
                    ? _usbWriteBenchmarkSpeedSumBitsPerSecond / _usbWriteBenchmarkSpeedSampleCount
                    : (double?)null;
            }
        }

        /// <summary>
        /// Read-only snapshot of the same totals under the same lock, for redrawing the display
        /// without adding a run. It uses the same null rules as AddUsbWriteBenchmarkResult.
        /// </summary>
        private void GetUsbWriteBenchmarkAccumulation(out int completedRuns, out int? cumulativeMaxDelayMs, out double? cumulativeAverageSpeedBitsPerSecond)
        {
            lock (_usbWriteBenchmarkSync)
            {
                completedRuns = _usbWriteBenchmarkCompletedRuns;
                cumulativeMaxDelayMs = _usbWriteBenchmarkHasDelay ? _usbWriteBenchmarkMaxDelayMs : (int?)null;
                cumulativeAverageSpeedBitsPerSecond = _usbWriteBenchmarkSpeedSampleCount > 0
                    ? _usbWriteBenchmarkSpeedSumBitsPerSecond / _usbWriteBenchmarkSpeedSampleCount
                    : (double?)null;
            }
        }

        /// <summary>
        /// Appends a cumulative block and an optional repeat notice to the per-run text. The block
        /// is only written after at least one run. Each part is separated from earlier text by a
        /// blank line only when earlier text exists, so an empty input does not start with blank
        /// lines. Numbers use invariant culture, and speed keeps at most three decimals, so 88.1234
        /// becomes "88.123". TrimEnd removes the newline left by the last AppendLine.
        /// </summary>
        private static string AppendUsbWriteBenchmarkAccumulationDisplay(
            string text,
            int completedRuns,
            int? cumulativeMaxDelayMs,
            double? cumulativeAverageSpeedBitsPerSecond,
            bool startNextRun)
        {
            // A null text is treated as empty.
            StringBuilder sb = new StringBuilder(text ?? string.Empty);

            if (completedRuns > 0)
            {
                if (sb.Length > 0)
                    sb.AppendLine().AppendLine();

                sb.AppendLine("Kumuliert");
                sb.AppendLine("----------");
                sb.AppendLine("Durchlaeufe : " + completedRuns.ToString(System.Globalization.CultureInfo.InvariantCulture));
                sb.AppendLine("Delay max   : " + (cumulativeMaxDelayMs.HasValue
                    ? cumulativeMaxDelayMs.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ms"
                    : "n/a"));
                sb.AppendLine("Speed avg   : " + (cumulativeAverageSpeedBitsPerSecond.HasValue
                    ? cumulativeAverageSpeedBitsPerSecond.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " bits/s"
                    : "n/a"));
            }

            if (startNextRun)
            {
                if (sb.Length > 0)
                    sb.AppendLine().AppendLine();

                sb.AppendLine("Repeat: naechster Durchlauf startet.");
            }

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Renders one benchmark message as display text, choosing the branch by status, compared
        /// without regard to case. "started" shows the mode and phase plan, "progress" the current
        /// phase and block, "ok" adds the result tables, "error" shows the reason, and any other
        /// status falls through to a generic block. reply is used only when it is a JSON object;
        /// otherwise each branch prints its fixed n/a lines. cfgCmdAvi must itself be an object,
        /// since TryGetProperty throws on other kinds.
        /// </summary>
        private static string FormatUsbWriteBenchmarkDisplayText(string? status, JsonElement cfgCmdAvi)
        {
            StringBuilder sb = new StringBuilder();
            bool hasReply = cfgCmdAvi.TryGetProperty("reply", out JsonElement reply)
                && reply.ValueKind == JsonValueKind.Object;

            if (string.Equals(status, "started", StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine("USB Speedtest - gestartet");
                sb.AppendLine("Status: laeuft");
                if (hasReply)
                    AppendUsbWriteBenchmarkSummary(sb, reply);
                return sb.ToString().TrimEnd();
            }

            if (string.Equals(status, "progress", StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine("USB Speedtest - laeuft");
                sb.AppendLine("Status: progress");
                if (hasReply)
                {
                    sb.AppendLine("Mode: " + TryGetStringProperty(reply, "mode", "n/a"));
                    sb.AppendLine("Phase: " + FormatNumber(reply, "phase", "n/a") + " / " + FormatNumber(reply, "phases", "n/a"));
                    sb.AppendLine("Block: " + FormatNumber(reply, "block", "n/a") + " Bytes");
                }
                return sb.ToString().TrimEnd();
            }

            // With a reply, "ok" prints both the summary and the tables; without one it prints
            // only "Messwerte: n/a".
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine("USB Speedtest - abgeschlossen");
                sb.AppendLine("Status: ok");
                if (hasReply)
                {
                    AppendUsbWriteBenchmarkSummary(sb, reply);
                    AppendUsbWriteBenchmarkTables(sb, reply);
                }
                else
                {
                    sb.AppendLine("Messwerte: n/a");
                }
                return sb.ToString().TrimEnd();
            }

            if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine("USB Speedtest - Fehler");
                sb.AppendLine("Status: error");
                if (hasReply)
                {
                    sb.AppendLine("Reason: " + TryGetStringProperty(reply, "reason", "n/a"));
                    // Passing string.Empty as the fallback lets
                    // AppendUsbWriteBenchmarkOptionalLine drop every line the reply does not
                    // carry, so the error text lists only what the device sent.
                    AppendUsbWriteBenchmarkOptionalLine(sb, "Mode", TryGetStringProperty(reply, "mode", string.Empty));
                    AppendUsbWriteBenchmarkOptionalLine(sb, "Phase", FormatNumber(reply, "phase", string.Empty));
                    AppendUsbWriteBenchmarkOptionalLine(sb, "Block", FormatNumber(reply, "block", string.Empty), " Bytes");
                }
                else
                {
                    sb.AppendLine("Reason: n/a");
                }
                return sb.ToString().TrimEnd();
            }

            // Unknown or missing status: the raw status is echoed, or "n/a" when it is null or
            // whitespace.
            sb.AppendLine("USB Speedtest");
            sb.AppendLine("Status: " + (string.IsNullOrWhiteSpace(status) ? "n/a" : status));
            if (hasReply)
            {
                AppendUsbWriteBenchmarkOptionalLine(sb, "Reason", TryGetStringProperty(reply, "reason", string.Empty));
                AppendUsbWriteBenchmarkOptionalLine(sb, "Mode", TryGetStringProperty(reply, "mode", string.Empty));
                AppendUsbWriteBenchmarkOptionalLine(sb, "Phase", FormatNumber(reply, "phase", string.Empty));
                AppendUsbWriteBenchmarkOptionalLine(sb, "Block", FormatNumber(reply, "block", string.Empty), " Bytes");
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// The phase line reads as phase count times duration per phase, for example "3 x 2000 ms".
        /// </summary>
        private static void AppendUsbWriteBenchmarkSummary(StringBuilder text, JsonElement reply)
        {
            text.AppendLine("Mode: " + TryGetStringProperty(reply, "mode", "n/a"));
            text.AppendLine("Phasen: " + FormatNumber(reply, "phases", "n/a") + " x " + FormatNumber(reply, "duration_each_ms", "n/a") + " ms");
        }

        /// <summary>
        /// Writes a throughput table and a stall table, each with one row per block size present in
        /// the reply. If none of b512, b2048 or b4096 is an object, only "Messwerte: n/a" is
        /// written. The row writers skip absent block sizes, so a table can have fewer than three
        /// rows but always keeps its header.
        /// </summary>
        private static void AppendUsbWriteBenchmarkTables(StringBuilder text, JsonElement reply)
        {
            bool hasThroughput = HasUsbWriteBenchmarkPhase(reply, "b512")
                || HasUsbWriteBenchmarkPhase(reply, "b2048")
                || HasUsbWriteBenchmarkPhase(reply, "b4096");

            if (!hasThroughput)
            {
                text.AppendLine("Messwerte: n/a");
                return;
            }

            text.AppendLine();
            // The header widths match the row format strings below (5, 8, 12, 8, 6), so changing
            // one means changing the other.
            text.AppendLine("Block    MiB/s        Bytes   Writes     ms");
            text.AppendLine("----- -------- ------------ -------- ------");
            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b512", "512");
            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b2048", "2048");
            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b4096", "4096");

            text.AppendLine();
            // The stall table shows max_ms and the s10_pct, s50_pct and s100_pct fields under the
            // three threshold columns.
            text.AppendLine("Block   Max ms   >=10ms  >=50ms >=100ms");
            text.AppendLine("----- -------- -------- ------- -------");
            AppendUsbWriteBenchmarkStallRow(text, reply, "b512", "512");
            AppendUsbWriteBenchmarkStallRow(text, reply, "b2048", "2048");
            AppendUsbWriteBenchmarkStallRow(text, reply, "b4096", "4096");
        }

        private static bool HasUsbWriteBenchmarkPhase(JsonElement reply, string propertyName)
        {
            return reply.TryGetProperty(propertyName, out JsonElement phase)
                && phase.ValueKind == JsonValueKind.Object;
        }

        /// <summary>
        /// Takes the largest max_ms across the three block-size phases, rounded to whole
        /// milliseconds with halves going away from zero, so 12.5 becomes 13. A phase is skipped
        /// when it is missing, is not an object, or has no convertible max_ms. Returns false,
        /// leaving maxDelayMs at 0, when the reply is absent or no phase supplied a value.
        /// </summary>
        private static bool TryGetUsbWriteBenchmarkMaxDelayMs(JsonElement cfgCmdAvi, out int maxDelayMs)
        {
            maxDelayMs = 0;

            if (!cfgCmdAvi.TryGetProperty("reply", out JsonElement reply)
                || reply.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            bool found = false;
            foreach (string propertyName in new[] { "b512", "b2048", "b4096" })
            {
                if (reply.TryGetProperty(propertyName, out JsonElement phase)
                    && phase.ValueKind == JsonValueKind.Object
                    && phase.TryGetProperty("max_ms", out JsonElement maxMsElement)
                    && TryConvertJsonValueToDouble(maxMsElement, out double maxMs))
                {
                    int currentMaxMs = (int)Math.Round(maxMs, MidpointRounding.AwayFromZero);
                    // found makes the first value win outright, even a negative one; later values
                    // replace it only when they are larger.
                    if (!found || currentMaxMs > maxDelayMs)
                        maxDelayMs = currentMaxMs;
                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        /// Averages mib_s over the phases that report it, then multiplies by 8. Example: 10, 12 and
        /// 14 average to 12 and give 96. A phase without mib_s does not pull the mean down, because
        /// the divisor counts only phases that supplied a value. Returns false when no phase
        /// reports mib_s.
        /// </summary>
        private static bool TryGetUsbWriteBenchmarkAverageSpeedBitsPerSecond(JsonElement cfgCmdAvi, out double averageSpeedBitsPerSecond)
        {
            averageSpeedBitsPerSecond = 0.0;

            if (!cfgCmdAvi.TryGetProperty("reply", out JsonElement reply)
                || reply.ValueKind != JsonValueKind.Object)
            {
                return false;
            }

            double sumMiBPerSecond = 0.0;
            int sampleCount = 0;
            foreach (string propertyName in new[] { "b512", "b2048", "b4096" })
            {
                if (reply.TryGetProperty(propertyName, out JsonElement phase)
                    && phase.ValueKind == JsonValueKind.Object
                    && phase.TryGetProperty("mib_s", out JsonElement mibPerSecondElement)
                    && TryConvertJsonValueToDouble(mibPerSecondElement, out double miBPerSecond))
                {
                    sumMiBPerSecond += miBPerSecond;
                    sampleCount++;
                }
            }

            if (sampleCount <= 0)
                return false;

            averageSpeedBitsPerSecond = (sumMiBPerSecond / sampleCount) * 8.0;
            return true;
        }

        /// <summary>
        /// Writes one right-aligned throughput row, or nothing when that phase is absent. Each cell
        /// falls back to n/a on its own, so a partly filled phase still gets a row.
        /// </summary>
        private static void AppendUsbWriteBenchmarkThroughputRow(StringBuilder text, JsonElement reply, string propertyName, string blockLabel)
        {
            if (!reply.TryGetProperty(propertyName, out JsonElement phase)
                || phase.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                "{0,5} {1,8} {2,12} {3,8} {4,6}",
                blockLabel,
                FormatNumber(phase, "mib_s", "n/a"),
                FormatNumber(phase, "bytes", "n/a"),
                FormatNumber(phase, "writes", "n/a"),
                FormatNumber(phase, "ms", "n/a"));
            text.AppendLine();
        }

        /// <summary>
        /// Same rule as the throughput row, except that the percentage cells add a % sign only to
        /// real values.
        /// </summary>
        private static void AppendUsbWriteBenchmarkStallRow(StringBuilder text, JsonElement reply, string propertyName, string blockLabel)
        {
            if (!reply.TryGetProperty(propertyName, out JsonElement phase)
                || phase.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                "{0,5} {1,8} {2,8} {3,7} {4,7}",
                blockLabel,
                FormatNumber(phase, "max_ms", "n/a"),
                FormatUsbWriteBenchmarkPercent(phase, "s10_pct"),
                FormatUsbWriteBenchmarkPercent(phase, "s50_pct"),
                FormatUsbWriteBenchmarkPercent(phase, "s100_pct"));
            text.AppendLine();
        }

        /// <summary>
        /// Appends % unless the formatted value is the n/a fallback, so a missing field shows "n/a"
        /// and not "n/a%".
        /// </summary>
        private static string FormatUsbWriteBenchmarkPercent(JsonElement element, string propertyName)
        {
            string value = FormatNumber(element, propertyName, "n/a");
            return string.Equals(value, "n/a", StringComparison.OrdinalIgnoreCase)
                ? value
                : value + "%";
        }

        /// <summary>
        /// Skips null, empty or whitespace values entirely, label included; the suffix is only
        /// added to a value that is written.
        /// </summary>
        private static void AppendUsbWriteBenchmarkOptionalLine(StringBuilder text, string label, string? value, string suffix = "")
        {
            if (string.IsNullOrWhiteSpace(value))
                return;

            text.AppendLine(label + ": " + value + suffix);
        }

        /// <summary>
        /// Tracks the internet ping test through _internetPingAwaitingResult. A pending reply only
        /// refreshes the panel while a test is awaited. "success", and the failure statuses failed,
        /// error, unavailable and unsupported_param, end the wait, reset both timestamps and show
        /// the outcome. Any other status, or any reply while no test is awaited, changes nothing.
        /// </summary>
        private void TryHandleInternetPingResponse(string? jsonText, JsonElement root)
        {
            if (PanelNetwork == null || string.IsNullOrEmpty(jsonText))
                return;

            // The cheap substring test on the raw text skips the property lookups for the many
            // unrelated replies.
            if (!jsonText.Contains("internet_ping"))
                return;

            // Accepts either a read reply or a command reply; the second lookup runs only when
            // cfgReadAvi is absent.
            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read)
                && !root.TryGetProperty("cfgCmdAvi", out read))
            {
                return;
            }

            if (!read.TryGetProperty("param", out JsonElement paramEl)
                || !string.Equals(paramEl.GetString(), "internet_ping", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // "failed" is passed as the fallback value for a reply that has no status.
            string status = TryGetStringProperty(read, "status", "failed");

            if (string.Equals(status, "pending", StringComparison.OrdinalIgnoreCase))
            {
                if (_internetPingAwaitingResult)
                {
                    SafeInvoke(PanelNetwork, () =>
                    {
                        PanelNetwork.SetPingTestStatus("pending");
                    });
                }
                return;
            }

            // Results that arrive after the wait has ended, or when no test was started, are
            // dropped here.
            if (!_internetPingAwaitingResult)
                return;

            if (string.Equals(status, "success", StringComparison.OrdinalIgnoreCase))
            {
                _internetPingAwaitingResult = false;
                // DateTime.MinValue marks the start and poll times as unset for the next test.
                _internetPingStartedUtc = DateTime.MinValue;
                _lastInternetPingPollUtc = DateTime.MinValue;
                SafeInvoke(PanelNetwork, () =>
                {
                    PanelNetwork.SetPingTestStatus("success");
                });
                return;
            }

            if (string.Equals(status, "failed", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "error", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "unavailable", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "unsupported_param", StringComparison.OrdinalIgnoreCase))
            {
                _internetPingAwaitingResult = false;
                _internetPingStartedUtc = DateTime.MinValue;
                _lastInternetPingPollUtc = DateTime.MinValue;
                SafeInvoke(PanelNetwork, () =>
                {
                    PanelNetwork.SetPingTestStatus("failed");
                });
            }
        }

        /// <summary>
        /// Same filter chain as the other read handlers. The raw text must contain both the quoted
        /// cfgReadAvi key and the param word before any lookup, and then param must equal wifiinfo,
        /// ignoring case. The substring test alone can match text anywhere in the reply, which is
        /// why the exact param check follows it.
        /// </summary>
        private void TryHandleWiFiInfoResponse(string? jsonText, JsonElement root)
        {
            if (PanelNetwork == null || string.IsNullOrEmpty(jsonText))
                return;

            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("wifiinfo"))
                return;

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read))
                return;

            if (!read.TryGetProperty("param", out JsonElement paramEl))
                return;

            if (!string.Equals(paramEl.GetString(), "wifiinfo", StringComparison.OrdinalIgnoreCase))
                return;

            HandleWiFiInfoUiUpdate(read);
        }
        /// <summary>
        /// Routes a bufferinfo read to HandleBufferInfoUiUpdate, filtered the same way as the Wi-Fi
        /// handler but gated on PanelResources.
        /// </summary>
        private void TryHandleBufferInfoResponse(string? jsonText, JsonElement root)
        {
            if (PanelResources == null || string.IsNullOrEmpty(jsonText))
                return;

            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("bufferinfo"))
                return;

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read))
                return;

            if (!read.TryGetProperty("param", out JsonElement paramEl))
                return;

            if (!string.Equals(paramEl.GetString(), "bufferinfo", StringComparison.OrdinalIgnoreCase))
                return;

            HandleBufferInfoUiUpdate(read);
        }

        /// <summary>
        /// Reads the four CAN1 loss counters, expected in the order rx missed, rx overrun, buffer
        /// unavailable, processing queue full.
        /// </summary>
        private void TryHandleCan1LossInfoResponse(string? jsonText, JsonElement root)
        {
            if (PanelCAN == null || string.IsNullOrEmpty(jsonText))
                return;

            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("can1lossinfo"))
                return;

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read)
                || !read.TryGetProperty("param", out JsonElement paramEl)
                || !string.Equals(paramEl.GetString(), "can1lossinfo", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The wait flag is cleared for any matching reply, before its status is checked, so an
            // error reply also ends the wait.
            _awaitingCan1LossInfoResponse = false;

            // Anything other than status ok with a reply object holding a four-element v array
            // leaves the panel unchanged; an array of three or five elements is rejected as a
            // whole.
            if (!string.Equals(TryGetStringProperty(read, "status", ""), "ok", StringComparison.OrdinalIgnoreCase)
                || !read.TryGetProperty("reply", out JsonElement reply)
                || reply.ValueKind != JsonValueKind.Object
                || !reply.TryGetProperty("v", out JsonElement values)
                || values.ValueKind != JsonValueKind.Array
                || values.GetArrayLength() != 4)
            {
                return;
            }

            // The values are read before SafeInvoke, so the lambda captures plain numbers and not
            // JSON elements.
            ulong rxMissed = ReadUnsignedCounter(values[0]);
            ulong rxOverrun = ReadUnsignedCounter(values[1]);
            ulong bufferUnavailable = ReadUnsignedCounter(values[2]);
            ulong processingQueueFull = ReadUnsignedCounter(values[3]);

            SafeInvoke(PanelCAN, () =>
            {
                PanelCAN.SetCan1LossCounters(rxMissed, rxOverrun, bufferUnavailable, processingQueueFull);
            });
        }

        /// <summary>
        /// Accepts a non-negative integer either as a JSON number or as a decimal string; anything
        /// else becomes 0. Example: 42 and "42" both give 42, while -1, 1.5 and "abc" give 0, so
        /// one malformed counter reads as zero instead of failing the whole update.
        /// </summary>
        private static ulong ReadUnsignedCounter(JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.Number && value.TryGetUInt64(out ulong number))
                return number;

            if (value.ValueKind == JsonValueKind.String
                && ulong.TryParse(value.GetString(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out ulong parsed))
            {
                return parsed;
            }

            return 0;
        }
        /// <summary>
        /// Routes a devicetime read to HandleDeviceTimeUiUpdate after the usual raw-text and param
        /// checks.
        /// </summary>
        private void TryHandleDeviceTimeResponse(string? jsonText, JsonElement root)
        {
            if (PanelDateTime == null || string.IsNullOrEmpty(jsonText))
                return;

            if (!jsonText.Contains("\"cfgReadAvi\"") || !jsonText.Contains("devicetime"))
                return;

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read))
                return;

            if (!read.TryGetProperty("param", out JsonElement paramEl))
                return;

            if (!string.Equals(paramEl.GetString(), "devicetime", StringComparison.OrdinalIgnoreCase))
                return;

            HandleDeviceTimeUiUpdate(read);
        }

        /// <summary>
        /// Handles system status reads, which feed both the IMU wake text and the GPS/GNSS status
        /// line. A reply with param systemstatus always counts. While
        /// _awaitingGpsGnssStatusResponse is set, an unsupported_param reply for any param also
        /// counts, so that answer ends the wait as well. The IMU panel is updated before the RS232
        /// check, so it still gets its text when there is no RS232 panel.
        /// </summary>
        private void TryHandleGpsGnssSystemStatusResponse(string? jsonText, JsonElement root)
        {
            // The handler needs at least one of the two panels.
            if ((PanelRS232 == null && PanelIMU == null) || string.IsNullOrEmpty(jsonText))
                return;

            if (!root.TryGetProperty("cfgReadAvi", out JsonElement read))
                return;

            bool isMatchingSystemStatusRead = false;
            if (read.TryGetProperty("param", out JsonElement paramEl))
                isMatchingSystemStatusRead = string.Equals(paramEl.GetString(), "systemstatus", StringComparison.OrdinalIgnoreCase);

            if (!isMatchingSystemStatusRead)
            {
                if (!_awaitingGpsGnssStatusResponse)
                    return;

                if (!string.Equals(TryGetStringProperty(read, "status", ""), "unsupported_param", StringComparison.OrdinalIgnoreCase))
                    return;
            }

            // The wait flag is cleared before the IMU and GPS updates, so the wait ends even when
            // PanelRS232 is null.
            _awaitingGpsGnssStatusResponse = false;
            UpdateImuWakeStatusFromSystemStatus(read);

            if (PanelRS232 == null)
                return;

            // Clone copies the element so it stays usable after the parsed document is released;
            // the stored time lets the display show how old the sample is.
            _lastGpsSystemStatusSample = new GpsSystemStatusSample
            {
                Status = read.Clone(),
                ReceivedUtc = DateTime.UtcNow
            };

            RefreshGpsGnssStatusDisplay();
        }

        /// <summary>
        /// Redraws the GPS line from the last stored sample through SafeInvoke on the form. The
        /// field is copied into a local once, so a sample swapped in meanwhile cannot change
        /// between the null check and its use. With no sample, a fixed "unavailable" line is shown.
        /// </summary>
        private void RefreshGpsGnssStatusDisplay()
        {
            SafeInvoke(this, () =>
            {
                GpsSystemStatusSample? sample = _lastGpsSystemStatusSample;
                if (sample == null)
                {
                    PanelRS232?.ShowGpsGnssStatusSample("Status:   unavailable    GPS fix: No");
                    return;
                }

                // Age is clamped at 0 in case the clock moved backwards; a sample received 1500 ms
                // ago gives ageMs 1500.
                long ageMs = Math.Max(0L, (long)(DateTime.UtcNow - sample.ReceivedUtc).TotalMilliseconds);
                PanelRS232?.ShowGpsGnssStatusSample(
                    FormatSystemStatusDisplayTextAtAge(sample.ReceivedUtc.ToLocalTime(), sample.Status, ageMs));
            });
        }

        /// <summary>
        /// The IMU text changes only when TryGetImuWakeStatusDisplayText yields text; otherwise the
        /// previous text stays.
        /// </summary>
        private void UpdateImuWakeStatusFromSystemStatus(JsonElement read)
        {
            if (PanelIMU == null)
                return;

            if (TryGetImuWakeStatusDisplayText(read, out string statusText))
                PanelIMU.SetImuWakeStatusText(statusText);
        }
        /// <summary>
        /// This and the following update helpers share one pattern: return quietly when the panel
        /// is null, otherwise make the panel call inside SafeInvoke. Callers need no panel null
        /// check of their own.
        /// </summary>
        private void UpdateUsbStickInfoText(string text)
        {
            if (PanelStorage == null)
                return;

            SafeInvoke(PanelStorage, () =>
            {
                PanelStorage.SetUsbStickInfo(text);
            });
        }

        private void UpdateUsbMetadataFields(string manufacturer, string product, string serialNumber, string vendorId, string productId, string capacityMb, string sectorSize)
        {
            if (PanelStorage == null)
                return;

            SafeInvoke(PanelStorage, () =>
            {
                PanelStorage.SetUsbMetadata(manufacturer, product, serialNumber, vendorId, productId, capacityMb, sectorSize);
            });
        }

        private void UpdateUsbFlushCacheSupport(bool supported)
        {
            if (PanelStorage == null)
                return;

            SafeInvoke(PanelStorage, () =>
            {
                PanelStorage.SetFlushCacheSupport(supported);
            });
        }

        private void ClearUsbMetadataFields()
        {
            if (PanelStorage == null)
                return;

            SafeInvoke(PanelStorage, () =>
            {
                PanelStorage.ClearUsbMetadata();
            });
        }

        /// <summary>
        /// Updates the benchmark area in one SafeInvoke call: running state and text first, then an
        /// optional bar reset, then any new delay and speed. Resetting before setting lets a fresh
        /// value land on cleared bars instead of being wiped, and null values leave the bars as
        /// they were.
        /// </summary>
        private void UpdateUsbWriteBenchmarkDisplay(string text, bool running, int? maxDelayMs = null, double? speedBitsPerSecond = null, bool resetBars = false)
        {
            if (PanelStorage == null)
                return;

            SafeInvoke(PanelStorage, () =>
            {
                PanelStorage.SetBenchmarkRunning(running);
                PanelStorage.SetBenchmarkResultText(text);
                if (resetBars)
                {
                    PanelStorage.ResetBenchmarkBars();
                }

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
                return;

            SafeInvoke(PanelNetwork, () =>
            {
                PanelNetwork.SetWiFiInfo(status, bssid, rssi, channel);
            });
        }

        private void ClearWiFiInfoFields()
        {
            if (PanelNetwork == null)
                return;

            SafeInvoke(PanelNetwork, () =>
            {
                PanelNetwork.ClearWiFiInfo();
            });
        }

        private void UpdateDeviceTimeField(string value)
        {
            if (PanelDateTime == null)
                return;

            SafeInvoke(PanelDateTime, () =>
            {
                PanelDateTime.SetDeviceTime(value);
            });
        }

        private void UpdateFoundSntpTimeField(string value)
        {
            if (PanelDateTime == null)
                return;

            SafeInvoke(PanelDateTime, () =>
            {
                PanelDateTime.SetFoundSntpTime(value);
            });
        }

        private void UpdateFoundGpsTimeField(string value)
        {
            if (PanelDateTime == null)
                return;

            SafeInvoke(PanelDateTime, () =>
            {
                PanelDateTime.SetFoundGpsTime(value);
            });
        }

        /// <summary>
        /// The cached USB fields here, and the Wi-Fi fields below, are reset to empty strings, not
        /// null. The panels are cleared separately through ClearUsbMetadataFields and
        /// ClearWiFiInfoFields.
        /// </summary>
        private void ResetUsbMetadataState()
        {
            _usbManufacturer = string.Empty;
            _usbProduct = string.Empty;
            _usbSerialNumber = string.Empty;
            _usbVendorId = string.Empty;
            _usbProductId = string.Empty;
            _usbCapacityMb = string.Empty;
            _usbSectorSize = string.Empty;
        }

        private void ResetWiFiInfoState()
        {
            _wifiInfoStatus = string.Empty;
            _wifiInfoBssid = string.Empty;
            _wifiInfoRssi = string.Empty;
            _wifiInfoChannel = string.Empty;
        }
        //
        //Data transfer
        //
        private void SendJsonCommand(string json)
        {
            // Blank commands are dropped before the firmware gate and the queue.
            if (string.IsNullOrWhiteSpace(json))
                return;

            // FirmwareAllowsCommand can veto a command; a vetoed command is dropped without being
            // logged here.
            if (!FirmwareAllowsCommand(json))
                return;

            // When no connection accepts the write, the event is logged and any pending PT100 and
            // IMU calibration saves are completed as failed, so they do not keep waiting for a
            // reply that cannot come.
            if (!QueueSerialWrite(json))
            {
                LogSerialEvent("SendJsonCommand cancelled: no active connection", null);
                CompletePt100CalibrationSave(false, "Device disconnected before sending.");
                CompleteImuCalibrationSave(false, "Device disconnected before sending.");
                return;
            }

            // The debug echo runs only after a successful queue, and it skips any command
            // containing the cora_mqtt_pass key so that value stays out of the debug log.
            if (ShowPCDebug.Checked && !json.Contains("\"cora_mqtt_pass\""))
                AppendDebug("Request -> " + json + Environment.NewLine);
        }

        private void SendRawSerialText(string text)
        {
            // Unlike SendJsonCommand, only null is rejected here: empty or whitespace text is
            // still queued, and there is no firmware gate and no password filter before the debug
            // echo.
            if (text == null)
                return;

            // Same failure handling as SendJsonCommand: log the event, then fail any pending
            // calibration saves.
            if (!QueueSerialWrite(text))
            {
                LogSerialEvent("SendRawSerialText cancelled: no active connection", null);
                CompletePt100CalibrationSave(false, "Device disconnected before sending.");
                CompleteImuCalibrationSave(false, "Device disconnected before sending.");
                return;
            }

            if (ShowPCDebug.Checked)
                AppendDebug("Raw Request -> " + text + Environment.NewLine);
        }
    }
}
