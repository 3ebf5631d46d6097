using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_Network : UserControl
    {
        public event EventHandler PingTestRequested;

        public Panel_Network()
        {
            InitializeComponent();
            WiFiencrypt.Text = "WPA2 PSK";
            WifiPower.SelectedIndex = 1;
        }

        public bool IsWiFiInfoTabActive()
        {
            return ReferenceEquals(tabControl1.SelectedTab, tabInfo);
        }

        public bool IsIpSettingsTabActive()
        {
            return ReferenceEquals(tabControl1.SelectedTab, tabIp);
        }

        /// <summary>
        /// Shows the internet ping state: "pending" while a test runs (the button stays disabled),
        /// "success" or "failed" when it has ended.
        /// </summary>
        public void SetPingTestStatus(string status)
        {
            bool pending = string.Equals(status, "pending", StringComparison.OrdinalIgnoreCase);
            PingTest.Enabled = !pending;
            if (pending)
            {
                PingStatus.Text = "Testing ...";
                PingStatus.ForeColor = SystemColors.ControlText;
            }
            else if (string.Equals(status, "success", StringComparison.OrdinalIgnoreCase))
            {
                PingStatus.Text = "Internet reachable";
                PingStatus.ForeColor = Color.Green;
            }
            else
            {
                PingStatus.Text = "Internet not reachable";
                PingStatus.ForeColor = Color.Red;
            }
        }

        public void SetWiFiInfo(string status, string bssid, string rssi, string channel)
        {
            WiFiStatus.Text = status ?? string.Empty;
            WiFiBssid.Text = bssid ?? string.Empty;
            WiFiRssi.Text = rssi ?? string.Empty;
            WiFiChannel.Text = channel ?? string.Empty;
        }

        public void ClearWiFiInfo()
        {
            SetWiFiInfo(string.Empty, string.Empty, string.Empty, string.Empty);
        }

        private void PingTest_Click(object sender, EventArgs e)
        {
            SetPingTestStatus("pending");
            PingTestRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
