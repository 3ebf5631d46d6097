using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    [Collection("logger")]
    public class CalibrationJobTests
    {
        private readonly LoggerFixture _logger;

        public CalibrationJobTests(LoggerFixture logger) { _logger = logger; }

        private T Find<T>(Control parent, string name) where T : Control => _logger.Ui(() => (T)parent.Controls.Find(name, true).First());
        private double Held(string key) => _logger.State().GetProperty("config").GetProperty(key).GetDouble();

        private Panel_IMU OpenImuTab(string tab)
        {
            _logger.Open("IMU");
            var imu = _logger.Panel<Panel_IMU>();
            _logger.Ui(() => Find<TabControl>(imu, "tabControl1").SelectedTab = Find<TabPage>(imu, tab));
            return imu;
        }

        /// <summary>Stores offsets 0 and gains 1 again through the manual editors.</summary>
        private void RestoreImuCalibration()
        {
            var imu = OpenImuTab("IMUmanual");
            _logger.Ui(() =>
            {
                foreach (string axis in new[] { "X", "Y", "Z" })
                {
                    Find<NumericUpDown>(imu, "ManualOffset" + axis).Value = 0;
                    Find<NumericUpDown>(imu, "ManualGain" + axis).Value = 1;
                }
            });
            if (_logger.Ui(() => Find<Button>(imu, "_manualSave").Enabled))
            {
                _logger.Click(Find<Button>(imu, "_manualSave"));
                _logger.WaitUntil(() => Find<Label>(imu, "_manualStatus").Text == "Calibration saved and verified in ESP.", 15, "the restored calibration");
            }
            // The editors' texts count as configuration edits.
            ClockAndHugJobTests.Revert(_logger);
        }

        [Fact]
        public void ImuManualValuesAreStoredAndVerified()
        {
            var imu = OpenImuTab("IMUmanual");
            var status = Find<Label>(imu, "_manualStatus");
            try
            {
                _logger.WaitUntil(() => Find<NumericUpDown>(imu, "ManualOffsetX").Enabled, 15, "the logger's calibration");
                _logger.Ui(() =>
                {
                    Find<NumericUpDown>(imu, "ManualOffsetX").Value = -100;
                    Find<NumericUpDown>(imu, "ManualOffsetZ").Value = 40;
                    Find<NumericUpDown>(imu, "ManualGainY").Value = 1.25m;
                });
                _logger.Click(Find<Button>(imu, "_manualSave"));
                _logger.WaitUntil(() => status.Text == "Calibration saved and verified in ESP.", 15, "the verified save");
                Assert.Equal(-100, Held("imu_acc_offset_x"));
                Assert.Equal(40, Held("imu_acc_offset_z"));
                Assert.Equal(1.25, Held("imu_acc_gain_y"));
                Assert.Contains(_logger.Log("RX"), line => line.Contains("\"imu_acc_offset_x\":-100"));
                Assert.Equal("-100", _logger.Ui(() => imu.Xoffset.Text));
            }
            finally { RestoreImuCalibration(); }
        }

        [Fact]
        public void ImuZeroingLevelsTheXYReadings()
        {
            var imu = OpenImuTab("IMUmanual");
            var status = Find<Label>(imu, "_manualStatus");
            try
            {
                _logger.WaitUntil(() => Find<Button>(imu, "_manualZero").Enabled, 15, "the logger's calibration");
                _logger.Click(Find<Button>(imu, "_manualZero"));
                _logger.WaitUntil(() => status.Text == "X/Y zero offsets prepared. Save values to apply.", 15, "the zero offsets");
                _logger.Click(Find<Button>(imu, "_manualSave"));
                _logger.WaitUntil(() => status.Text == "Calibration saved and verified in ESP.", 15, "the verified save");
                // The simulated logger lies 2 degrees pitched (about 570 counts on X) with a bias.
                Assert.InRange(Held("imu_acc_offset_x"), -700, -450);
                Assert.Equal(0, Held("imu_acc_offset_z"));
                OpenImuTab("IMUcal");
                _logger.WaitUntil(() => Math.Abs(double.Parse(imu.xnow.Text.Replace(" mg", ""))) <= 15, 5, "a levelled X reading");
            }
            finally { RestoreImuCalibration(); }
        }

        [Fact]
        public void Pt100CalibrationIsStored()
        {
            _logger.Open("PT100");
            var pt100 = _logger.Panel<Panel_PT100>();
            _logger.Ui(() => Find<TabControl>(pt100, "tabControl1").SelectedTab = Find<TabPage>(pt100, "tabPage3"));
            Label status = Find<Label>(pt100, "calibrationStatus");
            Action<string, string> store = (offset, slope) =>
            {
                _logger.Ui(() => { Find<TextBox>(pt100, "offset").Text = offset; Find<TextBox>(pt100, "slope").Text = slope; status.Text = ""; });
                _logger.Click(Find<Button>(pt100, "storeCalibration"));
                _logger.WaitUntil(() => status.Text == "Calibration saved.", 10, "the saved calibration");
            };
            try
            {
                store("0.5", "1.002");
                Assert.Equal(0.5, Held("pt100_offset"));
                Assert.Equal(1.002, Held("pt100_slope"));
            }
            finally
            {
                store("0", "1");
                ClockAndHugJobTests.Revert(_logger);
            }
        }

        /// <summary>
        /// Makes the logger a DWO logger as a user does: the article on General Setup, the driver
        /// on the DWO page, Write Config. The simulator runs DWO calibrations only then.
        /// </summary>
        private Panel_DWO WriteDwoArticle()
        {
            var device = _logger.Panel<Panel_Device>();
            var dwo = _logger.Panel<Panel_DWO>();
            Button write = _logger.Named<Button>("WriteCFG");
            _logger.Open("General Setup");
            _logger.Ui(() => device.globalfct.Text = "DWO 5.0");
            _logger.Open("DWO");
            _logger.Ui(() => dwo.Driver.Text = "Anna");
            _logger.Click(write);
            _logger.WaitUntil(() => write.Text == "Write Config", 30, "the write's confirmation");
            Assert.Equal("DWO", _logger.State().GetProperty("config").GetProperty("global_fn").GetString());
            return dwo;
        }

        private void RestartDefaultLogger()
        {
            _logger.StopSimulator();
            _logger.StartSimulator();
            _logger.WaitConnected();
        }

        [Fact]
        public void DwoMountingIsCalibratedAndVerified()
        {
            var dwo = _logger.Panel<Panel_DWO>();
            try
            {
                // The article chosen but not yet written: the logger refuses the run.
                _logger.Open("General Setup");
                _logger.Ui(() => _logger.Panel<Panel_Device>().globalfct.Text = "DWO 5.0");
                _logger.Open("DWO");
                _logger.Ui(() => Find<TabControl>(dwo, "tabControl1").SelectedTab = Find<TabPage>(dwo, "tabMounting"));
                _logger.Click(dwo.MountXYCalibrate);
                _logger.WaitUntil(() => dwo.MountingStatus.Text == "DWO is not active. Write DWO configuration and reboot.", 10, "the refusal");

                WriteDwoArticle();
                string angleZ = _logger.Ui(() => dwo.MountAngleZ.Text);

                _logger.Click(dwo.MountXYCalibrate);
                _logger.WaitUntil(() => dwo.MountingStatus.Text.StartsWith("Keep still: "), 5, "the running XY calibration");
                Assert.False(_logger.Ui(() => dwo.ResetDefaults.Enabled));
                _logger.WaitUntil(() => dwo.MountingStatus.Text == "XY calibration saved in logger (degrees).", 30, "the XY result");
                Assert.Equal(("1", "-2"), _logger.Ui(() => (dwo.MountAngleX.Text, dwo.MountAngleY.Text)));
                Assert.Equal(-2.0, _logger.State().GetProperty("dwo_mount").GetProperty("MountResultY").GetDouble());

                _logger.Click(dwo.MountZTiltVerify);
                _logger.WaitUntil(() => dwo.MountingStatus.Text == "Tilt check: Z=12.5 degrees; not saved.", 30, "the tilt check");
                Assert.Equal(angleZ, _logger.Ui(() => dwo.MountAngleZ.Text));
                Assert.Contains("dwo_mount_z_tilt=\"verify\"", _logger.Log("CMD"));
                Assert.True(_logger.Ui(() => dwo.MountXYCalibrate.Enabled));
            }
            finally { RestartDefaultLogger(); }
        }

        [Fact]
        public void DwoDefaultsResetWritesTheDefaultSettings()
        {
            try
            {
                var dwo = WriteDwoArticle();
                _logger.Ui(() => Find<TabControl>(dwo, "tabControl1").SelectedTab = Find<TabPage>(dwo, "tabSettings"));
                // The last configuration read is more than 4 s old (the program's longest wait for
                // a quiet line) when the reset starts.
                System.Threading.Thread.Sleep(4500);
                _logger.BeginClick(dwo.ResetDefaults);
                Assert.Contains("Are you sure?", _logger.Answer(DialogResult.OK));
                _logger.WaitUntil(() => dwo.Driver.Text == "", 20, "the default settings read back");
                _logger.WaitConnected();
                var settings = _logger.State().GetProperty("config").GetProperty("customer").GetProperty("settings");
                Assert.Equal("", settings.GetProperty("driver").GetString());
                Assert.Equal(60, settings.GetProperty("wiper_detection_interval_s").GetInt32());
                Assert.Equal("Reset DWO defaults", _logger.Ui(() => dwo.ResetDefaults.Text));
            }
            finally { RestartDefaultLogger(); }
        }
    }
}
