/*
 * The DWO page: the customer settings that a configuration write sends as DwoSettings, the
 * mounting calibration runs (level XY, Z tilt and Z drive-in, each calibrated or only verified)
 * and the reset of the DWO default values. The host runs the calibrations and the reset and
 * reports back through SetMountingXYStatus, SetMountingTiltCountdown and
 * SetDefaultSettingsResetBusy.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace CyteTo
{
    /// <summary>
    /// An axis of the logger as the firmware numbers it in OrientationLong and OrientationLat.
    /// The sources give no numbering; this order is a placeholder to be checked with the firmware.
    /// </summary>
    public enum DwoOrientation
    {
        PlusX = 0,
        MinusX = 1,
        PlusY = 2,
        MinusY = 3
    }

    public partial class Panel_DWO : UserControl
    {
        // The orientation selectors list these values in this order.
        private static readonly DwoOrientation[] OrientationValues =
            { DwoOrientation.PlusX, DwoOrientation.MinusX, DwoOrientation.PlusY, DwoOrientation.MinusY };
        private const int MaxSensorIdBytes = 16;

        // While true, programmatic changes raise no change events.
        private bool _applying;
        private bool _mountingActive;
        private bool _resetBusy;

        public event EventHandler DefaultSettingsResetRequested;
        /// <summary>Raised when the user picks another forward or bargraph axis.</summary>
        public event EventHandler MountingOrientationChanged;
        /// <summary>Raised when the user changes the wiper detection interval.</summary>
        public event EventHandler WiperTimingChanged;
        public event EventHandler MountingXYCalibrationRequested;
        public event EventHandler MountingXYVerificationRequested;
        public event EventHandler MountingZTiltCalibrationRequested;
        public event EventHandler MountingZTiltVerificationRequested;
        public event EventHandler MountingZDriveCalibrationRequested;
        public event EventHandler MountingZDriveVerificationRequested;

        public Panel_DWO()
        {
            InitializeComponent();
            MountXYCalibrate.Click += (s, e) => MountingXYCalibrationRequested?.Invoke(this, EventArgs.Empty);
            MountXYVerify.Click += (s, e) => MountingXYVerificationRequested?.Invoke(this, EventArgs.Empty);
            MountZTiltCalibrate.Click += (s, e) => MountingZTiltCalibrationRequested?.Invoke(this, EventArgs.Empty);
            MountZTiltVerify.Click += (s, e) => MountingZTiltVerificationRequested?.Invoke(this, EventArgs.Empty);
            MountZDriveCalibrate.Click += (s, e) => MountingZDriveCalibrationRequested?.Invoke(this, EventArgs.Empty);
            MountZDriveVerify.Click += (s, e) => MountingZDriveVerificationRequested?.Invoke(this, EventArgs.Empty);
            ResetDefaults.Click += (s, e) => DefaultSettingsResetRequested?.Invoke(this, EventArgs.Empty);
            ForwardOrientation.SelectedIndexChanged += OrientationSelectionChanged;
            BargraphOrientation.SelectedIndexChanged += OrientationSelectionChanged;
            WiperInterval.ValueChanged += delegate
            {
                if (!_applying) WiperTimingChanged?.Invoke(this, EventArgs.Empty);
            };
            ApplyConfiguration(new DwoSettings());
        }

        /// <summary>Angle text as the host's status messages show it, e.g. "12.3".</summary>
        public static string FormatMountAngle(float degrees)
        {
            return degrees.ToString("F1", CultureInfo.CurrentCulture);
        }

        public void ApplyConfiguration(DwoSettings settings)
        {
            if (settings == null)
                return;
            _applying = true;
            try
            {
                Driver.Text = settings.driver;
                DriverId.Text = settings.driver_id;
                VehicleId.Text = settings.vehicle_id;
                LoggerId.Text = settings.logger_id;
                Testplan.Text = settings.testplan;
                Pt100SensorId.Text = settings.pt100_sensor_id;
                WiperSensorId.Text = settings.wiper_sensor_id;
                GLimitLateral.Text = settings.g_limit_lateral_mg.ToString(CultureInfo.InvariantCulture);
                GLimitLongitudinal.Text = settings.g_limit_longitudinal_mg.ToString(CultureInfo.InvariantCulture);
                SpeedLimit.Text = settings.speed_limit_kmh.ToString(CultureInfo.InvariantCulture);
                // The selector takes any uint, so a loaded interval outside 1..3600 is shown as it
                // is and the write rejects it instead of sending a clamped value.
                WiperInterval.Value = settings.wiper_detection_interval_s;
                MountAngleX.Text = FormatAngleField(settings.mount_angle_x_deg);
                MountAngleY.Text = FormatAngleField(settings.mount_angle_y_deg);
                MountAngleZ.Text = FormatAngleField(settings.mount_angle_z_deg);
                ForwardOrientation.SelectedIndex = Array.IndexOf(OrientationValues, settings.orientation_longitudinal);
                BargraphOrientation.SelectedIndex = Array.IndexOf(OrientationValues, settings.orientation_lateral);
            }
            finally { _applying = false; }
        }

        /// <summary>
        /// Reads the page; false when a limit is not a whole number from 0 to 4294967295, the
        /// wiper interval is not a whole number from 1 to 3600 s, an angle lies outside -180..180
        /// degrees, forward and bargraph are unset or on the same axis (either sign), or a sensor
        /// ID exceeds 16 UTF-8 bytes.
        /// </summary>
        public bool TryGetConfiguration(out DwoSettings settings)
        {
            settings = null;
            uint lateral, longitudinal, speed;
            if (!TryReadLimit(GLimitLateral, out lateral) || !TryReadLimit(GLimitLongitudinal, out longitudinal)
                || !TryReadLimit(SpeedLimit, out speed))
                return false;
            decimal wiperInterval = WiperInterval.Value;
            if (wiperInterval < 1 || wiperInterval > 3600)
                return false;
            float x, y, z;
            if (!TryReadAngle(MountAngleX, out x) || !TryReadAngle(MountAngleY, out y) || !TryReadAngle(MountAngleZ, out z))
                return false;
            int forwardIndex = ForwardOrientation.SelectedIndex, bargraphIndex = BargraphOrientation.SelectedIndex;
            if (forwardIndex < 0 || bargraphIndex < 0 || IsXAxis(OrientationValues[forwardIndex]) == IsXAxis(OrientationValues[bargraphIndex]))
                return false;
            if (Encoding.UTF8.GetByteCount(Pt100SensorId.Text) > MaxSensorIdBytes
                || Encoding.UTF8.GetByteCount(WiperSensorId.Text) > MaxSensorIdBytes)
                return false;

            settings = new DwoSettings
            {
                driver = Driver.Text,
                driver_id = DriverId.Text,
                vehicle_id = VehicleId.Text,
                logger_id = LoggerId.Text,
                testplan = Testplan.Text,
                g_limit_lateral_mg = lateral,
                g_limit_longitudinal_mg = longitudinal,
                speed_limit_kmh = speed,
                wiper_detection_interval_s = (uint)wiperInterval,
                mount_angle_x_deg = x,
                mount_angle_y_deg = y,
                mount_angle_z_deg = z,
                orientation_longitudinal = OrientationValues[forwardIndex],
                orientation_lateral = OrientationValues[bargraphIndex],
                pt100_sensor_id = Pt100SensorId.Text,
                wiper_sensor_id = WiperSensorId.Text
            };
            return true;
        }

        /// <summary>
        /// Shows the state of a mounting run. While active the run buttons and the reset are
        /// disabled. Non-null angles and axes are results the logger has already saved; they
        /// replace the page's values, and null ones leave them as they are.
        /// </summary>
        public void SetMountingXYStatus(string text, bool active = false, float? x = null, float? y = null,
            float? z = null, DwoOrientation? longitudinal = null, DwoOrientation? lateral = null)
        {
            MountingStatus.Text = text;
            _mountingActive = active;
            MountingProgress.Visible = active;
            _applying = true;
            try
            {
                if (x.HasValue) MountAngleX.Text = FormatAngleField(x.Value);
                if (y.HasValue) MountAngleY.Text = FormatAngleField(y.Value);
                if (z.HasValue) MountAngleZ.Text = FormatAngleField(z.Value);
                if (longitudinal.HasValue) ForwardOrientation.SelectedIndex = Array.IndexOf(OrientationValues, longitudinal.Value);
                if (lateral.HasValue) BargraphOrientation.SelectedIndex = Array.IndexOf(OrientationValues, lateral.Value);
            }
            finally { _applying = false; }
            UpdateButtons();
        }

        /// <summary>Shows the seconds left of a tilt run; null hides the countdown.</summary>
        public void SetMountingTiltCountdown(int? seconds)
        {
            MountingCountdown.Visible = seconds.HasValue;
            MountingCountdown.Text = seconds.HasValue ? seconds.Value.ToString(CultureInfo.CurrentCulture) + " s" : "";
        }

        public void SetDefaultSettingsResetBusy(bool busy)
        {
            _resetBusy = busy;
            ResetDefaults.Text = busy ? "Resetting..." : "Reset DWO defaults";
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool idle = !_mountingActive && !_resetBusy;
            MountXYCalibrate.Enabled = MountXYVerify.Enabled = idle;
            MountZTiltCalibrate.Enabled = MountZTiltVerify.Enabled = idle;
            MountZDriveCalibrate.Enabled = MountZDriveVerify.Enabled = idle;
            ResetDefaults.Enabled = idle;
        }

        private void OrientationSelectionChanged(object sender, EventArgs e)
        {
            if (!_applying) MountingOrientationChanged?.Invoke(this, EventArgs.Empty);
        }

        private static bool IsXAxis(DwoOrientation orientation)
        {
            return orientation == DwoOrientation.PlusX || orientation == DwoOrientation.MinusX;
        }

        // "R" keeps the logger's value exact when the page writes it back.
        private static string FormatAngleField(float degrees)
        {
            return degrees.ToString("R", CultureInfo.CurrentCulture);
        }

        private static bool TryReadLimit(TextBox box, out uint value)
        {
            return uint.TryParse(box.Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryReadAngle(TextBox box, out float value)
        {
            // Accept both "," and "." entry on non-comma cultures.
            string text = box.Text.Trim();
            bool parsed = float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return parsed && value >= -180f && value <= 180f;
        }
    }
}
