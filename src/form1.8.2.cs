/*
 * Turns the device's JSON replies for the USB write benchmark, the USB MSC read diagnosis and the
 * FAT/raw file-read test into German status text, and shows it on PanelStorage through SafeInvoke.
 * It also holds small JSON, byte-format and CAN storage-format helpers.
 * TryHandleUsbWriteBenchmarkResponse keeps benchmark totals across runs in fields guarded by
 * _usbWriteBenchmarkSync. While repeat is enabled and no stop is pending, each successful result
 * sends the next start command. TryHandleUsbMscDiagnosticResponse picks a handler from the reply's
 * shape. Every final state ("ok"/"error", or numeric state 3/4) clears _usbMscDiagnosticPolling.
 */
using System;
using System.Drawing.Drawing2D;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public partial class Form1 : Form
    {
	        /// <summary>
	        /// Handles one benchmark frame. It filters on text and param, classifies the status,
	        /// updates or reads the run totals, and decides whether to repeat. It then renders and
	        /// shows the text, and finally either starts the next run or clears the stop flag. Any
	        /// frame that is not a usb_write_benchmark reply returns without touching state.
	        /// </summary>
	        private void TryHandleUsbWriteBenchmarkResponse(string jsonText, JsonElement root)
	        {
	            if (PanelStorage == null || string.IsNullOrEmpty(jsonText))
	                return;
	            // A cheap substring test runs before the JSON walk, so unrelated frames leave
	            // early.
	            if (!jsonText.Contains("usb_write_benchmark"))
	                return;

	            JsonElement cfgCmdAvi;
	            // The command object may sit at the top level or be nested in an echoed reply; see
	            // TryGetUsbWriteBenchmarkCommand.
	            if (!TryGetUsbWriteBenchmarkCommand(root, out cfgCmdAvi))
	                return;

	            string param = TryGetStringProperty(cfgCmdAvi, "param", "");
	            // The empty default never matches, so a frame without a param property is dropped
	            // here.
	            if (!string.Equals(param, "usb_write_benchmark", StringComparison.OrdinalIgnoreCase))
	                return;

	            string status = TryGetStringProperty(cfgCmdAvi, "status", "n/a");
	            // Only "started" and "progress" count as running; every other status starts as not
	            // running and may be forced to running below by repeat.
	            bool running = string.Equals(status, "started", StringComparison.OrdinalIgnoreCase)
	                        || string.Equals(status, "progress", StringComparison.OrdinalIgnoreCase);
	            bool completedOk = string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase);
	            bool completedError = string.Equals(status, "error", StringComparison.OrdinalIgnoreCase);
	            double? averageSpeedBitsPerSecond = null;
	            int? maxDelayMs = null;
	            // Max delay and speed are extracted only on "ok", so progress and error frames
	            // leave both null and cannot change the totals.
	            if (completedOk && TryGetUsbWriteBenchmarkMaxDelayMs(cfgCmdAvi, out int extractedMaxDelayMs))
	                maxDelayMs = extractedMaxDelayMs;
	            if (completedOk && TryGetUsbWriteBenchmarkAverageSpeedBitsPerSecond(cfgCmdAvi, out double extractedAverageSpeedBitsPerSecond))
	                averageSpeedBitsPerSecond = extractedAverageSpeedBitsPerSecond;

	            int completedRuns;
	            int? cumulativeMaxDelayMs;
	            double? cumulativeAverageSpeedBitsPerSecond;
	            // Only an "ok" frame adds a run. For example, three ok runs with max delays 12, 40
	            // and 25 ms give completedRuns 3 and a cumulative max of 40. Other statuses just
	            // read the current totals so they can be displayed unchanged.
	            if (completedOk)
	            {
	                AddUsbWriteBenchmarkResult(maxDelayMs, averageSpeedBitsPerSecond, out completedRuns, out cumulativeMaxDelayMs, out cumulativeAverageSpeedBitsPerSecond);
	            }
	            else
	            {
	                GetUsbWriteBenchmarkAccumulation(out completedRuns, out cumulativeMaxDelayMs, out cumulativeAverageSpeedBitsPerSecond);
	            }

	            // A stop can come either from the form's flag or from the panel; either one ends
	            // the repeat loop.
	            bool stopRequested = IsUsbWriteBenchmarkStopRequested() || PanelStorage.IsBenchmarkStopPending();
	            // Repeat applies only after a successful run. Running is forced true so the panel
	            // stays in the running state across the gap before the next run, while an error
	            // always shows as stopped.
	            bool repeatEnabled = completedOk && PanelStorage.IsBenchmarkRepeatEnabled() && !stopRequested;
	            if (repeatEnabled)
	                running = true;
	            else if (completedError)
	                running = false;

	            string displayText = FormatUsbWriteBenchmarkDisplayText(status, cfgCmdAvi);
	            displayText = AppendUsbWriteBenchmarkAccumulationDisplay(displayText, completedRuns, cumulativeMaxDelayMs, cumulativeAverageSpeedBitsPerSecond, repeatEnabled);
	            UpdateUsbWriteBenchmarkDisplay(displayText, running, cumulativeMaxDelayMs, cumulativeAverageSpeedBitsPerSecond, false);

	            if (repeatEnabled)
	            {
	                // Sends the same start command again. Its replies re-enter this method, so the
	                // loop continues until a stop, disabled repeat or an error ends it.
	                SendJsonCommand("{\"cfgCmdAvi\":{\"usb_write_benchmark\":true}}");
	            }
	            else if (completedOk || completedError)
	            {
	                // The stop flag is cleared only on a final status. A stop requested during
	                // progress frames therefore stays pending until that run's ok or error arrives
	                // and is read above.
	                SetUsbWriteBenchmarkStopRequested(false);
	            }
	        }

	        /// <summary>
	        /// Dispatches MSC and file-read replies, and the order of the checks matters. An "f"
	        /// object is checked first, then any text naming usb_file_read_test, then an "msc"
	        /// object, and last usb_msc_diagnostic in cfgReadAvi or cfgCmdAvi. Each matched branch
	        /// returns, so a frame is handled at most once.
	        /// </summary>
	        private void TryHandleUsbMscDiagnosticResponse(string jsonText, JsonElement root)
        {
            if (PanelStorage == null || string.IsNullOrEmpty(jsonText))
                return;

            if (root.TryGetProperty("f", out JsonElement fileReply)
                && fileReply.ValueKind == JsonValueKind.Object)
            {
                HandleUsbFileReadTestResponse(fileReply);
                return;
            }

            // File-read test acknowledgements without an "f" object act only on an error status.
            // Results come later as "f" frames, and returning here keeps these frames from falling
            // through to the MSC branches.
            if (jsonText.Contains("usb_file_read_test"))
            {
                if (root.TryGetProperty("cfgCmdAvi", out JsonElement commandFeedback)
                    && string.Equals(TryGetStringProperty(commandFeedback, "status", "n/a"), "error", StringComparison.OrdinalIgnoreCase)) {
                    // The reason is read from the nested reply object and falls back to "n/a" when
                    // reply or reason is missing.
                    string reason = commandFeedback.TryGetProperty("reply", out JsonElement echoedReply) ? TryGetStringProperty(echoedReply, "reason", "n/a") : "n/a";
                    // Polling stops and the panel switches to not running with the start failure
                    // text.
                    _usbMscDiagnosticPolling = false;
                    SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(false, "USB-Dateilesetest konnte nicht gestartet werden." + Environment.NewLine + "Grund: " + reason));
                }
                return;
            }

            if (root.TryGetProperty("msc", out JsonElement mscReply)
                && mscReply.ValueKind == JsonValueKind.Object)
            {
                HandleUsbMscDiagnosticShortResponse(mscReply);
                return;
            }

            if (!jsonText.Contains("usb_msc_diagnostic"))
                return;

            // usb_msc_diagnostic is sent through cfgCmd; the cfgCmdAvi command fields
            // serve as a fallback source when no cfgReadAvi reply is present.
            bool fromReadReply = root.TryGetProperty("cfgReadAvi", out JsonElement diagnosticReply);
            // When both properties are present, cfgReadAvi wins; cfgCmdAvi is read only if
            // cfgReadAvi is absent.
            if (!fromReadReply && !root.TryGetProperty("cfgCmdAvi", out diagnosticReply))
                return;
            if (!string.Equals(TryGetStringProperty(diagnosticReply, "param", ""), "usb_msc_diagnostic", StringComparison.OrdinalIgnoreCase))
                return;

            string status = TryGetStringProperty(diagnosticReply, "status", "n/a");
            if (!fromReadReply)
            {
                // Immediate command feedback only reports whether the diagnosis started.
                // Results and running progress arrive later as cfgReadAvi frames.
                if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
                {
                    string reason = diagnosticReply.TryGetProperty("reply", out JsonElement reply)
                        ? TryGetStringProperty(reply, "reason", "n/a")
                        : "n/a";
                    _usbMscDiagnosticPolling = false;
                    SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(
                        false,
                        "MSC-Diagnose konnte nicht gestartet werden." + Environment.NewLine + "Grund: " + reason));
                }
                return;
            }

            // "queued" and "running" show as running. Only "ok" and "error" end polling, so any
            // other status shows as not running while polling continues.
            bool running = string.Equals(status, "queued", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(status, "running", StringComparison.OrdinalIgnoreCase);
            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase)
                || string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
                _usbMscDiagnosticPolling = false;

            var text = new StringBuilder();
            text.AppendLine("USB-Owner-/VFS-Dateilesetest");
            text.AppendLine("Status       : " + status);
            // The measurement block appears only when reply is an object; otherwise the text holds
            // just the header and status.
            if (diagnosticReply.TryGetProperty("reply", out JsonElement resultReply) && resultReply.ValueKind == JsonValueKind.Object)
            {
                // The phase is shown as "p / pt", and "3" is used as the total when pt is missing.
                text.AppendLine("Phase        : " + FormatNumber(resultReply, "p", "0") + " / " + FormatNumber(resultReply, "pt", "3"));
                text.AppendLine("Fortschritt  : " + FormatNumber(resultReply, "pc", "0") + " %");
                text.AppendLine("Blöcke       : " + FormatNumber(resultReply, "r", "0"));
                text.AppendLine("Fehler       : " + FormatNumber(resultReply, "e", "0"));
                text.AppendLine("Gelesen      : " + FormatMscDiagnosticMegabytes(resultReply) + " MB");
                text.AppendLine("Dauer        : " + FormatNumber(resultReply, "ms", "0") + " ms");
                text.AppendLine("Max. Lesen   : " + FormatNumber(resultReply, "mx", "0") + " ms");
                text.AppendLine("Blockgröße   : " + FormatNumber(resultReply, "ss", "n/a") + " Byte");
                text.AppendLine("Checksum     : " + FormatNumber(resultReply, "crc", "n/a"));
                // The failing block address and error code are added only on error, where they
                // carry meaning.
                if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
                {
                    text.AppendLine("Fehlerblock  : " + FormatNumber(resultReply, "lba", "n/a"));
                    text.AppendLine("ESP Fehlercode  : " + FormatNumber(resultReply, "ec", "n/a"));
                }
            }

            // TrimEnd drops the trailing newline left by the last AppendLine.
            SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(running, text.ToString().TrimEnd()));
        }

        /// <summary>
        /// Renders the file-read test from the compact "f" object. State s maps 1–4 to queued,
        /// running, ok and error, and any other integer maps to "idle"; a frame without an integer
        /// s is dropped. States 3 and 4 build the full report and end polling, while the other
        /// states show a short progress text.
        /// </summary>
        private void HandleUsbFileReadTestResponse(JsonElement reply)
        {
            if (!TryGetInt32Property(reply, "s", out int state))
                return;

            string status = state switch
            {
                1 => "queued",
                2 => "running",
                3 => "ok",
                4 => "error",
                _ => "idle",
            };
            bool running = state == 1 || state == 2;
            if (state == 3 || state == 4)
                _usbMscDiagnosticPolling = false;

            string error = TryGetStringProperty(reply, "e", string.Empty);
            if (state == 3 || state == 4)
            {
                // Each field falls back to 0 when it is missing, not a number or outside the uint
                // range, so an absent field reads the same as a real zero.
                uint flags = GetUInt32Property(reply, "q");
                uint firstCluster = GetUInt32Property(reply, "x");
                uint nextCluster = GetUInt32Property(reply, "y");
                uint failedSector = GetUInt32Property(reply, "v");
                uint clusterSize = GetUInt32Property(reply, "c");
                uint fatLba = GetUInt32Property(reply, "l");
                double expectedBytes = GetDoubleProperty(reply, "z");
                double bytesRead = GetDoubleProperty(reply, "r");
                double referenceBytesRead = GetDoubleProperty(reply, "m");
                // Each flag is one bit of q. For example, q = 43 (1+2+8+32) sets metadataOk,
                // rawFatOk, rawFirstOk and fileOk, and leaves rawNextPresent, rawNextOk,
                // referenceFound and referenceOk false.
                bool metadataOk = (flags & 1u) != 0;
                bool rawFatOk = (flags & 2u) != 0;
                bool rawNextPresent = (flags & 4u) != 0;
                bool rawFirstOk = (flags & 8u) != 0;
                bool rawNextOk = (flags & 16u) != 0;
                bool fileOk = (flags & 32u) != 0;
                bool referenceFound = (flags & 64u) != 0;
                bool referenceOk = (flags & 128u) != 0;
                // Cluster numbers at or above 0x0FFFFFF8 get the end-of-chain suffix; smaller
                // values are printed plain.
                string nextClusterText = nextCluster >= 0x0FFFFFF8
                    ? nextCluster.ToString(System.Globalization.CultureInfo.InvariantCulture) + " (Ende der Clusterkette)"
                    : nextCluster.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The first matching case wins, and state 4 overrides every flag. For example,
                // with state 3 and q = 43, fileOk is true, so the three !fileOk cases fail.
                // Because referenceOk is false, the fileOk && referenceOk case fails too, which
                // leaves "Ergebnis nicht eindeutig".
                string interpretation = state == 4
                    ? "Diagnose konnte nicht vollständig ausgeführt werden."
                    : !fileOk && rawFatOk && rawFirstOk && !rawNextPresent
                        ? "FAT-Kette der Zieldatei ist inkonsistent oder vorzeitig beendet."
                        : !fileOk && rawNextPresent && rawNextOk && referenceOk
                            ? "Rohsektoren und Vergleichsdatei sind lesbar; Fehler liegt im FAT-/Dateizustand der Zieldatei."
                            : !fileOk && !referenceOk
                                ? "Auch die Vergleichsdatei scheitert; systematischer FatFs-/USB-Pfadfehler wahrscheinlich."
                                : fileOk && referenceOk
                                    ? "Ziel- und Vergleichsdatei wurden erfolgreich über die Clustergrenze gelesen."
                                    : "Ergebnis nicht eindeutig; serielle Detailausgabe auswerten.";
                var completedText = new StringBuilder();
                completedText.AppendLine("FAT-/RAW-USB-Diagnose");
                completedText.AppendLine("Status            : " + status);
                // The folder part of the path comes from the folder_name text box at render time,
                // not from the reply.
                completedText.AppendLine("Zieldatei         : /usb/" + PanelStorage.folder_name.Text + "/2026032818.txt");
                completedText.AppendLine("Dateigröße        : " + FormatBytes(expectedBytes));
                completedText.AppendLine("Datei gelesen     : " + FormatBytes(bytesRead) + (fileOk ? " (ok)" : " (Fehler)"));
                // Sector 0 is shown as "-", so a real failure at sector 0 cannot be told apart
                // from no failure.
                completedText.AppendLine("Fehlerblock       : " + (failedSector == 0 ? "-" : failedSector.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                completedText.AppendLine("Clustergröße      : " + clusterSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Byte");
                completedText.AppendLine("Startcluster      : " + firstCluster.ToString(System.Globalization.CultureInfo.InvariantCulture));
                completedText.AppendLine("Nächster Cluster  : " + nextClusterText);
                completedText.AppendLine("FAT-Sektor (LBA)  : " + fatLba.ToString(System.Globalization.CultureInfo.InvariantCulture));
                completedText.AppendLine("Metadaten         : " + FormatDiagnosticOk(metadataOk));
                completedText.AppendLine("RAW FAT-Sektor    : " + FormatDiagnosticOk(rawFatOk));
                completedText.AppendLine("RAW erster Cluster: " + FormatDiagnosticOk(rawFirstOk));
                completedText.AppendLine("RAW Folgecluster  : " + (rawNextPresent ? FormatDiagnosticOk(rawNextOk) : "nicht vorhanden"));
                // The bytes read from the reference file are shown only when bit 64 reports that
                // the file was found.
                completedText.AppendLine("Vergleichsdatei   : " + (referenceFound ? (FormatBytes(referenceBytesRead) + " gelesen, " + FormatDiagnosticOk(referenceOk)) : "nicht gefunden"));
                // "X2" pads to at least two hex digits; for example, 43 becomes "0x2B" and 5
                // becomes "0x05".
                completedText.AppendLine("Flags             : 0x" + flags.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                completedText.AppendLine("Bewertung         : " + interpretation);
                if (!string.IsNullOrEmpty(error))
                    completedText.AppendLine("Fehler            : " + error);
                SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(false, completedText.ToString().TrimEnd()));
                return;
            }

            // States other than 3 and 4 show only the status, a fixed phase description and the
            // duration t.
            var text = new StringBuilder();
            text.AppendLine("FAT-/RAW-USB-Diagnose");
            text.AppendLine("Status      : " + status);
            text.AppendLine("Phase       : FAT-Metadaten, Dateilesetest und RAW READ10");
            text.AppendLine("Dauer       : " + FormatNumber(reply, "t", "0") + " ms");
            if (!string.IsNullOrEmpty(error))
                text.AppendLine("Fehler      : " + error);

            SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(running, text.ToString().TrimEnd()));
        }

        /// <summary>
        /// Returns 0 when the property is missing, not a JSON number, or not convertible to double,
        /// so callers cannot tell absence from zero.
        /// </summary>
        private static double GetDoubleProperty(JsonElement element, string propertyName)
        {
            return element.TryGetProperty(propertyName, out JsonElement value)
                && value.ValueKind == JsonValueKind.Number
                && value.TryGetDouble(out double number)
                    ? number
                    : 0;
        }

        /// <summary>
        /// Formats with the invariant culture, for example 5120 becomes "5120 Byte (5.000 KiB)".
        /// </summary>
        private static string FormatBytes(double bytes)
        {
            return bytes.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + " Byte ("
                + (bytes / 1024.0).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) + " KiB)";
        }

        private static string FormatDiagnosticOk(bool ok)
        {
            return ok ? "ok" : "Fehler";
        }

        /// <summary>
        /// Negative, fractional or oversized numbers fail TryGetUInt32 and yield 0u, just like a
        /// missing property.
        /// </summary>
        private static uint GetUInt32Property(JsonElement element, string propertyName)
        {
            return element.TryGetProperty(propertyName, out JsonElement value)
                && value.ValueKind == JsonValueKind.Number
                && value.TryGetUInt32(out uint number)
                    ? number : 0u;
        }

	        /// <summary>
	        /// Renders the MSC read diagnosis from the compact "msc" object, using the same state
	        /// mapping as the file-read test. Every state uses the same layout, and state 4 adds
	        /// the failing block and error code. Only states 3 and 4 end polling.
	        /// </summary>
	        private void HandleUsbMscDiagnosticShortResponse(JsonElement reply)
	        {
	            if (!TryGetInt32Property(reply, "s", out int state))
	                return;

	            string status = state switch
	            {
	                1 => "queued",
	                2 => "running",
	                3 => "ok",
	                4 => "error",
	                _ => "idle",
	            };
	            bool running = state == 1
	                        || state == 2;
	            if (state == 3
	                || state == 4)
	                _usbMscDiagnosticPolling = false;

	            var text = new StringBuilder();
	            text.AppendLine("USB-Owner-/VFS-Dateilesetest");
	            text.AppendLine("Status       : " + status);
	            text.AppendLine("Datei        : /usb/bac/2026032823.txt");
	            text.AppendLine("Phase        : " + FormatNumber(reply, "h", "0") + " / 3");
	            text.AppendLine("Fortschritt  : " + FormatNumber(reply, "p", "0") + " %");
	            text.AppendLine("4096-B-Blöcke: " + FormatNumber(reply, "r", "0"));
	            // The error count comes from the state itself: 1 for state 4, otherwise 0.
	            text.AppendLine("Fehler       : " + (state == 4 ? "1" : "0"));
	            // The megabytes come from FormatMscDiagnosticMegabytes, which tries k, then b,
	            // then r × z.
	            text.AppendLine("Gelesen      : " + FormatMscDiagnosticMegabytes(reply) + " MB");
	            text.AppendLine("Dauer        : " + FormatNumber(reply, "t", "0") + " ms");
	            text.AppendLine("Max. Lesen   : " + FormatNumber(reply, "m", "0") + " ms");
	            text.AppendLine("Blockgröße   : " + FormatNumber(reply, "z", "n/a") + " Byte");
	            text.AppendLine("Min. DMA-Block: " + FormatNumber(reply, "d", "n/a") + " Byte");
	            text.AppendLine("Fehlerart    : " + FormatUsbReadErrorKind(reply));
	            if (state == 4)
	            {
	                text.AppendLine("Fehlerblock  : " + FormatNumber(reply, "l", "n/a"));
	                text.AppendLine("ESP Fehlercode  : " + FormatNumber(reply, "c", "n/a"));
	            }

	            SafeInvoke(PanelStorage, () => PanelStorage.SetMscDiagnosticState(
	                running,
	                text.ToString().TrimEnd()));
	        }

        /// <summary>
        /// Maps error kind n to 0 none, 1 file system and 2 USB transport, and prints any other
        /// value as its number. A missing, non-number or negative n gives "n/a".
        /// </summary>
        private static string FormatUsbReadErrorKind(JsonElement reply)
        {
            if (!reply.TryGetProperty("n", out JsonElement value)
                || value.ValueKind != JsonValueKind.Number
                || !value.TryGetUInt32(out uint kind))
                return "n/a";

            switch (kind)
            {
	                case 0:
	                    return "keine";
	                case 1:
	                    return "Dateisystem";
	                case 2:
	                    return "USB-Transport";
	                default:
	                    return kind.ToString(System.Globalization.CultureInfo.InvariantCulture);
	            }
		        }

		    /// <summary>
		    /// Returns defaultValue when the property is absent or its value does not fit in an
		    /// int.
		    /// </summary>
		    private static int GetJsonInt32(JsonElement root, string propertyName, int defaultValue)
		    {
		        return root.TryGetProperty(propertyName, out JsonElement value)
		            && value.TryGetInt32(out int number)
		                ? number : defaultValue;
		    }

		    /// <summary>
		    /// A parsed value is masked to its low 29 bits, so 0xFFFFFFFF becomes 0x1FFFFFFF.
		    /// defaultValue is returned without masking.
		    /// </summary>
		    private static uint GetJsonUInt32(JsonElement root, string propertyName, uint defaultValue)
		    {
		        return root.TryGetProperty(propertyName, out JsonElement value)
		            && value.TryGetUInt32(out uint number)
		                ? (number & 0x1FFFFFFFu)
		                : defaultValue;
		    }

		    /// <summary>
		    /// Accepts surrounding whitespace and an optional "0x" prefix in any case, and treats
		    /// null as empty. For example, "0x1ABC" gives 0x1ABC and true, while "0x" alone gives
		    /// false. "20000000" parses but exceeds 0x1FFFFFFF, so it returns false with canId
		    /// still holding the parsed value.
		    /// </summary>
		    private static bool TryParseCanIdHex(string text, out uint canId)
		    {
		        canId = 0;
		        string trimmed = (text ?? string.Empty).Trim();
		        if (trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
		            trimmed = trimmed.Substring(2);
		        if (trimmed.Length == 0)
		            return false;
		        return uint.TryParse(trimmed,
		            System.Globalization.NumberStyles.AllowHexSpecifier,
		            System.Globalization.CultureInfo.InvariantCulture,
		            out canId)
		            && canId <= 0x1FFFFFFFu;
		    }

		    /// <summary>
		    /// A destination of 0 overrides the format and shows "OFF". Format 0 and any unknown
		    /// format show "CSV (Text)".
		    /// </summary>
		    private static string GetCanStorageFormatDisplayName(int format, int destination)
		    {
		        if (destination == 0)
		            return "OFF";

		        switch (format) {
		            case 1:
		                return "Vector (ASC)";
		            case 2:
		                return "Lorsatec (HEX)";
		            case 3:
		                return "NMEA alike";
	            case 4:
	                return CanFormatCsvHugDisplayName;
	            case 0:
	            default:
	                return "CSV (Text)";
	        }
		    }

		    /// <summary>
		    /// Reverses GetCanStorageFormatDisplayName. Destination is 1 for every name except
		    /// "OFF", which gives destination 0 and format 0. "NMEA0183" and "CSV" are accepted as
		    /// aliases, and unknown names fall back to format 0. For example, "NMEA alike" returns
		    /// 3 with destination 1, which maps back to the same name.
		    /// </summary>
		    private static int GetCanStorageFormatValue(string displayName, out int destination)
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
	            case "NMEA0183":
	            case "NMEA alike":
	                return 3;
	            // A case label must be a constant, so CanFormatCsvHugDisplayName is a const and
	            // matches exactly, case-sensitively.
	            case CanFormatCsvHugDisplayName:
	                return 4;
	            case "CSV":
	            case "CSV (Text)":
	            default:
	                return 0;
		        }
		    }

		    /// <summary>
		    /// Prefers k (KiB), then b (bytes), then r blocks × z bytes per block, and gives "n/a"
		    /// if none is usable. For example, k = 2048 gives "2.00", and r = 256 with z = 4096
		    /// gives 1048576 bytes, which is "1.00". The cast to double before multiplying keeps
		    /// large r × z from overflowing ulong.
		    /// </summary>
		    private static string FormatMscDiagnosticMegabytes(JsonElement reply)
		    {
		        if (reply.TryGetProperty("k", out JsonElement kib) && kib.ValueKind == JsonValueKind.Number && kib.TryGetUInt64(out ulong kibValue))
		            return (kibValue / 1024.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		        if (reply.TryGetProperty("b", out JsonElement bytes) && bytes.ValueKind == JsonValueKind.Number && bytes.TryGetUInt64(out ulong bytesValue))
		            return (bytesValue / 1048576.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		        if (reply.TryGetProperty("r", out JsonElement smallPackets) && smallPackets.ValueKind == JsonValueKind.Number
		            && smallPackets.TryGetUInt64(out ulong r)
		            && reply.TryGetProperty("z", out JsonElement smallBytes) && smallBytes.ValueKind == JsonValueKind.Number
		            && smallBytes.TryGetUInt64(out ulong z))
		            return ((double)r * z / 1048576.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		        return "n/a";
		    }

	        /// <summary>
	        /// Prefers a top-level cfgCmdAvi and otherwise looks for one nested in a "cfgReply-Avi"
	        /// object. On failure the out value is left as default.
	        /// </summary>
	        private static bool TryGetUsbWriteBenchmarkCommand(JsonElement root, out JsonElement cfgCmdAvi)
	        {
	            cfgCmdAvi = default;
	            // TryGetProperty throws when used on a non-object element, so the kind is checked
	            // first.
	            if (root.ValueKind != JsonValueKind.Object)
	                return false;

	            if (root.TryGetProperty("cfgCmdAvi", out cfgCmdAvi))
	                return true;

	            // Keep a small fallback for echoed command objects that include the requested command.
	            if (root.TryGetProperty("cfgReply-Avi", out JsonElement cmd)
	                && cmd.ValueKind == JsonValueKind.Object
	                && cmd.TryGetProperty("cfgCmdAvi", out cfgCmdAvi))
	                return true;

	            return false;
	        }

		    /// <summary>
		    /// Clears the run count, max delay and speed totals under the lock, but leaves the stop
		    /// flag unchanged.
		    /// </summary>
		    private void ResetUsbWriteBenchmarkAccumulation()
		    {
		        lock (_usbWriteBenchmarkSync)
		        {
		            _usbWriteBenchmarkCompletedRuns = 0;
		            _usbWriteBenchmarkHasDelay = false;
		            _usbWriteBenchmarkMaxDelayMs = 0;
		            _usbWriteBenchmarkSpeedSumBitsPerSecond = 0;
		            _usbWriteBenchmarkSpeedSampleCount = 0;
		        }
		    }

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
		    /// Under the lock, this counts the run, raises the max delay if needed, and adds the
		    /// speed to a running sum. Outputs are taken in the same lock, so they match the stored
		    /// state. The speed average covers only runs that reported a speed, while completedRuns
		    /// counts every ok run. For example, speeds 8e6, none and 10e6 give 3 runs and an
		    /// average of 9e6.
		    /// </summary>
		    private void AddUsbWriteBenchmarkResult(int? maxDelayMs, double? averageSpeedBitsPerSecond, out int completedRuns, out int? cumulativeMaxDelayMs, out double? cumulativeAverageSpeedBitsPerSecond)
		    {
		        lock (_usbWriteBenchmarkSync)
		        {
		            _usbWriteBenchmarkCompletedRuns++;
		            if (maxDelayMs.HasValue)
		            {
		                // The first reported delay is always taken, even if it is 0 or negative,
		                // because HasDelay is still false at that point.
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
		            cumulativeAverageSpeedBitsPerSecond = _usbWriteBenchmarkSpeedSampleCount > 0
		                ? _usbWriteBenchmarkSpeedSumBitsPerSecond / _usbWriteBenchmarkSpeedSampleCount
		                : (double?)null;
		        }
		    }

		    /// <summary>
		    /// Uses the same derivation as AddUsbWriteBenchmarkResult without changing any totals,
		    /// so non-ok frames can show the current values.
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
		    /// Appends the cumulative block when at least one run has completed, and the repeat
		    /// note when startNextRun is true. Each addition follows a blank line when earlier text
		    /// exists. With zero runs and no repeat, only the trimmed input is returned.
		    /// </summary>
		    private static string AppendUsbWriteBenchmarkAccumulationDisplay(string text, int completedRuns, int? cumulativeMaxDelayMs, double? cumulativeAverageSpeedBitsPerSecond, bool startNextRun)
		    {
		        var display = new StringBuilder(text ?? string.Empty);
		        if (completedRuns > 0)
		        {
		            if (display.Length > 0)
		                display.AppendLine().AppendLine();
		            display.AppendLine("Kumuliert");
		            display.AppendLine("----------");
		            display.AppendLine("Durchlaeufe : " + completedRuns.ToString(System.Globalization.CultureInfo.InvariantCulture));
		            display.AppendLine("Delay max   : " + (cumulativeMaxDelayMs.HasValue ? cumulativeMaxDelayMs.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ms" : "n/a"));
		            // "0.###" keeps up to three decimals and drops trailing zeros, so 9000000.5
		            // shows as "9000000.5" and 9e6 as "9000000".
		            display.AppendLine("Speed avg   : " + (cumulativeAverageSpeedBitsPerSecond.HasValue ? cumulativeAverageSpeedBitsPerSecond.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " bits/s" : "n/a"));
		        }
		        if (startNextRun)
		        {
		            if (display.Length > 0)
		                display.AppendLine().AppendLine();
		            display.AppendLine("Repeat: naechster Durchlauf startet.");
		        }
		        return display.ToString().TrimEnd();
		    }

	        /// <summary>
	        /// Picks a layout by case-insensitive status: "started", "progress", "ok", "error", or
	        /// a generic block for anything else. Each branch adds reply details only when reply is
	        /// an object.
	        /// </summary>
	        private static string FormatUsbWriteBenchmarkDisplayText(string status, JsonElement cfgCmdAvi)
	        {
	            var text = new StringBuilder();
	            bool hasReply = cfgCmdAvi.TryGetProperty("reply", out JsonElement reply)
	                         && reply.ValueKind == JsonValueKind.Object;

	            if (string.Equals(status, "started", StringComparison.OrdinalIgnoreCase))
	            {
	                text.AppendLine("USB Speedtest - gestartet");
	                text.AppendLine("Status: laeuft");
	                if (hasReply)
	                    AppendUsbWriteBenchmarkSummary(text, reply);
	                return text.ToString().TrimEnd();
	            }

	            if (string.Equals(status, "progress", StringComparison.OrdinalIgnoreCase))
	            {
	                text.AppendLine("USB Speedtest - laeuft");
	                text.AppendLine("Status: progress");
	                if (hasReply)
	                {
	                    text.AppendLine("Mode: " + TryGetStringProperty(reply, "mode", "n/a"));
	                    text.AppendLine("Phase: " + FormatNumber(reply, "phase", "n/a") + " / " + FormatNumber(reply, "phases", "n/a"));
	                    text.AppendLine("Block: " + FormatNumber(reply, "block", "n/a") + " Bytes");
	                }
	                return text.ToString().TrimEnd();
	            }

	            if (string.Equals(status, "ok", StringComparison.OrdinalIgnoreCase))
	            {
	                text.AppendLine("USB Speedtest - abgeschlossen");
	                text.AppendLine("Status: ok");
	                if (hasReply)
	                {
	                    AppendUsbWriteBenchmarkSummary(text, reply);
	                    AppendUsbWriteBenchmarkTables(text, reply);
	                }
	                else
	                {
	                    text.AppendLine("Messwerte: n/a");
	                }
	                return text.ToString().TrimEnd();
	            }

	            if (string.Equals(status, "error", StringComparison.OrdinalIgnoreCase))
	            {
	                text.AppendLine("USB Speedtest - Fehler");
	                text.AppendLine("Status: error");
	                if (hasReply)
	                {
	                    text.AppendLine("Reason: " + TryGetStringProperty(reply, "reason", "n/a"));
	                    // Empty defaults are passed here, not "n/a", so the optional-line helper
	                    // receives an empty value when a field is absent.
	                    AppendUsbWriteBenchmarkOptionalLine(text, "Mode", TryGetStringProperty(reply, "mode", string.Empty));
	                    AppendUsbWriteBenchmarkOptionalLine(text, "Phase", FormatNumber(reply, "phase", string.Empty));
	                    AppendUsbWriteBenchmarkOptionalLine(text, "Block", FormatNumber(reply, "block", string.Empty), " Bytes");
	                }
	                else
	                {
	                    text.AppendLine("Reason: n/a");
	                }
	                return text.ToString().TrimEnd();
	            }

	            text.AppendLine("USB Speedtest");
	            // A blank or whitespace-only status shows as "n/a".
	            text.AppendLine("Status: " + (string.IsNullOrWhiteSpace(status) ? "n/a" : status));
	            if (hasReply)
	            {
	                AppendUsbWriteBenchmarkOptionalLine(text, "Reason", TryGetStringProperty(reply, "reason", string.Empty));
	                AppendUsbWriteBenchmarkOptionalLine(text, "Mode", TryGetStringProperty(reply, "mode", string.Empty));
	                AppendUsbWriteBenchmarkOptionalLine(text, "Phase", FormatNumber(reply, "phase", string.Empty));
	                AppendUsbWriteBenchmarkOptionalLine(text, "Block", FormatNumber(reply, "block", string.Empty), " Bytes");
	            }
	            return text.ToString().TrimEnd();
	        }

	        /// <summary>
	        /// Adds the mode and the phase count × per-phase duration, with "n/a" for any missing
	        /// part.
	        /// </summary>
	        private static void AppendUsbWriteBenchmarkSummary(StringBuilder text, JsonElement reply)
	        {
	            text.AppendLine("Mode: " + TryGetStringProperty(reply, "mode", "n/a"));
	            text.AppendLine("Phasen: " + FormatNumber(reply, "phases", "n/a") + " x " + FormatNumber(reply, "duration_each_ms", "n/a") + " ms");
	        }

	        /// <summary>
	        /// Builds the throughput and stall tables only if at least one of b512, b2048 or b4096
	        /// is present. Once that holds, the row helpers are called for all three block sizes.
	        /// </summary>
	        private static void AppendUsbWriteBenchmarkTables(StringBuilder text, JsonElement reply)
	        {
	            bool hasBlock512 = HasUsbWriteBenchmarkPhase(reply, "b512");
	            bool hasBlock2048 = HasUsbWriteBenchmarkPhase(reply, "b2048");
	            bool hasBlock4096 = HasUsbWriteBenchmarkPhase(reply, "b4096");
	            if (!hasBlock512 && !hasBlock2048 && !hasBlock4096)
	            {
	                text.AppendLine("Messwerte: n/a");
	                return;
	            }

	            text.AppendLine();
	            // The column widths in these headings have to match the row helpers' output for
	            // the table to line up.
	            text.AppendLine("Block    MiB/s        Bytes   Writes     ms");
	            text.AppendLine("----- -------- ------------ -------- ------");
	            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b512", "512");
	            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b2048", "2048");
	            AppendUsbWriteBenchmarkThroughputRow(text, reply, "b4096", "4096");

	            text.AppendLine();
	            text.AppendLine("Block   Max ms   >=10ms  >=50ms >=100ms");
	            text.AppendLine("----- -------- -------- ------- -------");
	            AppendUsbWriteBenchmarkStallRow(text, reply, "b512", "512");
	            AppendUsbWriteBenchmarkStallRow(text, reply, "b2048", "2048");
	            AppendUsbWriteBenchmarkStallRow(text, reply, "b4096", "4096");
	        }
    }
}
