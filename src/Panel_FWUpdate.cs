/*
 * The "Firmware" page. The user picks an ESP32 app image (.bin) and starts the update; a
 * background task takes the serial port from Form1 (BeginExclusiveSerialAccess), flashes the image
 * over SerialPortNumber with the ROM bootloader (ESP32SerialUpload) and always hands the port back
 * (EndExclusiveSerialAccess), after which Form1 reconnects and reads the new version itself.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using ESP32SerialUpload;

namespace CyteTo
{
    public partial class Panel_FWUpdate : UserControl
    {
        private static readonly Regex VersionPattern = new Regex(@"(\d+(?:\.\d+){1,3})");
        private static readonly Regex FwPattern = new Regex(@"FW\D{0,6}(\d+(?:\.\d+){1,3})");

        private string _serialPortNumber = "COM0";
        /// <summary>True from the start click until the task has handed the port back.</summary>
        private volatile bool _busy;

        /// <summary>Takes the logger's port from the program; returns the token for the End call.</summary>
        public Func<bool> BeginExclusiveSerialAccess { get; set; }
        public Action<bool> EndExclusiveSerialAccess { get; set; }

        /// <summary>The logger's port ("COM0" = none found); the update writes to it.</summary>
        public string SerialPortNumber
        {
            get => _serialPortNumber;
            set
            {
                _serialPortNumber = value;
                PortLabel.Text = "Logger port: " + (HasPort ? value : "none found");
            }
        }

        private bool HasPort => !string.IsNullOrEmpty(_serialPortNumber) && _serialPortNumber != "COM0";

        public Panel_FWUpdate()
        {
            InitializeComponent();
        }

        /// <summary>Master mode changes nothing on this page: the update is the same in both modes.</summary>
        public void SetMasterMode(bool enabled)
        {
        }

        /// <summary>May be called from any thread; never touches a running update.</summary>
        public void NotifySerialDisconnected()
        {
            if (InvokeRequired)
            {
                Post(NotifySerialDisconnected);
                return;
            }
            if (!_busy && HasPort)
                PortLabel.Text = "Logger port: " + _serialPortNumber + " (not connected)";
        }

        /// <summary>Leaving the page clears the last progress and outcome unless an update runs.</summary>
        public void NotifyPanelDeactivated()
        {
            if (_busy) return;
            UpdateProgress.Value = 0;
            UpdateStatus.Text = "";
        }

        /// <summary>
        /// The firmware version in a ping reply, as FirmwareCompatibilityProfile.Find reads it
        /// ("1.1.14"): sys.FW, else fw_ver (in sys or at the root), else the number after "FW".
        /// </summary>
        public static bool TryGetFirmwarePingVersion(string pingReply, out string version)
        {
            version = null;
            if (string.IsNullOrEmpty(pingReply)) return false;
            int brace = pingReply.IndexOf('{');
            if (brace >= 0)
            {
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(pingReply.Substring(brace)))
                    {
                        JsonElement root = document.RootElement;
                        JsonElement sys = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("sys", out JsonElement s) ? s : default;
                        foreach (var (scope, key) in new[] { (sys, "FW"), (sys, "fw_ver"), (root, "FW"), (root, "fw_ver") })
                        {
                            if (scope.ValueKind == JsonValueKind.Object && scope.TryGetProperty(key, out JsonElement value) &&
                                TryVersion(VersionPattern.Match(value.ToString()), out version))
                                return true;
                        }
                    }
                }
                catch (JsonException)
                {
                    // Not JSON after all: the text search below decides.
                }
            }
            return TryVersion(FwPattern.Match(pingReply), out version);
        }

        private static bool TryVersion(Match match, out string version)
        {
            version = match.Success && Version.TryParse(match.Groups[1].Value, out _) ? match.Groups[1].Value : null;
            return version != null;
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            openFirmwareDialog.Filter = "Firmware image (*.bin)|*.bin";
            if (openFirmwareDialog.ShowDialog(this) != DialogResult.OK) return;
            FirmwareFile.Text = openFirmwareDialog.FileName;
            UpdateStatus.Text = "";
            UpdateProgress.Value = 0;
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            if (_busy) return;
            if (FirmwareFile.Text.Length == 0)
            {
                UpdateStatus.Text = "Choose a firmware image (.bin) first.";
                return;
            }
            if (!HasPort)
            {
                UpdateStatus.Text = "No logger port found. Connect the logger first.";
                return;
            }
            byte[] image;
            try
            {
                image = File.ReadAllBytes(FirmwareFile.Text);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException ||
                                       ex is ArgumentException || ex is NotSupportedException)
            {
                UpdateStatus.Text = "The firmware file cannot be read: " + ex.Message;
                return;
            }
            string refusal = Esp32RomLoader.CheckImage(image);
            if (refusal != null)
            {
                UpdateStatus.Text = refusal;
                return;
            }
            SetBusy(true);
            UpdateProgress.Value = 0;
            UpdateStatus.Text = "Waiting for the serial port ...";
            string port = _serialPortNumber;
            Task.Run(() => RunUpdate(port, image));
        }

        private void RunUpdate(string port, byte[] image)
        {
            string outcome;
            bool held = false, token = false;
            try
            {
                // Begin can block for up to 5 s; if it throws, it has released the port itself.
                token = BeginExclusiveSerialAccess();
                held = true;
                Post(() => UpdateStatus.Text = "Writing the firmware to " + port + " ...");
                Esp32RomLoader.Flash(port, image, percent => Post(() => UpdateProgress.Value = percent));
                outcome = "Firmware update finished. The logger restarts and reconnects with the new firmware.";
            }
            catch (Exception ex)
            {
                outcome = "Firmware update failed: " + ex.Message;
            }
            finally
            {
                if (held) EndExclusiveSerialAccess(token);
            }
            Post(() =>
            {
                SetBusy(false);
                UpdateStatus.Text = outcome;
            });
        }

        private void SetBusy(bool busy)
        {
            _busy = busy;
            StartButton.Enabled = !busy;
            BrowseButton.Enabled = !busy;
        }

        private void Post(Action action)
        {
            try
            {
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The panel is closing or has no window yet.
            }
        }
    }
}
