using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>
    /// Configuration read, Write Config with its checks and Revert, and the Configuration page's
    /// save, restore and reset, against the simulated logger.
    /// </summary>
    [Collection("logger")]
    public class ConfigurationJobTests
    {
        private const string DwoCustomer = "\"customer\":{\"type\":\"DWO\",\"version\":1,\"settings\":{\"driver\":\"Anna\","
            + "\"vehicle_id\":\"V7\",\"logger_id\":\"L1\",\"driver_id\":\"D2\",\"testplan\":\"TP\",\"g_limit_lateral_mg\":400,"
            + "\"g_limit_longitudinal_mg\":300,\"speed_limit_kmh\":130}}";
        private readonly LoggerFixture _logger;
        private readonly Button _write, _revert;

        public ConfigurationJobTests(LoggerFixture logger)
        {
            _logger = logger;
            _write = logger.Named<Button>("WriteCFG");
            _revert = logger.Named<Button>("RevertChanges");
        }

        private T Page<T>() where T : Control => _logger.Panel<T>();
        private Control Box(Control page, string name) => _logger.Ui(() => page.Controls.Find(name, true).Single());
        private string Text(Control control) => _logger.Ui(() => control.Text);
        private bool Shown(string node) => _logger.Ui(() => _logger.Named<TreeView>("treeView1").Nodes.Find(node, true).Any());
        private JsonElement Held(string key) => _logger.State().GetProperty("config").GetProperty(key);

        /// <summary>Runs the simulator on the default configuration with the given keys added or replaced.</summary>
        private void RestartWith(string keys)
        {
            string config = Path.Combine(_logger.RunDir, "config.json");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(LoggerFixture.Root, "stubs", "logger_config.json")).TrimEnd().TrimEnd('}') + "," + keys + "}");
            _logger.StopSimulator();
            _logger.StartSimulator(config);
            _logger.WaitConnected();
        }

        private void RestartDefault()
        {
            _logger.StopSimulator();
            _logger.StartSimulator();
            _logger.WaitConnected();
        }

        private void WriteAndWait()
        {
            _logger.BeginClick(_write);
            _logger.WaitUntil(() => _write.Text == "Write Config", 30, "the write's confirmation");
        }

        private void Call(string method, params object[] arguments) => _logger.Ui(() =>
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_logger.Form, arguments));

        [Fact]
        public void ReadFillsThePages()
        {
            var device = Page<Panel_Device>();
            var modules = Page<Panel_HWModules>();
            var network = Page<Panel_Network>();
            var rs232 = Page<Panel_RS232>();
            var can = Page<Panel_CAN>();
            var imu = Page<Panel_IMU>();
            var ui = Page<Panel_UI>();
            var debugging = Page<Panel_Debugging>();
            Assert.Equal("SIM-LOGGER-01", Text(device.DeviceName));
            Assert.Equal("generic", Text(device.globalfct));
            Assert.Equal("B54000", Text(modules.PCBversion));
            Assert.Equal("DETECT", Text(modules.SysIOselect));
            Assert.True(_logger.Ui(() => modules.SysUSBonoff.Checked && !modules.SysLTEonoff.Checked));
            Assert.Equal("SimNet", Text(network.WiFiSSID));
            Assert.Equal("WPA2 PSK", Text(network.WiFiencrypt));
            Assert.Equal("192.168.1.50", Text(network.StaticIPAdress));
            Assert.Equal("LOG", Text(Page<Panel_Storage>().folder_name));
            Assert.Equal("New file each day", Text(Page<Panel_Storage>().file1_method));
            Assert.Equal("pool.ntp.org", _logger.Ui(() => Page<Panel_DateTime>().NtpServer));
            Assert.Equal(60, _logger.Ui(() => Page<Panel_DateTime>().TimeOffsetMinutes));
            Assert.Equal("115.200", Text(rs232.RS232_1_Baud));
            Assert.Equal("9.600", Text(rs232.RS232_2_Baud));
            Assert.Equal("GPS/GNSS (NMEA)", Text(rs232.RS232_1_prot));
            Assert.Equal("500.000", Text(can.CAN_1_Baud));
            Assert.Equal("Vector (ASC)", Text(can.CAN_1_format));
            Assert.Equal((10.0, 4), _logger.Ui(() => (Page<Panel_Analog>().SamplingRateHz, Page<Panel_Analog>().StorageFormat)));
            Assert.Equal("2WIRE", _logger.Ui(() => Page<Panel_PT100>().SensorType));
            Assert.Equal("100", Text(imu.ImuSampleRateHz));
            Assert.Equal("42", Text(imu.ImuLowPassFilter));
            Assert.Equal("50", Text(ui.LEDbrtness));
            Assert.Equal("USB Stick", Text(ui.LEDsignal));
            Assert.Equal("mqtt.example.invalid", Text(Box(Page<Panel_MQTT>(), "MQTTBroker")));
            Assert.Equal("8883", Text(Box(Page<Panel_MQTT>(), "MQTTPort")));
            Assert.Equal("sftp.example.invalid", Text(Page<Panel_SFTP>().FtpServer));
            Assert.Equal(1, _logger.Ui(() => debugging.LogSPI.SelectedIndex));
            Assert.Equal(3, _logger.Ui(() => debugging.LogMaster.SelectedIndex));
            Assert.True(Shown("AWSS3") && Shown("MQTT") && Shown("sFTP"));
            Assert.False(Shown("CORA") || Shown("DWO") || Shown("HUG") || Shown("MqttCora"));
            Assert.False(_logger.Ui(() => _revert.Visible));
        }

        /// <summary>
        /// The customer pages show only for their global function; the read fills them from the
        /// logger's configuration.
        /// </summary>
        [Fact]
        public void ReadFillsTheArticlePages()
        {
            try
            {
                RestartWith("\"global_fn\":\"CORA\",\"cora_id\":\"CORA-17\",\"vehicle\":\"Truck 3\",\"cora_mqtt_en\":true,\"cora_mqtt_interval\":30");
                Assert.True(Shown("CORA") && Shown("MqttCora"));
                Assert.False(Shown("DWO") || Shown("HUG") || Shown("AWSS3"));
                Assert.Equal("CORA 5.0", Text(Page<Panel_Device>().globalfct));
                Assert.Equal("CORA-17", Text(Page<Panel_CORA>().CoraID));
                Assert.Equal("Truck 3", Text(Page<Panel_CORA>().CoraVehicle));
                Assert.Equal(30, _logger.Ui(() => Page<Panel_MqttCora>().Interval));

                // Ports above 32767 are valid and must not end the read of their chunk.
                RestartWith("\"global_fn\":\"DWO\",\"ftp_port\":50000,\"aws_port\":40000," + DwoCustomer);
                Assert.Equal("50000", Text(Page<Panel_SFTP>().FtpPort));
                Assert.Equal("40000", Text(Box(Page<Panel_MQTT>(), "MQTTPort")));
                Assert.True(Shown("DWO"));
                Assert.False(Shown("CORA") || Shown("HUG") || Shown("MqttCora"));
                DwoSettings dwo = null;
                Assert.True(_logger.Ui(() => Page<Panel_DWO>().TryGetConfiguration(out dwo)));
                Assert.Equal(("Anna", "V7", 130u), (dwo.driver, dwo.vehicle_id, dwo.speed_limit_kmh));

                RestartWith("\"global_fn\":\"HUG\",\"customer\":{\"type\":\"HUG\",\"version\":3,\"settings\":{\"config_name\":\"Fleet\","
                    + "\"config_version\":2,\"files\":[{\"entry\":2,\"filename\":\"ENGINE\",\"enabled\":true,\"can_id\":291}]}}");
                Assert.True(Shown("HUG"));
                Assert.False(Shown("CORA") || Shown("DWO"));
                HugSettings hug = null;
                Assert.True(_logger.Ui(() => Page<Panel_HUG>().TryGetConfiguration(out hug, out _)));
                Assert.Equal(("Fleet", "ENGINE", 291u), (hug.config_name, hug.GetRow(2).filename, hug.GetRow(2).can_id));
            }
            finally
            {
                RestartDefault();
            }
        }

        [Fact]
        public void WriteConfigSendsThePagesAndTheLoggerHoldsThem()
        {
            var network = Page<Panel_Network>();
            var ui = Page<Panel_UI>();
            try
            {
                // A choice in a combo box alone asks for a write.
                _logger.Ui(() => ui.LEDsignal.SelectedIndex = 1);
                Assert.Equal("Write config needed", Text(_write));
                _logger.Ui(() =>
                {
                    Page<Panel_Device>().DeviceName.Text = "BENCH-7";
                    network.WiFiSSID.Text = "LabNet";
                    network.WifiPower.SelectedIndex = 0;
                    network.WiFiencrypt.SelectedItem = "WPA3 PSK";
                    Page<Panel_Storage>().folder_name.Text = "DATA";
                    Page<Panel_RS232>().RS232_2_Parity.SelectedItem = "even";
                    Page<Panel_IMU>().ImuSampleRateHz.Text = "50";
                    Page<Panel_SFTP>().FtpServer.Text = "files.lab";
                    Page<Panel_Debugging>().LogMaster.SelectedIndex = 5;
                });
                _logger.Ui(() => Box(Page<Panel_DateTime>(), "ntpserver").Text = "ntp.lab");
                _logger.Ui(() => Box(Page<Panel_Analog>(), "samplingRate").Text = "5");
                _logger.Ui(() => Box(Page<Panel_PT100>(), "offset").Text = "0.25");
                _logger.Ui(() => Box(Page<Panel_MQTT>(), "MQTTBroker").Text = "broker.lab");
                WriteAndWait();

                Assert.Equal("BENCH-7", Held("dev_nm").GetString());
                Assert.Equal("LabNet", Held("wifi_ssid").GetString());
                Assert.Equal(0, Held("wifi_power_mode").GetInt32());
                Assert.Equal("WPA3 PSK", Held("wifi_encrypt").GetString());
                Assert.Equal(1, Held("led_src").GetInt32());
                Assert.Equal("DATA", Held("folder_name").GetString());
                Assert.Equal("ntp.lab", Held("time_sntp_server").GetString());
                Assert.Equal(2, Held("rs232b_parity").GetInt32());
                Assert.Equal(5.0, Held("analog_rate_hz").GetDouble());
                Assert.Equal(0.25, Held("pt100_offset").GetDouble());
                Assert.Equal(50, Held("imu_rate_hz").GetInt32());
                Assert.Equal("broker.lab", Held("aws_broker").GetString());
                Assert.Equal("files.lab", Held("ftp_server").GetString());
                Assert.Equal(5, Held("log_master_level").GetInt32());
                Assert.Equal(115200, Held("rs232a_baud").GetInt32());
                Assert.Equal("Configuration applied", Text(_logger.Named<Button>("COMstatus")));
            }
            finally
            {
                RestartDefault();
            }
        }

        [Fact]
        public void AnInvalidEntryStopsTheWriteWithItsWarning()
        {
            Control port = Box(Page<Panel_MQTT>(), "MQTTPort");
            int writes = _logger.Log("WRITE").Length;
            try
            {
                _logger.Ui(() => port.Text = "0");
                _logger.BeginClick(_write);
                Assert.Contains("Invalid MQTT port", _logger.Answer(DialogResult.OK));
                Assert.Equal(writes, _logger.Log("WRITE").Length);
                Assert.Equal("Write config needed", Text(_write));
            }
            finally
            {
                ClockAndHugJobTests.Revert(_logger);
            }
        }

        [Fact]
        public void RevertRestoresTheLoadedValues()
        {
            var device = Page<Panel_Device>();
            _logger.Ui(() =>
            {
                device.DeviceName.Text = "EDITED";
                Page<Panel_Network>().WiFiSSID.Text = "Other";
            });
            Assert.True(_logger.Ui(() => _revert.Visible));
            ClockAndHugJobTests.Revert(_logger);
            Assert.Equal("SIM-LOGGER-01", Text(device.DeviceName));
            Assert.Equal("SimNet", Text(Page<Panel_Network>().WiFiSSID));
            Assert.False(_logger.Ui(() => _revert.Visible));
            Assert.Equal("Write Config", Text(_write));
        }

        /// <summary>
        /// Saves the DWO logger's configuration to a file, changes it, restores the file (which
        /// also reboots the logger) and resets the logger to its defaults. The file dialogs hand
        /// their path to BeginConfigurationSave and RestoreConfigurationFromFile.
        /// </summary>
        [Fact]
        public void SaveRestoreAndResetTheConfiguration()
        {
            string file = Path.Combine(_logger.RunDir, "saved.xml");
            var device = Page<Panel_Device>();
            try
            {
                RestartWith("\"global_fn\":\"DWO\"," + DwoCustomer);
                Call("BeginConfigurationSave", file);
                _logger.WaitUntil(() => File.Exists(file), 20, "the saved file");
                _logger.WaitConnected();
                var settings = XDocument.Load(file).Root.Element("Settings").Elements("Setting").ToDictionary(s => (string)s.Attribute("name"));
                Assert.Equal("SIM-LOGGER-01", settings["dev_nm"].Value);
                Assert.Equal("Object", (string)settings["customer"].Attribute("type"));
                Assert.False(settings.ContainsKey("fw_ver") || settings.ContainsKey("hw_id") || settings.ContainsKey("end"));

                _logger.Ui(() => device.DeviceName.Text = "CHANGED");
                WriteAndWait();
                Assert.Equal("CHANGED", Held("dev_nm").GetString());
                int boots = _logger.State().GetProperty("boots").GetInt32();
                Call("RestoreConfigurationFromFile", file);
                _logger.WaitUntil(() => _logger.State().GetProperty("boots").GetInt32() > boots, 30, "the reboot after the restore");
                _logger.WaitUntil(() => device.DeviceName.Text == "SIM-LOGGER-01", 30, "the restored device name");
                _logger.WaitConnected();
                Assert.Equal("Anna", Held("customer").GetProperty("settings").GetProperty("driver").GetString());
                Assert.Equal(JsonValueKind.Object, Held("customer").ValueKind);

                _logger.Ui(() => device.DeviceName.Text = "CHANGED");
                WriteAndWait();
                _logger.Open("Configuration");
                _logger.BeginClick((Button)Box(Page<Panel_Configuration>(), "button2"));
                Assert.Contains("Are you sure?", _logger.Answer(DialogResult.OK));
                _logger.WaitUntil(() => device.DeviceName.Text == "SIM-LOGGER-01", 30, "the default device name");
                _logger.WaitConnected();
                Assert.Equal("SIM-LOGGER-01", Held("dev_nm").GetString());
            }
            finally
            {
                RestartDefault();
            }
        }

        [Fact]
        public void RestoreOfAFileWithoutSettingsIsRefused()
        {
            string file = Path.Combine(_logger.RunDir, "empty.xml");
            File.WriteAllText(file, "<LorsatecConfiguration><Settings /></LorsatecConfiguration>");
            int writes = _logger.Log("WRITE").Length;
            _logger.Form.BeginInvoke(new System.Action(() => Call("RestoreConfigurationFromFile", file)));
            Assert.Contains("Konfiguration wiederherstellen", _logger.Answer(DialogResult.OK));
            Assert.Equal(writes, _logger.Log("WRITE").Length);
            _logger.WaitUntil(() => Text(Box(Page<Panel_Configuration>(), "button1")) == "Restore Configuration", 10, "the restore button to be free again");
        }
    }
}
