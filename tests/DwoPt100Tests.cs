using System;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    public class DwoPt100Tests
    {
        private const string DwoJson = "{\"driver\":\"Anna\",\"vehicle_id\":\"V7\",\"logger_id\":\"L1\",\"driver_id\":\"D2\","
            + "\"testplan\":\"TP\",\"g_limit_lateral_mg\":4294967295,\"g_limit_longitudinal_mg\":0,\"speed_limit_kmh\":130,"
            + "\"wiper_detection_interval_s\":3600,\"mount_angle_x_deg\":12.5,\"mount_angle_y_deg\":-180,"
            + "\"mount_angle_z_deg\":180,\"orientation_longitudinal\":3,\"orientation_lateral\":0,"
            + "\"pt100_sensor_id\":\"\\u00E9\\u00E9\\u00E9\\u00E9\\u00E9\\u00E9\\u00E9\\u00E9\",\"wiper_sensor_id\":\"W\"}";

        [Fact]
        public void DwoConfigurationLoadsAndWritesBackUnchanged()
        {
            using (var panel = new Panel_DWO())
            {
                panel.ApplyConfiguration(JsonSerializer.Deserialize<DwoSettings>(DwoJson));
                Assert.True(panel.TryGetConfiguration(out DwoSettings settings));
                Assert.Equal(DwoJson, JsonSerializer.Serialize(settings));
            }
        }

        [Fact]
        public void DwoValidationRejectsOneBadValuePerRule()
        {
            var breaks = new Action<Panel_DWO>[]
            {
                p => p.GLimitLateral.Text = "4294967296",
                p => p.WiperInterval.Value = 0,
                p => p.MountAngleY.Text = "180.5",
                p => p.BargraphOrientation.SelectedIndex = 2,  // +Y: the forward axis -Y inverted
                p => p.WiperSensorId.Text = new string('\u00e9', 8) + "x",  // 17 UTF-8 bytes
            };
            using (var panel = new Panel_DWO())
            {
                foreach (var breakRule in breaks)
                {
                    panel.ApplyConfiguration(JsonSerializer.Deserialize<DwoSettings>(DwoJson));
                    breakRule(panel);
                    Assert.False(panel.TryGetConfiguration(out DwoSettings settings));
                    Assert.Null(settings);
                }
            }
        }

        [Fact]
        public void DwoMountingResultsReplaceOnlyGivenValuesAndLockButtonsWhileActive()
        {
            using (var panel = new Panel_DWO())
            {
                int orientationEdits = 0;
                panel.MountingOrientationChanged += delegate { orientationEdits++; };
                panel.ApplyConfiguration(JsonSerializer.Deserialize<DwoSettings>(DwoJson));
                panel.SetMountingXYStatus("Keep still: 5 s remaining", true);
                Assert.False(panel.MountXYCalibrate.Enabled);
                Assert.False(panel.ResetDefaults.Enabled);
                panel.SetMountingXYStatus("Z calibration and orientations saved in logger (degrees).", false,
                    null, null, 2.5f, DwoOrientation.PlusY, DwoOrientation.MinusX);
                Assert.True(panel.MountZDriveVerify.Enabled);
                Assert.True(panel.TryGetConfiguration(out DwoSettings settings));
                Assert.Equal(12.5f, settings.mount_angle_x_deg);
                Assert.Equal(2.5f, settings.mount_angle_z_deg);
                Assert.Equal(DwoOrientation.PlusY, settings.orientation_longitudinal);
                Assert.Equal(DwoOrientation.MinusX, settings.orientation_lateral);
                Assert.Equal(0, orientationEdits);
                panel.BargraphOrientation.SelectedIndex = 0;
                Assert.Equal(1, orientationEdits);
            }
        }

        [Theory]
        [InlineData(138.51, 100.0)]
        [InlineData(18.52, -200.0)]
        [InlineData(390.48, 850.0)]
        public void Pt100ResistanceConvertsToTemperature(double ohms, double expectedC)
        {
            Assert.True(Panel_PT100.TryConvertResistanceToTemperature(ohms, out double temperatureC));
            Assert.InRange(temperatureC, expectedC - 0.02, expectedC + 0.02);
        }

        [Theory]
        [InlineData(18.5)]
        [InlineData(390.5)]
        [InlineData(double.NaN)]
        public void Pt100ResistanceOutsideTableIsRejected(double ohms)
        {
            Assert.False(Panel_PT100.TryConvertResistanceToTemperature(ohms, out _));
        }

        [Fact]
        public void Pt100StoreButtonRefusesInvalidCalibration()
        {
            using (var panel = new Panel_PT100())
            {
                Panel_PT100.Pt100CalibrationStoreEventArgs request = null;
                panel.CalibrationStoreRequested += (s, e) => request = e;
                var store = (Button)panel.Controls.Find("storeCalibration", true)[0];
                Action click = () => typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(store, new object[] { EventArgs.Empty });

                panel.Controls.Find("offset", true)[0].Text = "1000.5";
                click();
                Assert.Null(request);
                panel.Controls.Find("offset", true)[0].Text = "-0.25";
                panel.Controls.Find("slope", true)[0].Text = "0";
                click();
                Assert.Null(request);
            }
        }
    }
}
