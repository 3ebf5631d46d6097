using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>
    /// Live readings: each page polls its reading only while it and its tab are shown, and shows
    /// what the simulated logger answered (its TX log lines).
    /// </summary>
    [Collection("logger")]
    public class LiveReadingJobTests
    {
        private readonly LoggerFixture _logger;

        public LiveReadingJobTests(LoggerFixture logger) { _logger = logger; }

        internal static T Find<T>(LoggerFixture logger, Control parent, string name) where T : Control
            => logger.Ui(() => (T)parent.Controls.Find(name, true).First());

        /// <summary>Opens the page and selects its tab, as a user's clicks do.</summary>
        internal static void OpenTab(LoggerFixture logger, string node, Control panel, string tabControl, string tab)
        {
            logger.Open(node);
            var tabs = Find<TabControl>(logger, panel, tabControl);
            logger.Ui(() => tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(page => page.Name == tab));
        }

        /// <summary>The bodies of the simulator's answers to one read or command, oldest first.</summary>
        internal static JsonElement[] Answers(LoggerFixture logger, string kind, string param)
        {
            return logger.Log("TX").Where(line => line.StartsWith("@AVI:{\"" + kind + "\":{\"param\":\"" + param + "\"") && line.EndsWith("}"))
                .Select(line => { using (var document = JsonDocument.Parse(line.Substring(5))) return document.RootElement.GetProperty(kind).Clone(); })
                .ToArray();
        }

        private JsonElement[] Replies(string param)
            => Answers(_logger, "cfgReadAvi", param).Where(answer => answer.TryGetProperty("reply", out _)).Select(answer => answer.GetProperty("reply")).ToArray();

        private string WaitForText(Control control, Func<string, bool> shown, string what)
        {
            string text = null;
            _logger.WaitUntil(() => shown(text = control.Text), 15, what);
            return text;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.CurrentCulture);

        [Fact]
        public void ReadingsStopWhenTheirPagesAreLeft()
        {
            OpenTab(_logger, "Analog", _logger.Panel<Panel_Analog>(), "tabs", "chartTab");
            OpenTab(_logger, "PT100", _logger.Panel<Panel_PT100>(), "tabControl1", "tabPage2");
            OpenTab(_logger, "IMU", _logger.Panel<Panel_IMU>(), "tabControl1", "IMUchartAcc");
            OpenTab(_logger, "RS232", _logger.Panel<Panel_RS232>(), "RS232_2_mode", "tabPage1");
            OpenTab(_logger, "WiFi Network", _logger.Panel<Panel_Network>(), "tabControl1", "tabInfo");
            OpenTab(_logger, "Resources", _logger.Panel<Panel_Resources>(), "tabControl1", "IMUchartAcc");
            OpenTab(_logger, "CAN", _logger.Panel<Panel_CAN>(), "RS232_2_mode", "tabPage1");
            OpenTab(_logger, "USB Storage", _logger.Panel<Panel_Storage>(), "tabControl1", "USBmemory");
            _logger.Open("Time and Date");
            _logger.Open("General Setup");
            Func<int> reads = () => _logger.Log("RX").Count(line => line.StartsWith("{\"cfgReadAvi\"") && !line.Contains("\"all\""));
            System.Threading.Thread.Sleep(1000);
            int before = reads();
            System.Threading.Thread.Sleep(3000);
            Assert.Equal(before, reads());
        }

        [Fact]
        public void AnalogVoltagesReachTheChart()
        {
            var panel = _logger.Panel<Panel_Analog>();
            OpenTab(_logger, "Analog", panel, "tabs", "chartTab");
            string shown = WaitForText(Find<Label>(_logger, panel, "currentValues"), text => text.EndsWith(" V"), "analog voltages");
            double[] volts = Regex.Matches(shown, @"(-?[\d.,]+) V").Cast<Match>().Select(match => Number(match.Groups[1].Value)).ToArray();
            Assert.Equal(2, volts.Length);
            Assert.Contains(Replies("Analog"), reply =>
                Math.Abs(reply.GetProperty("v")[0].GetDouble() - volts[0]) < 6e-5 && Math.Abs(reply.GetProperty("v")[1].GetDouble() - volts[1]) < 6e-5);
        }

        [Fact]
        public void Pt100TemperatureReachesTheChart()
        {
            var panel = _logger.Panel<Panel_PT100>();
            OpenTab(_logger, "PT100", panel, "tabControl1", "tabPage2");
            double shown = Number(WaitForText(Find<Label>(_logger, panel, "temperatureNow"), text => text.EndsWith(" °C"), "a PT100 temperature").Split(' ')[0]);
            Assert.Contains(Replies("PT100"), reply =>
                Panel_PT100.TryConvertResistanceToTemperature(reply.GetProperty("corrected_resistance_ohms").GetDouble(), out double celsius)
                && Math.Abs(celsius - shown) < 0.006);
        }

        [Fact]
        public void ImuAccelerationAndWakeStateReachTheImuPage()
        {
            var panel = _logger.Panel<Panel_IMU>();
            int statusReads = Replies("systemstatus").Length;
            OpenTab(_logger, "IMU", panel, "tabControl1", "IMUchartAcc");
            WaitForText(Find<Label>(_logger, panel, "TempNow"), text => Regex.IsMatch(text, @"\d[.,]\d °C"), "an IMU temperature");
            string[] shown = _logger.Ui(() => new[] { "xnow", "ynow", "znow", "TempNow" }.Select(name => panel.Controls.Find(name, true)[0].Text).ToArray());
            Assert.Contains(Replies("IMUacc"), reply =>
                "xyz".Select((axis, i) => Math.Round(reply.GetProperty(axis.ToString()).GetDouble() * 1000 / 16384).ToString("0") + " mg" == shown[i]).All(same => same)
                && reply.GetProperty("temp_c").GetDouble().ToString("0.0") + " °C" == shown[3]);
            // The acceleration chart also polls the system status, for the wake state.
            _logger.WaitUntil(() => Replies("systemstatus").Length > statusReads, 15, "a system status read");
            Assert.True(Replies("systemstatus").Last().GetProperty("wake").GetBoolean());
            Assert.Equal("Awake", _logger.Ui(() => panel.IMUstatus.Text));
        }

        [Fact]
        public void GpsStatusReachesTheRs232PageOfAGpsPort()
        {
            var panel = _logger.Panel<Panel_RS232>();
            OpenTab(_logger, "RS232", panel, "RS232_2_mode", "tabPage1");
            string shown = WaitForText(Find<Control>(_logger, panel, "ProtInfo1"), text => text.Contains("GPS fix: Yes"), "a GPS fix");
            Assert.Contains(Replies("systemstatus"), reply =>
                shown.Contains("Position: " + reply.GetProperty("lat").GetRawText() + ", " + reply.GetProperty("lon").GetRawText()));
        }

        [Fact]
        public void WiFiLinkInfoReachesTheInfoTab()
        {
            var panel = _logger.Panel<Panel_Network>();
            OpenTab(_logger, "WiFi Network", panel, "tabControl1", "tabInfo");
            Control[] fields = new[] { "WiFiStatus", "WiFiBssid", "WiFiRssi", "WiFiChannel" }.Select(name => Find<Control>(_logger, panel, name)).ToArray();
            string[] shown = null;
            _logger.WaitUntil(() => (shown = fields.Select(field => field.Text).ToArray())[0] == "Connected", 15, "the WiFi info");
            Assert.Contains(Replies("wifiinfo"), reply =>
                reply.GetProperty("bssid").GetString() == shown[1] && reply.GetProperty("rssi").GetRawText() == shown[2] && reply.GetProperty("channel").GetRawText() == shown[3]);
        }

        [Fact]
        public void BufferUsageReachesTheResourcesChart()
        {
            var panel = _logger.Panel<Panel_Resources>();
            OpenTab(_logger, "Resources", panel, "tabControl1", "IMUchartAcc");
            var chart = Find<Chart>(_logger, panel, "chart1");
            _logger.WaitUntil(() => chart.Series["UsedBuffers"].Points.Count > 1, 15, "buffer samples");
            // The used buffers are plotted against the logger's buffer count.
            Assert.Contains(Replies("bufferinfo"), reply => reply.GetProperty("totalBuffers").GetInt32() == _logger.Ui(() => chart.ChartAreas[0].AxisY.Maximum));
        }

        [Fact]
        public void Can1LossCountersReachTheCanPage()
        {
            var panel = _logger.Panel<Panel_CAN>();
            OpenTab(_logger, "CAN", panel, "RS232_2_mode", "tabPage1");
            var counters = Find<GroupBox>(_logger, panel, "CAN1_LossCounters");
            string[] shown = null;
            _logger.WaitUntil(() => (shown = counters.Controls.OfType<TextBox>().Select(box => box.Text).ToArray())[0] != "0", 15, "CAN1 loss counters");
            Assert.Contains(Replies("can1lossinfo"), reply => reply.GetProperty("v").EnumerateArray().Select(value => value.GetRawText()).SequenceEqual(shown));
        }

        [Fact]
        public void DeviceTimeReachesTheTimeAndDatePage()
        {
            var panel = _logger.Panel<Panel_DateTime>();
            _logger.Open("Time and Date");
            string shown = WaitForText(Find<TextBox>(_logger, panel, "DeviceTime"), text => text.Length > 0, "the device time");
            Assert.Contains(Replies("devicetime"), reply => reply.GetProperty("utc").GetString() == shown);
            // The logger syncs by SNTP, so its last SNTP offset is shown.
            Assert.Equal("Diff last SNTP: " + Replies("devicetime").Last().GetProperty("sd").GetRawText() + " s", Find<Label>(_logger, panel, "foundSNTPtime").Text);
        }

        [Fact]
        public void UsbStickInfoReachesTheUsbMemoryTab()
        {
            var panel = _logger.Panel<Panel_Storage>();
            OpenTab(_logger, "USB Storage", panel, "tabControl1", "USBmemory");
            WaitForText(Find<Control>(_logger, panel, "USBstickinfo"), text => text == "USB-Stick erkannt.", "the USB stick info");
            JsonElement reply = Replies("usbstickinfo").Last();
            Assert.Equal(new[] { reply.GetProperty("manufacturer").GetString(), reply.GetProperty("capacityMB").GetRawText() + " MB" },
                _logger.Ui(() => new[] { Find<Control>(_logger, panel, "USBmanufacturer").Text, Find<Control>(_logger, panel, "USBsize").Text }));
            Assert.True(Find<CheckBox>(_logger, panel, "flushcache").Checked);
        }
    }
}
