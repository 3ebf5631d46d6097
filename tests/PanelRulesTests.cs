using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    public class PanelRulesTests
    {
        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found) return found;
                var nested = Find<T>(child);
                if (nested != null) return nested;
            }
            return null;
        }

        private static string[] PageTexts(TabControl tabs) =>
            tabs.TabPages.Cast<TabPage>().Select(page => page.Text).ToArray();

        [Fact]
        public void TabVisibilityKeepsEnabledPagesAndSelection()
        {
            using (var rs232 = new Panel_RS232())
            using (var sftp = new Panel_SFTP())
            {
                var cases = new (Control panel, System.Action<bool, bool> set, string first, string second)[]
                {
                    (rs232, rs232.SetPortTabsVisible, "RS232 - 1", "RS232 - 2"),
                    (sftp, sftp.SetProtocolTabVisibility, "Client settings", "Server settings"),
                };
                foreach (var c in cases)
                {
                    var tabs = Find<TabControl>(c.panel);
                    tabs.SelectedIndex = 1;
                    c.set(false, true);
                    Assert.Equal(new[] { c.second }, PageTexts(tabs));
                    c.set(true, true);
                    Assert.Equal(new[] { c.first, c.second }, PageTexts(tabs));
                    Assert.Equal(c.second, tabs.SelectedTab.Text);
                    c.set(true, false);
                    Assert.Equal(new[] { c.first }, PageTexts(tabs));
                    Assert.Equal(c.first, tabs.SelectedTab.Text);
                }
            }
        }

        [Fact]
        public void NetworkPanelFollowsTabs()
        {
            using (var network = new Panel_Network())
            {
                network.CreateControl();
                var tabs = Find<TabControl>(network);
                tabs.SelectedIndex = 2;
                Assert.True(network.IsWiFiInfoTabActive());
                Assert.False(network.IsIpSettingsTabActive());
                tabs.SelectedIndex = 1;
                Assert.True(network.IsIpSettingsTabActive());
                Assert.False(network.IsWiFiInfoTabActive());
            }
        }

        [Fact]
        public void ImuCalibrationGainFollowsTheSensitivity()
        {
            using (var imu = new Panel_IMU())
            {
                var gain = typeof(Panel_IMU).GetMethod("CalculateCalibrationGain", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // At 4 g one g is 8192 counts, so a half-span of 8192 counts needs a gain of 1.
                imu.SetAccelerationSensitivityG(4);
                Assert.InRange((double)gain.Invoke(imu, new object[] { 8192.0 }), 0.999, 1.0);
            }
        }

        [Fact]
        public void SftpServerSettingsNeedPortAndCredentialsWhenEnabled()
        {
            using (var sftp = new Panel_SFTP())
            {
                Assert.True(sftp.ValidateServerSettings());
                sftp.ServerPort = 0;
                Assert.False(sftp.ValidateServerSettings());
                sftp.ServerPort = 65536;
                Assert.False(sftp.ValidateServerSettings());
                sftp.ServerPort = 65535;
                sftp.ServerEnabled = true;
                sftp.ServerPassword = "secret";
                Assert.False(sftp.ValidateServerSettings());
                sftp.ServerUser = new string('\u00e4', 32);
                Assert.False(sftp.ValidateServerSettings());
                sftp.ServerUser = new string('u', 63);
                Assert.True(sftp.ValidateServerSettings());
                sftp.ServerPassword = "";
                Assert.False(sftp.ValidateServerSettings());
            }
        }
    }
}
