using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    [Collection("logger")]
    public class ClockAndHugJobTests
    {
        private readonly LoggerFixture _logger;

        public ClockAndHugJobTests(LoggerFixture logger) { _logger = logger; }

        private T Find<T>(Control parent, string name) where T : Control => _logger.Ui(() => (T)parent.Controls.Find(name, true).First());

        /// <summary>Reverts the edits and waits until the configuration has been read again.</summary>
        internal static void Revert(LoggerFixture logger)
        {
            logger.Click(logger.Named<Button>("RevertChanges"));
            FieldInfo valid = typeof(Form1).GetField("ConfigReadisValid", BindingFlags.NonPublic | BindingFlags.Instance);
            logger.WaitUntil(() => (bool)valid.GetValue(logger.Form), 20, "the configuration read");
            logger.WaitConnected();
        }

        [Fact]
        public void DeviceClockIsSetFromThePc()
        {
            _logger.Open("Time and Date");
            var page = _logger.Panel<Panel_DateTime>();
            TextBox deviceTime = Find<TextBox>(page, "DeviceTime");
            try
            {
                _logger.Ui(() =>
                {
                    Find<CheckBox>(page, "SynctimeManual").Checked = true;
                    Find<CheckBox>(page, "checkBox2").Checked = false;
                    Find<TextBox>(page, "localusertime").Text = "2031/05/06 07:08:09";
                });
                _logger.Click(Find<Button>(page, "button2"));
                _logger.WaitUntil(() => deviceTime.Text.StartsWith("2031-05-06 07:0"), 10, "the user time on the logger");

                _logger.Click(Find<Button>(page, "button1"));
                _logger.WaitUntil(() => DateTime.TryParseExact(deviceTime.Text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime shown)
                    && Math.Abs((shown - DateTime.UtcNow).TotalSeconds) < 5, 10, "the PC's UTC time on the logger");
                Assert.InRange(_logger.State().GetProperty("clock_offset_s").GetDouble(), -3, 3);
                Assert.Contains("time_set_epoch=1935817689", _logger.Log("CMD"));
            }
            finally { Revert(_logger); }
        }

        [Fact]
        public void HugConfigurationIsExportedAndImportedWithTheGeneralValues()
        {
            string file = Path.Combine(_logger.RunDir, "avi50cfg.json");
            var hug = _logger.Panel<Panel_HUG>();
            var storage = _logger.Panel<Panel_Storage>();
            var can = _logger.Panel<Panel_CAN>();
            var device = _logger.Panel<Panel_Device>();
            Action<string, string, string, string, string> fill = (name, filename, folder, bitrate, termination) => _logger.Ui(() =>
            {
                Find<TextBox>(hug, "ConfigName").Text = name;
                hug.FileTable.Rows[0].Cells["EnabledColumn"].Value = true;
                hug.FileTable.Rows[0].Cells["FilenameColumn"].Value = filename;
                hug.FileTable.Rows[0].Cells["CanIdColumn"].Value = "291";
                storage.folder_name.Text = folder;
                can.CAN_1_Baud.Text = bitrate;
                can.CAN_1_Termination.Text = termination;
            });
            try
            {
                _logger.Open("General Setup");
                _logger.Ui(() => device.globalfct.Text = "HUG 5.0");
                _logger.Open("HUG");
                _logger.Ui(() => hug.ApplyConfiguration(new HugSettings()));
                fill("Fleet", "ENGINE", "HUGLOG", "250.000", "OFF");
                _logger.Ui(() => hug.SaveConfigurationFile(file));
                using (var saved = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    JsonElement root = saved.RootElement.GetProperty("cfgWriteAvi");
                    Assert.Equal(("HUGLOG", 250000u, 0), (root.GetProperty("folder_name").GetString(), root.GetProperty("twai_speed").GetUInt32(), root.GetProperty("can_int_term").GetInt32()));
                    Assert.Equal("ENGINE", root.GetProperty("customer").GetProperty("settings").GetProperty("files")[0].GetProperty("filename").GetString());
                }

                fill("Other", "BRAKES", "LOG2", "125.000", "120 Ohm");
                _logger.Ui(() => hug.LoadConfigurationFile(file));
                HugSettings loaded = null;
                Assert.True(_logger.Ui(() => hug.TryGetConfiguration(out loaded, out _)));
                Assert.Equal(("Fleet", "ENGINE", 291u), (loaded.config_name, loaded.GetRow(1).filename, loaded.GetRow(1).can_id));
                Assert.Equal(("HUGLOG", "250.000", "Off"), _logger.Ui(() => (storage.folder_name.Text, can.CAN_1_Baud.Text, can.CAN_1_Termination.Text)));
                Assert.Equal("Write config needed", _logger.Ui(() => _logger.Named<Button>("WriteCFG").Text));

                // Revert gives the logger's general values back, the imported bitrate included.
                Revert(_logger);
                Assert.Equal(("LOG", "500.000", "120 Ohm", "generic"), _logger.Ui(() => (storage.folder_name.Text, can.CAN_1_Baud.Text, can.CAN_1_Termination.Text, device.globalfct.Text)));
            }
            finally
            {
                _logger.Ui(() => hug.ApplyConfiguration(new HugSettings()));
                Revert(_logger);
            }
        }
    }
}
