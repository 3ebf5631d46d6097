using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    [Collection("logger")]
    public class FirmwareJobTests
    {
        private readonly LoggerFixture _logger;

        public FirmwareJobTests(LoggerFixture logger) { _logger = logger; }

        [Fact]
        public void FlashesAnImageAndReconnectsWithItsVersion()
        {
            // One segment starting with the app description: magic, 12 reserved bytes, version.
            byte[] description = new byte[256];
            new byte[] { 0x32, 0x54, 0xCD, 0xAB }.CopyTo(description, 0);
            Encoding.ASCII.GetBytes("2.1.7").CopyTo(description, 16);
            byte[] image = FirmwareUpdateTests.Image(description);
            string file = Path.Combine(_logger.RunDir, "fw.bin"), truncated = Path.Combine(_logger.RunDir, "cut.bin");
            File.WriteAllBytes(file, image);
            File.WriteAllBytes(truncated, image.Take(image.Length - 20).ToArray());
            var panel = _logger.Panel<Panel_FWUpdate>();
            try
            {
                _logger.Open("Firmware");
                _logger.Ui(() => panel.FirmwareFile.Text = truncated);
                _logger.Click(panel.StartButton);
                Assert.Equal("The firmware image is truncated or damaged.", _logger.Ui(() => panel.UpdateStatus.Text));
                Assert.Empty(_logger.Log("ROM"));

                _logger.Ui(() => panel.FirmwareFile.Text = file);
                _logger.Click(panel.StartButton);
                _logger.WaitUntil(() => panel.UpdateStatus.Text.StartsWith("Firmware update f"), 60, "the update's end");
                Assert.StartsWith("Firmware update finished.", _logger.Ui(() => panel.UpdateStatus.Text));
                Assert.Equal("2.1.7", _logger.State().GetProperty("flash_app_version").GetString());
                _logger.WaitConnected();
                Assert.Equal("2.1.7", _logger.State().GetProperty("fw_ver").GetString());
                _logger.Open("General Setup");
                Assert.Equal("2.1.7", _logger.Ui(() => _logger.Panel<Panel_Device>().DeviceFW.Text));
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
