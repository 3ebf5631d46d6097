using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    [Collection("logger")]
    public class ConnectTests
    {
        private readonly LoggerFixture _logger;

        public ConnectTests(LoggerFixture logger) { _logger = logger; }

        [Fact]
        public void FindsTheLoggerAndShowsItsIdentity()
        {
            var device = _logger.Panel<Panel_Device>();
            Assert.Equal("2.2.0", _logger.Ui(() => device.DeviceFW.Text));
            Assert.Equal("14DWMAQKFF", _logger.Ui(() => device.hardwareID.Text));
            Assert.Equal("SIM-LOGGER-01", _logger.Ui(() => device.DeviceName.Text));
            Assert.True(_logger.Ui(() => _logger.Named<Button>("WriteCFG").Enabled));
        }

        [Fact]
        public void UnsupportedFirmwareGetsTheLegacyStatusAndNoSettings()
        {
            Button status = _logger.Named<Button>("COMstatus");
            try
            {
                _logger.StopSimulator();
                _logger.StartSimulator("--fw", "1.0.9");
                _logger.WaitUntil(() => status.Text == "Connected – Legacy", 60, "the legacy status");
                Assert.Equal("1.0.9", _logger.Ui(() => _logger.Panel<Panel_Device>().DeviceFW.Text));
                Assert.False(_logger.Ui(() => _logger.Named<Button>("WriteCFG").Enabled));
                Assert.False(_logger.Ui(() => _logger.Panel<Panel_Network>().Enabled));
                Assert.DoesNotContain(_logger.Log("RX"), line => line.Contains("\"param\":\"all\""));
            }
            finally
            {
                _logger.StopSimulator();
                _logger.StartSimulator();
                _logger.WaitConnected();
            }
        }
    }
}
