/*
 * Shows the current UTC time and keeps exactly one time-sync source (manual, GPS or SNTP)
 * selected, turning typed times into a request event. Checkbox clicks and the public setters all
 * end in ApplyTimeSyncSelection, which checks one box, clears the others and then lets
 * ApplyControlStates copy the box states into the volatile flags and enable the matching inputs.
 * The public getters read those flags rather than the checkboxes. While the panel is visible, a
 * one-second timer refreshes the UTC field. The two set buttons parse their text in the fixed
 * format and raise UtcTimeSetRequested with Unix seconds.
 */
using System;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_DateTime : System.Windows.Forms.UserControl
    {
        private const string DateTimeFormat = "yyyy/MM/dd HH:mm:ss";
        /// <summary>
        /// Written only from the UI-thread VisibleChanged handler; volatile so any thread reading
        /// IsPanelActive sees the latest value.
        /// </summary>
        private volatile bool _isPanelActive;
        private volatile bool _timeSyncSntpEnabled;
        /// <summary>
        /// Starts true to match the Manual selection the constructor applies.
        /// </summary>
        private volatile bool _timeSyncManualEnabled = true;
        private volatile bool _timeSyncGpsEnabled;
        /// <summary>
        /// Set while ApplyTimeSyncSelection assigns Checked, so the CheckedChanged events those
        /// assignments raise return at once instead of re-entering the selection logic.
        /// </summary>
        private bool _syncSelectionUpdateInProgress;
        private readonly System.Windows.Forms.Timer _utcUpdateTimer;
        private enum TimeSyncSelection
        {
            Manual,
            Gps,
            Sntp
        }
        public Panel_DateTime()
        {
            InitializeComponent();
            // An empty value makes both labels read "Diff last ...: none" from the start,
            // replacing the designer's placeholder text.
            SetFoundSntpTime(string.Empty);
            SetFoundGpsTime(string.Empty);
            _utcUpdateTimer = new System.Windows.Forms.Timer();
            // A Windows Forms timer runs Tick on the UI thread, so the handler can write to
            // controls directly.
            _utcUpdateTimer.Interval = 1000;
            _utcUpdateTimer.Tick += UtcUpdateTimer_Tick;
            VisibleChanged += Panel_DateTime_VisibleChanged;
            button1.Click += SetUtcTimeButton_Click;
            button2.Click += SetUserTimeButton_Click;
            SynctimeManual.CheckedChanged += SyncTimeSource_CheckedChanged;
            SynctimeGPS.CheckedChanged += SyncTimeSource_CheckedChanged;
            SynctimeSNTP.CheckedChanged += SyncTimeSource_CheckedChanged;
            // Runs after the handlers are attached, but the guard flag suppresses them; it sets
            // the checkboxes, flags and enabled states to one consistent Manual state.
            ApplyTimeSyncSelection(TimeSyncSelection.Manual);
        }

        /// <summary>
        /// The payload is seconds since the Unix epoch for the requested UTC time.
        /// </summary>
        public event EventHandler<long> UtcTimeSetRequested;

        private void Panel_DateTime_VisibleChanged(object sender, EventArgs e)
        {
            _isPanelActive = Visible;
            if (Visible)
            {
                // Refreshes at once so the field is not up to one second stale when the panel
                // appears.
                UpdateUtcTimeField();
                _utcUpdateTimer.Start();
                return;
            }

            _utcUpdateTimer.Stop();
        }

        private void UtcUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stops the timer if a tick still arrives after the panel was hidden.
            if (!Visible)
            {
                _utcUpdateTimer.Stop();
                return;
            }

            UpdateUtcTimeField();
        }

        public bool IsPanelActive
        {
            get { return _isPanelActive; }
        }

        public void SetDeviceTime(string value)
        {
            DeviceTime.Text = value ?? string.Empty;
        }

        public void SetFoundSntpTime(string value)
        {
            // "no SNTP" is matched case-insensitively and shown without the prefix; null or
            // whitespace shows "none".
            if (string.Equals(value, "no SNTP", StringComparison.OrdinalIgnoreCase))
            {
                foundSNTPtime.Text = "no SNTP";
                return;
            }

            foundSNTPtime.Text = string.IsNullOrWhiteSpace(value) ? "Diff last SNTP: none" : "Diff last SNTP: " + value;
        }

        public void SetFoundGpsTime(string value)
        {
            if (string.Equals(value, "no GPS", StringComparison.OrdinalIgnoreCase))
            {
                foundGPStime.Text = "no GPS";
                return;
            }

            foundGPStime.Text = string.IsNullOrWhiteSpace(value) ? "Diff last GPS: none" : "Diff last GPS: " + value;
        }

        public bool TimeSyncSntpEnabled
        {
            get { return _timeSyncSntpEnabled; }
        }

        public bool TimeSyncManualEnabled
        {
            get { return _timeSyncManualEnabled; }
        }

        public bool TimeSyncGpsEnabled
        {
            get { return _timeSyncGpsEnabled; }
        }

        public string NtpServer
        {
            get { return ntpserver.Text ?? string.Empty; }
        }

        public int TimeOffsetMinutes
        {
            get
            {
                int value;
                // Empty or non-numeric text yields 0; for example "-30" gives -30, while "1.5"
                // fails to parse and gives 0.
                return int.TryParse(timeoffset.Text, out value) ? value : 0;
            }
        }

        public bool UseTimeSlewEnabled
        {
            get { return UseTimeSlew.Checked; }
        }

        public void SetTimeSyncSntpEnabled(bool enabled)
        {
            // Enabling makes SNTP the only source. Disabling falls back to Manual unless GPS is
            // checked; in that case the boxes stay as they are and only the flags and enabled
            // states are refreshed.
            if (enabled)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
            }
            else if (!SynctimeGPS.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Manual);
            }
            else
            {
                ApplyControlStates();
            }
        }

        public void SetTimeSyncGpsEnabled(bool enabled)
        {
            if (enabled)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Gps);
            }
            else if (!SynctimeSNTP.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Manual);
            }
            else
            {
                ApplyControlStates();
            }
        }

        /// <summary>
        /// When both are true, SNTP takes precedence over GPS.
        /// </summary>
        public void SetTimeSyncSelection(bool sntpEnabled, bool gpsEnabled)
        {
            if (sntpEnabled)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
            }
            else if (gpsEnabled)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Gps);
            }
            else
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Manual);
            }
        }

        public void SetNtpServer(string value)
        {
            ntpserver.Text = value ?? string.Empty;
        }

        public void SetTimeOffsetMinutes(int value)
        {
            timeoffset.Text = value.ToString();
        }

        public void SetUseTimeSlewEnabled(bool enabled)
        {
            UseTimeSlew.Checked = enabled;
        }

        /// <summary>
        /// A box that became checked becomes the only selection. If unchecking leaves no box
        /// checked, Manual is reselected, so at least one source always stays checked; clicking a
        /// checked Manual box therefore checks it again.
        /// </summary>
        private void SyncTimeSource_CheckedChanged(object sender, EventArgs e)
        {
            if (_syncSelectionUpdateInProgress)
            {
                return;
            }

            if (sender == SynctimeManual && SynctimeManual.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Manual);
                return;
            }

            if (sender == SynctimeGPS && SynctimeGPS.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Gps);
                return;
            }

            if (sender == SynctimeSNTP && SynctimeSNTP.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Sntp);
                return;
            }

            if (!SynctimeManual.Checked && !SynctimeGPS.Checked && !SynctimeSNTP.Checked)
            {
                ApplyTimeSyncSelection(TimeSyncSelection.Manual);
                return;
            }

            ApplyControlStates();
        }

        private void ApplyTimeSyncSelection(TimeSyncSelection selection)
        {
            // The finally block clears the guard even if a handler throws, so later user clicks
            // are not ignored.
            _syncSelectionUpdateInProgress = true;
            try
            {
                SynctimeManual.Checked = selection == TimeSyncSelection.Manual;
                SynctimeGPS.Checked = selection == TimeSyncSelection.Gps;
                SynctimeSNTP.Checked = selection == TimeSyncSelection.Sntp;
                ApplyControlStates();
            }
            finally
            {
                _syncSelectionUpdateInProgress = false;
            }
        }

        private void ApplyControlStates()
        {
            bool manualSelected = SynctimeManual.Checked;
            bool sntpSelected = SynctimeSNTP.Checked;
            bool gpsSelected = SynctimeGPS.Checked;

            _timeSyncManualEnabled = manualSelected;
            _timeSyncSntpEnabled = sntpSelected;
            _timeSyncGpsEnabled = gpsSelected;

            button1.Enabled = manualSelected;
            button2.Enabled = manualSelected;
            // The UTC field is display-only; it is filled only by UpdateUtcTimeField.
            LokalUTCtime.Enabled = false;
            localusertime.Enabled = manualSelected;
            ntpserver.Enabled = sntpSelected;
        }

        private void SetUtcTimeButton_Click(object sender, EventArgs e)
        {
            DateTime value;
            // Parses the displayed text, so the request carries the value last written by the
            // timer, up to one second old and truncated to whole seconds.
            if (TryParseDisplayedDateTime(LokalUTCtime.Text, out value))
            {
                RaiseUtcTimeSetRequested(value);
                return;
            }

            MessageBox.Show(
                "UTC time must match " + DateTimeFormat + ".",
                "Invalid UTC time",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        private void SetUserTimeButton_Click(object sender, EventArgs e)
        {
            DateTime value;
            if (!TryParseDisplayedDateTime(localusertime.Text, out value))
            {
                MessageBox.Show(
                    "User time must match " + DateTimeFormat + ".",
                    "Invalid user time",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Typed time is treated as UTC plus the offset; with an offset of 60, a typed 14:30:00
            // is sent as 13:30:00.
            DateTime utcValue = value.AddMinutes(-TimeOffsetMinutes);
            RaiseUtcTimeSetRequested(utcValue);
        }

        private static bool TryParseDisplayedDateTime(string value, out DateTime dateTime)
        {
            // The exact format with the invariant culture treats "/" and ":" as literal characters
            // regardless of locale. Any other shape, such as a one-digit month, fails to parse.
            return DateTime.TryParseExact(
                value,
                DateTimeFormat,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None,
                out dateTime);
        }

        private void RaiseUtcTimeSetRequested(DateTime utcDateTime)
        {
            // SpecifyKind marks the value as UTC, so DateTimeOffset uses a zero offset instead of
            // the local one; one minute past the epoch gives 60.
            long unixSeconds = new System.DateTimeOffset(DateTime.SpecifyKind(
                utcDateTime,
                DateTimeKind.Utc)).ToUnixTimeSeconds();
            // The local copy keeps the handler from turning null between the check and the call if
            // the last subscriber detaches.
            var handler = UtcTimeSetRequested;
            if (handler != null)
            {
                handler(this, unixSeconds);
            }
        }

        private void UpdateUtcTimeField()
        {
            // The invariant culture keeps the text in the exact form that
            // TryParseDisplayedDateTime accepts.
            LokalUTCtime.Text = DateTime.UtcNow.ToString(
                DateTimeFormat,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        private void SynctimeGPS_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
