/*
 * Ties the over-the-air update option to the sFTP/FTP checkbox: the constructor builds the
 * controls, subscribes to SysSFTP changes, then syncs once, so OTAupdateEn and its heading follow
 * SysSFTP's checked state.
 */
using System;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_HWModules : UserControl
    {
        public Panel_HWModules()
        {
            InitializeComponent();
            SysSFTP.CheckedChanged += SysSFTP_CheckedChanged;
            // CheckedChanged does not fire at construction, so without this call the OTA option
            // would start enabled while SysSFTP starts unchecked.
            UpdateOtaUpdateAvailability();
        }

        private void SysSFTP_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOtaUpdateAvailability();
        }

        private void UpdateOtaUpdateAvailability()
        {
            bool sftpEnabled = SysSFTP.Checked;
            // Disabling leaves OTAupdateEn's Checked value unchanged.
            OTAupdateEn.Enabled = sftpEnabled;
            label2.Enabled = sftpEnabled;
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void label15_Click(object sender, EventArgs e)
        {

        }
    }
}
