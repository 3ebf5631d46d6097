using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>
    /// The two COM port clean-ups of the Resources page, against stubs/pnputil, whose device file
    /// lists the ports Windows would show as disconnected.
    /// </summary>
    [Collection("logger")]
    public class ResourcesJobTests
    {
        private readonly LoggerFixture _logger;

        public ResourcesJobTests(LoggerFixture logger) { _logger = logger; }

        private string[] Cleanup(Button button)
        {
            var panel = _logger.Panel<Panel_Resources>();
            _logger.Ui(() => panel.ComPortCleanupStatus.Text = "");
            _logger.BeginClick(button);
            Assert.Contains("COM port clean-up", _logger.Answer(DialogResult.OK));
            _logger.WaitUntil(() => panel.ComPortCleanupStatus.Text.Contains("removed") && button.Enabled, 20, "the clean-up");
            Assert.DoesNotContain("Not removed", _logger.Ui(() => panel.ComPortCleanupStatus.Text));
            return File.ReadAllLines(Environment.GetEnvironmentVariable("PNPUTIL_DEVICES")).Select(line => line.Split('\t')[0]).ToArray();
        }

        [Fact]
        public void CleanupsRemoveDisconnectedLoggerPortsThenAllBridgePorts()
        {
            // A connect remembers the logger's port under its name; here it stands for a logger
            // port that Windows lists as disconnected (present ports are never listed).
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyteTo", "logger-ports.txt"));
            _logger.StopSimulator();
            _logger.StartSimulator();
            _logger.WaitConnected();
            const string bridge = @"USB\VID_10C4&PID_EA60\0001", other = @"FTDIBUS\VID_0403+PID_6001+A1\0000";
            string devices = Path.Combine(_logger.RunDir, "pnputil-devices.txt");
            File.WriteAllLines(devices, new[] { _logger.PortName + "\tlogger", bridge + "\tCP210x (COM7)", other + "\tUSB Serial Port (COM9)" });
            Environment.SetEnvironmentVariable("PNPUTIL_DEVICES", devices);
            var panel = _logger.Panel<Panel_Resources>();
            _logger.Open("Resources");
            _logger.Ui(() =>
            {
                TabControl tabs = panel.Controls.OfType<TabControl>().Single();
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(page => page.Text == "This App");
            });

            Assert.Equal(new[] { bridge, other }, Cleanup(panel.CleanupComPortsButton));
            Assert.Equal("1 disconnected port removed.", _logger.Ui(() => panel.ComPortCleanupStatus.Text));
            Assert.Equal(new[] { other }, Cleanup(panel.CleanupAllSiliconLabsButton));
        }
    }
}
