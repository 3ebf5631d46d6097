/*
 * The debug log: cleaning and timestamping the logger's output lines, and the optional copy of
 * the debug output in DebugLogFilePath with its open, delete and size display.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1
    {
        /// <summary>
        /// Guards the device-uptime reference, which the serial worker and AppendDebug callers on
        /// other threads both update.
        /// </summary>
        private readonly object _espLogReferenceSync = new object();
        private long _espLogLastTickMs = -1;

        private static string StripAnsiEscapeSequences(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : _ansiEscapeSequenceRegex.Replace(text, string.Empty);
        }

        /// <summary>
        /// Turns a device log line "L (uptime ms) text" into "HH:mm:ss.fff L text" on the PC's
        /// clock. The first line seen, and the first after the uptime went backwards (a reboot),
        /// sets the reference between uptime and local time. Other lines are returned unchanged.
        /// </summary>
        private string FormatEspDebugLine(string line)
        {
            Match match = _espLogTimestampRegex.Match(line ?? string.Empty);
            if (!match.Success || !long.TryParse(match.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture, out long uptimeMs))
                return line;

            DateTime time;
            lock (_espLogReferenceSync)
            {
                if (_espLogReferenceTickMs < 0 || uptimeMs < _espLogLastTickMs)
                {
                    _espLogReferenceLocal = DateTime.Now;
                    _espLogReferenceTickMs = uptimeMs;
                }
                _espLogLastTickMs = uptimeMs;
                time = _espLogReferenceLocal.AddMilliseconds(uptimeMs - _espLogReferenceTickMs);
            }
            return time.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + match.Groups[1].Value + " " + match.Groups[3].Value;
        }

        /// <summary>
        /// Applies FormatEspDebugLine to every line of a chunk, keeping the line ends.
        /// </summary>
        private string FormatEspDebugText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var result = new StringBuilder(text.Length + 16);
            int start = 0;
            while (start < text.Length)
            {
                int end = text.IndexOf('\n', start);
                int next = end < 0 ? text.Length : end + 1;
                int lineEnd = end < 0 ? text.Length : (end > start && text[end - 1] == '\r' ? end - 1 : end);
                result.Append(FormatEspDebugLine(text.Substring(start, lineEnd - start)));
                result.Append(text, lineEnd, next - lineEnd);
                start = next;
            }
            return result.ToString();
        }

        /// <summary>
        /// Appends the text to the debug log file while "save to file" is on. File errors are
        /// swallowed, so logging never breaks the caller.
        /// </summary>
        private void AppendDebugLogFile(string text)
        {
            if (!_saveDebugToFile || string.IsNullOrEmpty(text))
                return;
            try
            {
                lock (_debugLogFileSync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DebugLogFilePath)!);
                    using FileStream stream = new FileStream(DebugLogFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    using StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                    writer.Write(text);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        private void SaveLogToFile_CheckedChanged(object sender, EventArgs e)
        {
            _saveDebugToFile = savelogtofile.Checked;
            UpdateDebugLogSize();
        }

        private void DeleteFile_Click(object sender, EventArgs e)
        {
            try
            {
                lock (_debugLogFileSync)
                    File.Delete(DebugLogFilePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(this, ex.Message, "Could not delete the log file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            UpdateDebugLogSize();
        }

        private void OpenLog_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = DebugLogFilePath, UseShellExecute = true });
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is FileNotFoundException || ex is InvalidOperationException)
            {
                MessageBox.Show(this, "The log file " + DebugLogFilePath + " could not be opened: " + ex.Message, "Debug log", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows the size of the log file, or "Log: -" when there is none.
        /// </summary>
        private void UpdateDebugLogSize()
        {
            string text = "Log: -";
            try
            {
                var file = new FileInfo(DebugLogFilePath);
                if (file.Exists)
                    text = file.Length < 1024 * 1024
                        ? "Log: " + (file.Length / 1024.0).ToString("0.0", CultureInfo.InvariantCulture) + " kB"
                        : "Log: " + (file.Length / (1024.0 * 1024.0)).ToString("0.0", CultureInfo.InvariantCulture) + " MB";
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { }
            sizelog.Text = text;
        }
    }
}
