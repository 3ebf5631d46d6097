/*
 * Shows the device clock and a live UTC clock, lets the user pick exactly one time-sync source,
 * and turns the two set buttons into a Unix-seconds request raised through UtcTimeSetRequested.
 * The three sync check boxes act like radio buttons. Every change goes through
 * ApplyTimeSyncSelection, which checks one box while a re-entrancy flag is set. ApplyControlStates
 * then copies the boxes into volatile fields and enables the matching controls. A one-second timer
 * runs only while the panel is visible and refreshes the UTC field. The host reads the public
 * properties and calls the Set methods to load stored settings.
 */
namespace CyteTo
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    public partial class Panel_DateTime : UserControl
    {
        /// <summary>
        /// Shared by both parsers, the UTC display and the error messages. The parse uses the
        /// invariant culture, so '/' and ':' are literal separators and hours use the 24-hour
        /// clock.
        /// </summary>
        private const string DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

        private readonly Timer _utcUpdateTimer;
        private readonly Label _utcLogProfilesHint;
        /// <summary>
        /// Written only from VisibleChanged; IsPanelActive returns this last stored visibility.
        /// </summary>
        private volatile bool _isPanelActive;
        /// <summary>
        /// Starts true to match the Manual selection the constructor applies. These three fields
        /// are written only by ApplyControlStates, and the public properties read them instead of
        /// the check boxes.
        /// </summary>
        private volatile bool _timeSyncManualEnabled = true;
        private volatile bool _timeSyncSntpEnabled;
        private volatile bool _timeSyncGpsEnabled;
        /// <summary>
        /// Set while ApplyTimeSyncSelection assigns the boxes, so the CheckedChanged events those
        /// assignments fire are ignored.
        /// </summary>
        private bool _syncSelectionUpdateInProgress;

        /// <summary>
        /// The argument is whole Unix seconds in UTC, built by RaiseUtcTimeSetRequested.
        /// </summary>
        public event EventHandler<long> UtcTimeSetRequested;

        public Panel_DateTime()
        {
            this.InitializeComponent();
            // An empty value gives the "Diff last ...: none" text for both labels.
            this.SetFoundSntpTime(String.Empty);
            this.SetFoundGpsTime(String.Empty);
            this._utcUpdateTimer = new Timer();
            this._utcUpdateTimer.Interval = 1000;
            this._utcUpdateTimer.Tick += this.UtcUpdateTimer_Tick;
            this.VisibleChanged += this.Panel_DateTime_VisibleChanged;
            this.button1.Click += this.SetUtcTimeButton_Click;
            this.button2.Click += this.SetUserTimeButton_Click;
            this.SynctimeManual.CheckedChanged += this.SyncTimeSource_CheckedChanged;
            this.SynctimeGPS.CheckedChanged += this.SyncTimeSource_CheckedChanged;
            this.SynctimeSNTP.CheckedChanged += this.SyncTimeSource_CheckedChanged;
            // The offset check box only changes whether the offset box and its label are enabled;
            // the sync choice stays as it is.
            this.checkBox2.CheckedChanged += (sender, args) => this.ApplyControlStates();

            // Created in code and placed on the offset row, to the right of the offset box, which
            // ends at x=163. MaximumSize with height 0 lets AutoSize wrap the text at 260 pixels.
            this._utcLogProfilesHint = new Label
            {
                Name = "UtcLogProfilesHint",
                Text = string.Empty,
                Visible = false,
                AutoSize = true,
                MaximumSize = new Size(260, 0),
                ForeColor = SystemColors.GrayText,
                Location = new Point(178, 264),
            };
            this.Controls.Add(this._utcLogProfilesHint);

            // The designer leaves all three sync boxes unchecked, so this makes exactly one box
            // checked from the start.
            this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
        }

        private enum TimeSyncSelection
        {
            Manual,
            Gps,
            Sntp,
        }

        /// <summary>
        /// Shows or hides an inline hint that the time zone setting applies to
        /// filenames and binary timestamps.
        /// </summary>
        public void SetUtcLogProfileHint(bool visible)
        {
            this._utcLogProfilesHint.Text = visible
                ? "Time zone setting applies to filenames and binary timestamps."
                : string.Empty;
            this._utcLogProfilesHint.Visible = visible;
        }

        private void Panel_DateTime_VisibleChanged(object sender, EventArgs e)
        {
            // The field is filled at once, so the user does not wait a full tick for the first
            // value.
            this._isPanelActive = this.Visible;
            if (this.Visible)
            {
                this.UpdateUtcTimeField();
                this._utcUpdateTimer.Start();
                return;
            }

            this._utcUpdateTimer.Stop();
        }

        private void UtcUpdateTimer_Tick(object sender, EventArgs e)
        {
            // If a tick arrives while the panel is hidden, the timer stops itself and the field is
            // not updated.
            if (!this.Visible)
            {
                this._utcUpdateTimer.Stop();
                return;
            }

            this.UpdateUtcTimeField();
        }

        public bool IsPanelActive => this._isPanelActive;

        public void SetDeviceTime(string value)
        {
            this.DeviceTime.Text = value ?? String.Empty;
        }

        public void SetFoundSntpTime(string value)
        {
            // The marker text is shown as it is, in any letter case. A null or blank value shows
            // "none", and any other value is shown after the "Diff last SNTP:" prefix.
            if (String.Equals(value, "no SNTP", StringComparison.OrdinalIgnoreCase))
            {
                this.foundSNTPtime.Text = "no SNTP";
                return;
            }

            this.foundSNTPtime.Text = String.IsNullOrWhiteSpace(value)
                ? "Diff last SNTP: none"
                : "Diff last SNTP: " + value;
        }

        public void SetFoundGpsTime(string value)
        {
            if (String.Equals(value, "no GPS", StringComparison.OrdinalIgnoreCase))
            {
                this.foundGPStime.Text = "no GPS";
                return;
            }

            this.foundGPStime.Text = String.IsNullOrWhiteSpace(value)
                ? "Diff last GPS: none"
                : "Diff last GPS: " + value;
        }

        public bool TimeSyncSntpEnabled => this._timeSyncSntpEnabled;

        public bool TimeSyncManualEnabled => this._timeSyncManualEnabled;

        public bool TimeSyncGpsEnabled => this._timeSyncGpsEnabled;

        public string NtpServer => this.ntpserver.Text ?? String.Empty;

        public int TimeOffsetMinutes
        {
            get
            {
                int offsetMinutes;
                // An invalid offset reads as 0. Callers that must tell the two apart use
                // TryGetTimeOffsetMinutes.
                return this.TryGetTimeOffsetMinutes(out offsetMinutes)
                    ? offsetMinutes
                    : 0;
            }
        }

        public bool TryGetTimeOffsetMinutes(out int value)
        {
            value = 0;
            // When the time-zone box is unchecked, this returns true with 0 and ignores the text.
            // Otherwise the text must be an integer from -720 to 840 (UTC-12:00 to UTC+14:00);
            // "330" passes. "900" returns false, but value is left at 900, so callers must rely on
            // the return value.
            return !this.checkBox2.Checked ||
                (int.TryParse(this.timeoffset.Text, out value) && value >= -720 && value <= 840);
        }

        public bool UseTimeSlewEnabled => this.UseTimeSlew.Checked;

        /// <summary>
        /// Turning SNTP off keeps GPS if GPS is checked and otherwise falls back to Manual, so one
        /// source always stays selected.
        /// </summary>
        public void SetTimeSyncSntpEnabled(bool enabled)
        {
            if (enabled)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
                return;
            }

            if (this.SynctimeGPS.Checked)
            {
                this.ApplyControlStates();
                return;
            }

            this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
        }

        public void SetTimeSyncGpsEnabled(bool enabled)
        {
            if (enabled)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Gps);
                return;
            }

            if (this.SynctimeSNTP.Checked)
            {
                this.ApplyControlStates();
                return;
            }

            this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
        }

        /// <summary>
        /// If both flags are true, SNTP wins.
        /// </summary>
        public void SetTimeSyncSelection(bool sntpEnabled, bool gpsEnabled)
        {
            if (sntpEnabled)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
                return;
            }

            if (gpsEnabled)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Gps);
                return;
            }

            this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
        }

        public void SetNtpServer(string value)
        {
            this.ntpserver.Text = value ?? String.Empty;
        }

        /// <summary>
        /// A value of 0 unchecks the time-zone box, so a stored 0 reads back as disabled. The
        /// checkBox2 handler already runs when Checked actually changes; the explicit call also
        /// covers the case where it does not change.
        /// </summary>
        public void SetTimeOffsetMinutes(int value)
        {
            this.timeoffset.Text = value.ToString();
            this.checkBox2.Checked = value != 0;
            this.ApplyControlStates();
        }

        public void SetUseTimeSlewEnabled(bool enabled)
        {
            this.UseTimeSlew.Checked = enabled;
        }

        private void SyncTimeSource_CheckedChanged(object sender, EventArgs e)
        {
            if (this._syncSelectionUpdateInProgress)
            {
                return;
            }

            // A box that becomes checked selects its source and clears the other two.
            if (sender == this.SynctimeManual && this.SynctimeManual.Checked)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
                return;
            }

            if (sender == this.SynctimeGPS && this.SynctimeGPS.Checked)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Gps);
                return;
            }

            if (sender == this.SynctimeSNTP && this.SynctimeSNTP.Checked)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
                return;
            }

            // Unchecking the only checked box would leave no source, so Manual is checked again.
            // For example, unchecking GPS while it is alone gives Manual.
            if (!this.SynctimeManual.Checked && !this.SynctimeGPS.Checked && !this.SynctimeSNTP.Checked)
            {
                this.ApplyTimeSyncSelection(TimeSyncSelection.Manual);
                return;
            }

            // A box was unchecked while another stays checked, so only the states are refreshed.
            this.ApplyControlStates();
        }

        private void ApplyTimeSyncSelection(TimeSyncSelection selection)
        {
            // Each assignment below fires SyncTimeSource_CheckedChanged. The finally block clears
            // the flag even if a handler throws.
            this._syncSelectionUpdateInProgress = true;
            try
            {
                this.SynctimeManual.Checked = selection == TimeSyncSelection.Manual;
                this.SynctimeGPS.Checked = selection == TimeSyncSelection.Gps;
                this.SynctimeSNTP.Checked = selection == TimeSyncSelection.Sntp;
                this.ApplyControlStates();
            }
            finally
            {
                this._syncSelectionUpdateInProgress = false;
            }
        }

        private void ApplyControlStates()
        {
            var manualEnabled = this.SynctimeManual.Checked;
            var sntpEnabled = this.SynctimeSNTP.Checked;
            var gpsEnabled = this.SynctimeGPS.Checked;

            this._timeSyncManualEnabled = manualEnabled;
            this._timeSyncSntpEnabled = sntpEnabled;
            this._timeSyncGpsEnabled = gpsEnabled;

            this.button1.Enabled = manualEnabled;
            this.button2.Enabled = manualEnabled;
            // The UTC field is always display-only; only the timer fills it.
            this.LokalUTCtime.Enabled = false;
            this.localusertime.Enabled = manualEnabled;

            this.ntpserver.Enabled = sntpEnabled;
            // The offset controls follow checkBox2 whatever sync source is selected.
            this.timeoffset.Enabled = this.checkBox2.Checked;
            this.label2.Enabled = this.checkBox2.Checked;
        }

        private void SetUtcTimeButton_Click(object sender, EventArgs e)
        {
            DateTime utcDateTime;
            // The displayed text is parsed instead of reading the clock, so the time sent is the
            // last tick's value and can be up to about a second old.
            if (!TryParseDisplayedDateTime(this.LokalUTCtime.Text, out utcDateTime))
            {
                MessageBox.Show(
                    "UTC time must match " + DateTimeFormat + ".",
                    "Invalid UTC time",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            this.RaiseUtcTimeSetRequested(utcDateTime);
        }

        private void SetUserTimeButton_Click(object sender, EventArgs e)
        {
            DateTime localDateTime;
            if (!TryParseDisplayedDateTime(this.localusertime.Text, out localDateTime))
            {
                MessageBox.Show(
                    "User time must match " + DateTimeFormat + ".",
                    "Invalid user time",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            int timeZoneOffsetMinutes;
            // The offset is checked only after the typed time parses.
            if (!this.TryGetTimeOffsetMinutes(out timeZoneOffsetMinutes))
            {
                MessageBox.Show(
                    "Please enter a time zone offset in whole minutes from -720 to 840.",
                    "Invalid time zone offset",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                this.timeoffset.Focus();
                return;
            }

            // The offset is subtracted to get UTC: local 12:00 with +120 becomes 10:00. With the
            // time-zone box unchecked the offset is 0, so the typed time is sent as UTC.
            var utcDateTime = localDateTime.AddMinutes(-timeZoneOffsetMinutes);
            this.RaiseUtcTimeSetRequested(utcDateTime);
        }

        /// <summary>
        /// Only the exact format is accepted. The result has Unspecified kind, and no time zone is
        /// applied here.
        /// </summary>
        private static bool TryParseDisplayedDateTime(string value, out DateTime dateTime)
        {
            return DateTime.TryParseExact(
                value,
                DateTimeFormat,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out dateTime);
        }

        private void RaiseUtcTimeSetRequested(DateTime utcDateTime)
        {
            // SpecifyKind(Utc) makes DateTimeOffset use a zero offset instead of the machine's
            // local zone before the value is converted to Unix seconds.
            var unixTimeSeconds = new DateTimeOffset(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
            // With no subscriber, the request is dropped without notice.
            this.UtcTimeSetRequested?.Invoke(this, unixTimeSeconds);
        }

        private void UpdateUtcTimeField()
        {
            this.LokalUTCtime.Text = DateTime.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        private void SynctimeGPS_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
