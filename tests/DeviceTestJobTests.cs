using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>
    /// Device tests started from a page's button: the command reaches the simulated logger (its
    /// CMD log lines) and the page shows the outcome.
    /// </summary>
    [Collection("logger")]
    public class DeviceTestJobTests
    {
        private readonly LoggerFixture _logger;

        public DeviceTestJobTests(LoggerFixture logger) { _logger = logger; }

        private T Find<T>(Control panel, string name) where T : Control => LiveReadingJobTests.Find<T>(_logger, panel, name);

        private int Commands(string name) => _logger.Log("CMD").Count(line => line == name + "=true");

        private JsonElement LastAnswer(string kind, string param) => LiveReadingJobTests.Answers(_logger, kind, param).Last();

        [Fact]
        public void InternetPingShowsTheLoggersResult()
        {
            var panel = _logger.Panel<Panel_Network>();
            LiveReadingJobTests.OpenTab(_logger, "WiFi Network", panel, "tabControl1", "tabIp");
            int before = Commands("internet_ping");
            _logger.Click(Find<Button>(panel, "PingTest"));
            var status = Find<Label>(panel, "PingStatus");
            _logger.WaitUntil(() => status.Text == "Internet reachable", 15, "the ping result");
            Assert.Equal(before + 1, Commands("internet_ping"));
            Assert.Equal("success", LastAnswer("cfgReadAvi", "internet_ping").GetProperty("status").GetString());
            Assert.True(_logger.Ui(() => Find<Button>(panel, "PingTest").Enabled));
        }

        [Fact]
        public void UsbSpeedTestRepeatsUntilStopped()
        {
            var panel = _logger.Panel<Panel_Storage>();
            LiveReadingJobTests.OpenTab(_logger, "USB Storage", panel, "tabControl1", "Benchmark");
            var start = Find<Button>(panel, "SpeedStart");
            var repeat = Find<CheckBox>(panel, "RepeatTest");
            string idle = _logger.Ui(() => start.Text);
            int before = Commands("usb_write_benchmark");
            _logger.Ui(() => repeat.Checked = true);
            try
            {
                _logger.Click(start);
                _logger.WaitUntil(() => Commands("usb_write_benchmark") == before + 2, 15, "the repeated run");
                _logger.Click(start);
                _logger.WaitUntil(() => start.Text == idle, 15, "the end of the runs");
                Thread.Sleep(500);
                Assert.Equal(before + 2, Commands("usb_write_benchmark"));
                string result = _logger.Ui(() => Find<Control>(panel, "BenchResult").Text);
                Assert.Contains("Durchlaeufe : 2", result);
                JsonElement last = LastAnswer("cfgCmdAvi", "usb_write_benchmark");
                Assert.Equal("ok", last.GetProperty("status").GetString());
                Assert.Contains(" 512 " + last.GetProperty("reply").GetProperty("b512").GetProperty("mib_s").GetRawText().PadLeft(8), result);
            }
            finally
            {
                _logger.Ui(() => repeat.Checked = false);
            }
        }

        [Fact]
        public void UsbMassStorageDiagnosticRunsToItsResult()
        {
            var panel = _logger.Panel<Panel_Storage>();
            LiveReadingJobTests.OpenTab(_logger, "USB Storage", panel, "tabControl1", "tabPage1");
            var start = Find<Button>(panel, "StartMSC");
            int before = Commands("usb_msc_diagnostic");
            _logger.Click(start);
            var result = Find<Control>(panel, "ResultMSC");
            _logger.WaitUntil(() => result.Text.Contains("Status       : ok") && start.Enabled, 20, "the diagnostic result");
            Assert.Equal(before + 1, Commands("usb_msc_diagnostic"));
            JsonElement last = LastAnswer("cfgReadAvi", "usb_msc_diagnostic");
            Assert.Equal("ok", last.GetProperty("status").GetString());
            Assert.Contains("Checksum     : " + last.GetProperty("reply").GetProperty("crc").GetRawText(), _logger.Ui(() => result.Text));
        }

        [Theory]
        [InlineData("sFTP", typeof(Panel_SFTP), "FTPtestup", "ftp_test_upload")]
        [InlineData("UI-LED-Key", typeof(Panel_UI), "BuzzerTest", "buzzer_test")]
        public void TestButtonSendsItsCommand(string node, System.Type page, string button, string command)
        {
            int before = Commands(command);
            _logger.Open(node);
            Control panel = _logger.Ui(() => _logger.Form.Controls.Cast<Control>().Single(control => control.GetType() == page));
            _logger.Click(Find<Button>(panel, button));
            _logger.WaitUntil(() => Commands(command) == before + 1, 10, "the " + command + " command");
            _logger.WaitUntil(() => LiveReadingJobTests.Answers(_logger, "cfgCmdAvi", command).Length > 0, 5, "the logger's answer");
            Assert.Equal("ok", LastAnswer("cfgCmdAvi", command).GetProperty("status").GetString());
        }
    }
}
