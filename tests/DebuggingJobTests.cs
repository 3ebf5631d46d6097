using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>The debug log, reset diagnostics, reboot, pause, hardware reset and manual commands.</summary>
    [Collection("logger")]
    public class DebuggingJobTests
    {
        private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "CyteTo", "CyteTo-debug.log");
        private readonly LoggerFixture _logger;

        public DebuggingJobTests(LoggerFixture logger) { _logger = logger; }

        /// <summary>The simulator's log lines of one kind after its last line of another kind.</summary>
        private string[] After(string mark, string kind) => File.ReadLines(_logger.LogPath)
            .Reverse().TakeWhile(line => line.Split(' ')[1] != mark).Reverse()
            .Select(line => line.Split(new[] { ' ' }, 3)).Where(parts => parts[1] == kind).Select(parts => parts.Length > 2 ? parts[2] : "").ToArray();

        /// <summary>
        /// Starts a reset and waits until the debug log shows the firmware's start line of the new
        /// boot on the PC's clock, and the configuration is read again after the boot.
        /// </summary>
        private void ResetAndCheckBoot(Action reset, string bootReason)
        {
            var output = _logger.Named<RichTextBox>("DebugOutput");
            var started = new Regex(@"(\d\d:\d\d:\d\d\.\d{3}) I app_main: logger firmware 2\.2\.0 started");
            int boots = _logger.Log("BOOT").Length;
            _logger.Click(_logger.Named<Button>("ClearLog"));
            reset();
            _logger.WaitUntil(() => _logger.Log("BOOT").Length > boots && started.IsMatch(output.Text), 20, "the boot in the debug log");
            Assert.Equal("reason=" + bootReason, _logger.Log("BOOT").Last());
            DateTime now = DateTime.Now;
            string time = _logger.Ui(() => started.Match(output.Text).Groups[1].Value);
            TimeSpan late = now.TimeOfDay - DateTime.ParseExact(time, "HH:mm:ss.fff", CultureInfo.InvariantCulture).TimeOfDay;
            Assert.True(Math.Abs(late.TotalSeconds) < 5, "shown at " + time + ", now " + now.ToString("HH:mm:ss.fff"));
            _logger.WaitConnected();
            Assert.Contains(After("BOOT", "RX"), line => line.Contains("\"param\":\"all\""));
        }

        [Fact]
        public void RebootIsLoggedToTheFileAndTheConfigurationReadAgain()
        {
            var save = _logger.Named<CheckBox>("savelogtofile");
            var size = _logger.Named<Label>("sizelog");
            var delete = _logger.Named<Button>("Deletefile");
            try
            {
                _logger.Ui(() => save.Checked = true);
                _logger.Click(delete);
                Assert.Equal("Log: -", _logger.Ui(() => size.Text));
                _logger.Open("Debugging");
                ResetAndCheckBoot(() => _logger.Click(_logger.Named<Button>("SoftwareRestart")), "3");
                Assert.Contains("command", _logger.Log("REBOOT"));
                Assert.Matches(@"\d\d:\d\d:\d\d\.\d{3} I app_main: logger firmware 2\.2\.0 started", File.ReadAllText(LogFile));
                _logger.WaitUntil(() => Regex.IsMatch(size.Text, @"^Log: \d+\.\d kB$"), 10, "the log size");
                _logger.Click(delete);
                Assert.False(File.Exists(LogFile));
                Assert.Equal("Log: -", _logger.Ui(() => size.Text));
            }
            finally
            {
                _logger.Ui(() => save.Checked = false);
            }
        }

        [Fact]
        public void HardwareResetBootsTheLoggerAndReadsTheConfigurationAgain()
        {
            ResetAndCheckBoot(() => _logger.Click(_logger.Named<Button>("button1")), "2");
            Assert.Contains("EN low", _logger.Log("RESET"));
        }

        [Fact]
        public void ResetDiagnosticsShowTheBootReason()
        {
            string[] reasons = { "Unknown", "Power on", "External reset", "Software restart" };
            _logger.Open("Debugging");
            _logger.Click(_logger.Named<Button>("ReadResetDiagnostics"));
            var text = _logger.Named<Label>("ResetDiagnosticsText");
            _logger.WaitUntil(() => text.Text.StartsWith("Current boot reason"), 10, "the diagnostics");
            Assert.Contains(_logger.Log("RX"), line => line.Contains("\"param\":\"resetinfo\""));
            string reason = reasons[_logger.State().GetProperty("boot_reason").GetInt32()];
            Assert.Equal("Current boot reason: " + reason + "\nStored fault: None (0x00)\nStored fault belongs to current boot: n/a (no stored fault)\nReading does not clear the stored fault.",
                _logger.Ui(() => text.Text).Replace("\r", ""));
        }

        [Fact]
        public void PauseClosesThePortAndResumeReconnects()
        {
            Button status = _logger.Named<Button>("COMstatus");
            try
            {
                _logger.Click(status);
                Assert.Equal("Paused", _logger.Ui(() => status.Text));
                _logger.WaitUntil(() => !_logger.State().GetProperty("connected").GetBoolean(), 10, "the port closed");
                System.Threading.Thread.Sleep(1500);
                Assert.Equal("Paused", _logger.Ui(() => status.Text));
                Assert.False(_logger.State().GetProperty("connected").GetBoolean());
            }
            finally
            {
                if (_logger.Ui(() => status.Text) == "Paused")
                    _logger.Click(status);
            }
            _logger.WaitConnected();
            Assert.True(_logger.State().GetProperty("connected").GetBoolean());
        }

        [Fact]
        public void ManualCommandReachesTheLoggerUnchanged()
        {
            const string command = "{ \"cfgCmdAvi\" : {\"manual_test\":[1, \"a b\"]} }";
            var pcDebug = _logger.Named<CheckBox>("ShowPCDebug");
            try
            {
                _logger.Ui(() => pcDebug.Checked = true);
                _logger.Open("UserCommands");
                _logger.Ui(() => _logger.Named<ComboBox>("RawInput").Text = command);
                _logger.Click(_logger.Named<Button>("SendRaw"));
                _logger.WaitUntil(() => _logger.Log("RX").Contains(command), 10, "the command at the logger");
                _logger.WaitUntil(() => _logger.Named<RichTextBox>("DebugOutput").Text.Contains("Raw Request -> " + command), 10, "the request in the debug log");
            }
            finally
            {
                _logger.Ui(() => pcDebug.Checked = false);
            }
        }
    }
}
