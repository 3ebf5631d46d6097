/*
 * Turns raw accelerometer samples into g values and drives a tabbed panel for charting them and
 * for calibrating the sensor. Samples can arrive on any thread and are moved onto the UI thread.
 * Each sample is then converted with the applied per-axis offset, gain and counts-per-g scale. The
 * converted values feed the live labels, the six-orientation calibration buckets, the X/Y zeroing
 * accumulator and the cached chart target. A 50 ms render timer smooths that target and plots it
 * while the chart tab is shown. A second state machine (Idle, Reading, Saving, Verifying,
 * Zeroing), checked by a 200 ms timer, handles read, save and verify requests sent to the logger
 * through events. The logger's answers come back through the public setters, which update the
 * shared applied offset and gain arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public partial class Panel_IMU : UserControl
    {
        /// <summary>
        /// One chart point per series is added per tick, so the chart advances at 20 frames per
        /// second whatever the sample rate.
        /// </summary>
        private const int ChartRenderIntervalMilliseconds = 50;
        /// <summary>
        /// At one point per 50 ms tick, 400 points show about the last 20 seconds.
        /// </summary>
        private const int VisibleImuSamples = 400;
        /// <summary>
        /// Up to 960 points are kept per series, about 48 seconds at 50 ms per point; older points
        /// are dropped first.
        /// </summary>
        private const int MaxImuSamples = 960;
        /// <summary>
        /// Used as the time constant in alpha = dt / (0.2 + dt); at a 50 ms tick alpha is 0.05 /
        /// 0.25 = 0.2.
        /// </summary>
        private const double AccelerationSmoothingTimeConstantSeconds = 0.2;
        /// <summary>
        /// If rendering runs more than this long after the last sample, the chart target is dropped
        /// and the render timer stops.
        /// </summary>
        private const double AccelerationDisplayHoldSeconds = 1.0;
        /// <summary>
        /// Orientation detection needs the two off-axis readings below 0.25 g in magnitude and the
        /// aligned axis beyond 0.75 g. Zeroing uses the same 0.25 g tolerance for its level check.
        /// </summary>
        private const double CalibrationLevelThresholdG = 0.25;
        private const double CalibrationOrientationThresholdG = 0.75;
        private const string OrientationTextPrefix = "Orientation: ";
        /// <summary>
        /// Length of one collection window started by Start Cal; the button counts down these
        /// seconds.
        /// </summary>
        private const int CalibrationDurationSeconds = 15;
        private const int CalibrationCountdownIntervalMilliseconds = 250;
        private const string StartCalibrationButtonText = "Start Cal";
        private const string ClearCalibrationConfirmationText = "This will clear the stored IMU calibration values on the ESP32. Continue?";
        /// <summary>
        /// Gain = 16383 / half-span. Example: up average 16500 and down average -16300 give a
        /// half-span of 16400 and a gain of about 0.99896.
        /// </summary>
        private const double CalibrationGainReference = 16383.0;
        /// <summary>
        /// A half-span under one count in magnitude gives a NaN gain, which marks that axis invalid
        /// instead of dividing by a value near zero.
        /// </summary>
        private const double CalibrationGainMinimumDenominator = 1.0;

        /// <summary>
        /// Values 0 to 5 index the bucket array, Count sizes it, and None (-1) means no axis is
        /// clearly aligned with gravity.
        /// </summary>
        private enum CalibrationOrientation
        {
            None = -1,
            Xup,
            Xdown,
            Yup,
            Ydown,
            Zup,
            Zdown,
            Count,
        }

        /// <summary>
        /// Running sum and count of raw readings from the single axis aligned with gravity in one
        /// orientation.
        /// </summary>
        private sealed class CalibrationBucket
        {
            public double RawSum;
            public int RawCount;

            /// <summary>
            /// An empty bucket reports 0 instead of dividing by zero; callers check RawCount before
            /// trusting the average.
            /// </summary>
            public double RawAverage => RawCount == 0 ? 0.0 : RawSum / RawCount;

            public void Add(double rawValue)
            {
                RawSum += rawValue;
                RawCount++;
            }

            public void Clear()
            {
                RawSum = 0.0;
                RawCount = 0;
            }
        }

        /// <summary>
        /// Carries whole-count raw offsets and multiplicative gains for all three axes. It is
        /// raised both for real saves and, with zero offsets and unity gains, for clearing.
        /// </summary>
        public sealed class ImuCalibrationStoreRequestedEventArgs : EventArgs
        {
            public ImuCalibrationStoreRequestedEventArgs(
                int offsetX,
                int offsetY,
                int offsetZ,
                double gainX,
                double gainY,
                double gainZ)
            {
                OffsetX = offsetX;
                OffsetY = offsetY;
                OffsetZ = offsetZ;
                GainX = gainX;
                GainY = gainY;
                GainZ = gainZ;
            }

            public int OffsetX { get; private set; }
            public int OffsetY { get; private set; }
            public int OffsetZ { get; private set; }
            public double GainX { get; private set; }
            public double GainY { get; private set; }
            public double GainZ { get; private set; }
        }

        /// <summary>
        /// One bucket per orientation, indexed by the enum value; the buckets persist across
        /// collection windows until Start Over or Clear.
        /// </summary>
        private readonly CalibrationBucket[] _calibrationBuckets = CreateCalibrationBuckets();
        /// <summary>
        /// Applied offset and gain used by every conversion to g. They hold the values last
        /// reported by the logger, or 0 and 1 after a clear.
        /// </summary>
        private readonly double[] _accOffsetRaw = new double[AccelerationAxisCount];
        private readonly double[] _accGain = new double[AccelerationAxisCount] { 1.0, 1.0, 1.0 };
        /// <summary>
        /// Results of the last six-orientation computation. An axis's values are meaningful only
        /// while its flag in _calculatedAxisValid is true.
        /// </summary>
        private readonly int[] _calculatedOffsetRaw = new int[AccelerationAxisCount];
        private readonly double[] _calculatedGain = new double[AccelerationAxisCount] { 1.0, 1.0, 1.0 };
        private readonly bool[] _calculatedAxisValid = new bool[AccelerationAxisCount];
        /// <summary>
        /// UTC end of the running collection window; reset to MinValue when no window runs.
        /// </summary>
        private DateTime _calibrationEndUtc = DateTime.MinValue;
        /// <summary>
        /// Timestamp of the newest charted sample, compared against render time for the one-second
        /// hold; the next field is the previous render time used for smoothing.
        /// </summary>
        private DateTime _latestAccelerationTimestamp = DateTime.MinValue;
        private DateTime _lastRenderedAccelerationTimestamp = DateTime.MinValue;
        private readonly System.Windows.Forms.Timer _chartRenderTimer;
        private readonly System.Windows.Forms.Timer _calibrationCountdownTimer;
        /// <summary>
        /// Volatile so that the public read-activity properties see tab changes made on the UI
        /// thread.
        /// </summary>
        private volatile bool _isAccelerationChartSelected;
        private volatile bool _isZeroCalibrationSelected;
        private bool _isCalibrationRunning;
        private bool _hasAccelerationTarget;
        private bool _hasSmoothedAcceleration;
        /// <summary>
        /// Latest orientation detected from incoming samples; Start Cal stays disabled while it is
        /// None.
        /// </summary>
        private CalibrationOrientation _currentCalibrationOrientation = CalibrationOrientation.None;
        /// <summary>
        /// Saved before the button turns yellow so the countdown can restore its normal look.
        /// </summary>
        private Color _startCalDefaultBackColor;
        private bool _startCalDefaultUseVisualStyleBackColor;
        /// <summary>
        /// Counts per g for the selected sensitivity; 16384 matches the 2 g range.
        /// </summary>
        private double _accLsbPerG = 16384.0;
        /// <summary>
        /// Chart target in g after the raw or corrected choice, read by the smoother on each render
        /// tick.
        /// </summary>
        private double _latestAccelerationX;
        private double _latestAccelerationY;
        private double _latestAccelerationZ;
        private double _smoothedAccelerationX;
        private double _smoothedAccelerationY;
        private double _smoothedAccelerationZ;
        /// <summary>
        /// Last sample kept in both raw and corrected form, so switching the chart mode can pick a
        /// new target without waiting for the next sample.
        /// </summary>
        private readonly double[] _chartRawAcceleration = new double[AccelerationAxisCount];
        private readonly double[] _chartCorrectedAcceleration = new double[AccelerationAxisCount];

        public Panel_IMU()
        {
            InitializeComponent();
            // Both timers are added to this container so the Dispose override disposes them with
            // the control. The designer code leaves it null when it creates no components itself.
            if (components == null)
            {
                components = new Container();
            }


            // Created stopped; UpdateChartRenderTimerState starts it only while the chart tab is
            // visible and holds a fresh sample.
            _chartRenderTimer = new System.Windows.Forms.Timer(components);
            _chartRenderTimer.Interval = ChartRenderIntervalMilliseconds;
            _chartRenderTimer.Tick += ChartRenderTimer_Tick;
            _calibrationCountdownTimer = new System.Windows.Forms.Timer(components);
            _calibrationCountdownTimer.Interval = CalibrationCountdownIntervalMilliseconds;
            _calibrationCountdownTimer.Tick += CalibrationCountdownTimer_Tick;
            // Captured before anything changes the button, so StopCalibrationCountdown can restore
            // the designer look.
            _startCalDefaultBackColor = StartCal.BackColor;
            _startCalDefaultUseVisualStyleBackColor = StartCal.UseVisualStyleBackColor;
            StartCal.Click += StartCal_Click;
            button1.Click += RestartCal_Click;
            StoreCal.Click += StoreCal_Click;
            ClearValues.Click += ClearValues_Click;
            StoreCal.Enabled = false;
            // This fills the editor arrays that UpdateManualCalibrationControls dereferences, so
            // it must run before any handler that calls that method is attached.
            InitializeManualCalibration();

            ConfigureAccelerationChart();
            // Both radio buttons share a container, so switching either one changes this button's
            // Checked state. One handler therefore covers both directions.
            chartCorrectedValues.CheckedChanged += ChartAccelerationModeChanged;
            ConfigureCurrentValuesPanelBorder();
            ClearCalibrationOutputs();
            SetImuWakeStatusText("n/a");

            // The tab flags are computed once here because the SelectedIndexChanged handler only
            // fires on later changes.
            _isAccelerationChartSelected = ReferenceEquals(tabControl1.SelectedTab, IMUchartAcc);
            _isZeroCalibrationSelected = ReferenceEquals(tabControl1.SelectedTab, IMUcal);
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
            VisibleChanged += Panel_IMU_VisibleChanged;
            IMUchartAcc.Enter += IMUchartAcc_Enter;
        }

        public bool IsAccelerationChartSelected => _isAccelerationChartSelected;

        public bool IsAccelerationChartActive => Visible && _isAccelerationChartSelected;
        /// <summary>
        /// Samples are needed while the panel is visible and the chart or calibration tab is
        /// selected, or while X/Y zeroing is collecting.
        /// </summary>
        public bool IsImuAccelerationReadActive => Visible
            && (_isAccelerationChartSelected || _isZeroCalibrationSelected || _manualReadSamples);

        public void SetImuWakeStatus(bool awake)
        {
            SetImuWakeStatusText(awake ? "Awake" : "Sleep");
        }

        /// <summary>
        /// Posts itself to the label's thread when called from elsewhere, and shows blank or null
        /// text as "n/a".
        /// </summary>
        public void SetImuWakeStatusText(string statusText)
        {
            if (IMUstatus == null || IMUstatus.IsDisposed)
            {
                return;
            }

            if (IMUstatus.InvokeRequired)
            {
                IMUstatus.BeginInvoke(new Action(() => SetImuWakeStatusText(statusText)));
                return;
            }

            IMUstatus.Text = string.IsNullOrWhiteSpace(statusText) ? "n/a" : statusText;
        }

        /// <summary>
        /// Affects only samples converted from now on; points already plotted keep the old scale.
        /// </summary>
        public void SetAccelerationSensitivityG(double sensitivityG)
        {
            _accLsbPerG = MapAccelerationSensitivityToLsbPerG(sensitivityG);
        }

        /// <summary>
        /// An out-of-range axis is ignored. Valid values go to ReceiveManualCalibrationValue, which
        /// uses the manual operation state to decide whether they belong to a read-back or apply
        /// directly.
        /// </summary>
        public void SetAccelerationCalibrationOffsetRaw(int axis, double offsetRaw)
        {
            if (axis < 0 || axis >= _accOffsetRaw.Length)
            {
                return;
            }

            ReceiveManualCalibrationValue(axis, offsetRaw, false);
        }

        public void SetAccelerationCalibrationGain(int axis, double gain)
        {
            if (axis < 0 || axis >= _accGain.Length)
            {
                return;
            }

            ReceiveManualCalibrationValue(axis, gain, true);
        }



        /// <summary>
        /// Offsets are rounded away from zero, so 12.5 becomes 13 and -12.5 becomes -13. Gains are
        /// returned unchanged.
        /// </summary>
        public void GetCurrentAccelerationCalibration(
            out int offsetX,
            out int offsetY,
            out int offsetZ,
            out double gainX,
            out double gainY,
            out double gainZ)
        {
            offsetX = (int)Math.Round(_accOffsetRaw[0], MidpointRounding.AwayFromZero);
            offsetY = (int)Math.Round(_accOffsetRaw[1], MidpointRounding.AwayFromZero);
            offsetZ = (int)Math.Round(_accOffsetRaw[2], MidpointRounding.AwayFromZero);
            gainX = _accGain[0];
            gainY = _accGain[1];
            gainZ = _accGain[2];
        }

        public void AddRawAccelerationSample(DateTime timestamp, double rawX, double rawY, double rawZ)
        {
            AddRawAccelerationSample(timestamp, rawX, rawY, rawZ, null);
        }

        /// <summary>
        /// A handle is needed for BeginInvoke, so samples that arrive before it exists or after
        /// disposal are dropped. Off-thread calls re-enter this method on the UI thread.
        /// </summary>
        public void AddRawAccelerationSample(DateTime timestamp, double rawX, double rawY, double rawZ, double? temperatureC)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddRawAccelerationSample(timestamp, rawX, rawY, rawZ, temperatureC)));
                return;
            }

            double x = ConvertRawAccelerationToG(0, rawX);
            double y = ConvertRawAccelerationToG(1, rawY);
            double z = ConvertRawAccelerationToG(2, rawZ);

            // hasRaw is true here, which lets the calibration buckets take the raw counts.
            AddConvertedAccelerationSample(timestamp, x, y, z, true, rawX, rawY, rawZ, temperatureC);
        }

        /// <summary>
        /// The same guard and marshalling are repeated because this can be reached through its own
        /// BeginInvoke.
        /// </summary>
        private void AddConvertedAccelerationSample(
            DateTime timestamp,
            double x,
            double y,
            double z,
            bool hasRaw,
            double rawX,
            double rawY,
            double rawZ,
            double? temperatureC)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddConvertedAccelerationSample(timestamp, x, y, z, hasRaw, rawX, rawY, rawZ, temperatureC)));
                return;
            }

            // The calibration-tab labels, orientation detection, buckets and zeroing run for every
            // sample whatever the tab. Only the chart caching below depends on the chart tab.
            AddManualZeroSample(x, y, z, rawX, rawY);
            UpdateCurrentAccelerationOutput(x, y, z);
            UpdateCurrentTemperatureOutput(temperatureC);
            UpdateZeroCalibrationOrientation(x, y, z, hasRaw, rawX, rawY, rawZ);

            // The chart tab only needs to be selected here, not visible; the render timer
            // separately requires visibility.
            if (!_isAccelerationChartSelected || chart1.IsDisposed || !chart1.IsHandleCreated)
            {
                return;
            }

            _latestAccelerationTimestamp = timestamp;
            _chartRawAcceleration[0] = rawX;
            _chartRawAcceleration[1] = rawY;
            _chartRawAcceleration[2] = rawZ;
            _chartCorrectedAcceleration[0] = x;
            _chartCorrectedAcceleration[1] = y;
            _chartCorrectedAcceleration[2] = z;
            // The flag is set after the target is chosen, so the timer never renders an empty
            // target.
            SelectAccelerationChartTarget();
            _hasAccelerationTarget = true;
            UpdateChartRenderTimerState();
        }

        /// <summary>
        /// The bucket is chosen per sample from the current orientation. Tilting during a window
        /// just skips samples, and turning the device adds to the new orientation's bucket.
        /// </summary>
        private void UpdateZeroCalibrationOrientation(double x, double y, double z, bool hasRaw, double rawX, double rawY, double rawZ)
        {
            CalibrationOrientation orientation = DetectCalibrationOrientation(x, y, z);
            _currentCalibrationOrientation = orientation;
            string orientationText = GetZeroCalibrationOrientationText(orientation);
            // The text is compared first so the label is not rewritten on every sample.
            if (IMUorient.Text != orientationText)
            {
                IMUorient.Text = orientationText;
            }
            UpdateStartCalibrationButtonEnabled(orientation);

            // Samples go in only while a window runs, the orientation is known and raw counts came
            // with the sample.
            if (_isCalibrationRunning && orientation != CalibrationOrientation.None && hasRaw)
            {
                AddCalibrationSample(orientation, rawX, rawY, rawZ);
            }
        }

        /// <summary>
        /// Works on corrected g, so the applied calibration affects detection. The two near-zero
        /// axes must be under 0.25 g while the third exceeds 0.75 g, so at most one branch can
        /// match. Example: (0.98, 0.05, -0.1) gives Xup, while (0.6, 0.6, 0.1) gives None.
        /// </summary>
        private CalibrationOrientation DetectCalibrationOrientation(double x, double y, double z)
        {
            if (IsWithinCalibrationLevelThreshold(y) && IsWithinCalibrationLevelThreshold(z))
            {
                if (x > CalibrationOrientationThresholdG) return CalibrationOrientation.Xup;
                if (x < -CalibrationOrientationThresholdG) return CalibrationOrientation.Xdown;
            }

            if (IsWithinCalibrationLevelThreshold(x) && IsWithinCalibrationLevelThreshold(z))
            {
                if (y > CalibrationOrientationThresholdG) return CalibrationOrientation.Yup;
                if (y < -CalibrationOrientationThresholdG) return CalibrationOrientation.Ydown;
            }

            if (IsWithinCalibrationLevelThreshold(x) && IsWithinCalibrationLevelThreshold(y))
            {
                if (z > CalibrationOrientationThresholdG) return CalibrationOrientation.Zup;
                if (z < -CalibrationOrientationThresholdG) return CalibrationOrientation.Zdown;
            }

            return CalibrationOrientation.None;
        }

        private string GetZeroCalibrationOrientationText(CalibrationOrientation orientation)
        {
            switch (orientation)
            {
                case CalibrationOrientation.Xup:
                    return "Orientation: X up";
                case CalibrationOrientation.Xdown:
                    return "Orientation: X down";
                case CalibrationOrientation.Yup:
                    return "Orientation: Y up";
                case CalibrationOrientation.Ydown:
                    return "Orientation: Y down";
                case CalibrationOrientation.Zup:
                    return "Orientation: Z up";
                case CalibrationOrientation.Zdown:
                    return "Orientation: Z down";
                default:
                    return OrientationTextPrefix;
            }
        }

        private bool IsWithinCalibrationLevelThreshold(double value)
        {
            // The comparison is strict, so exactly 0.25 g does not count as level.
            return Math.Abs(value) < CalibrationLevelThresholdG;
        }

        /// <summary>
        /// g = (raw + offset) × gain / countsPerG. Example: raw 16484, offset -100, gain 1 and
        /// 16384 counts per g give 1.000 g. An axis outside 0 to 2 uses offset 0 and gain 1.
        /// </summary>
        private double ConvertRawAccelerationToG(int axis, double rawValue)
        {
            double offsetRaw = axis >= 0 && axis < _accOffsetRaw.Length ? _accOffsetRaw[axis] : 0.0;
            double gain = axis >= 0 && axis < _accGain.Length ? _accGain[axis] : 1.0;
            double adjusted = (rawValue + offsetRaw) * gain;
            return adjusted / _accLsbPerG;
        }

        private void SelectAccelerationChartTarget()
        {
            // Raw mode only divides by counts per g, ignoring offset and gain; corrected mode uses
            // the fully converted value.
            bool useRaw = chartRawValues.Checked;
            _latestAccelerationX = useRaw ? _chartRawAcceleration[0] / _accLsbPerG : _chartCorrectedAcceleration[0];
            _latestAccelerationY = useRaw ? _chartRawAcceleration[1] / _accLsbPerG : _chartCorrectedAcceleration[1];
            _latestAccelerationZ = useRaw ? _chartRawAcceleration[2] / _accLsbPerG : _chartCorrectedAcceleration[2];
        }

        /// <summary>
        /// Points and smoothing are cleared so the two modes are never joined into one line. The
        /// chart is then redrawn at once from the cached sample.
        /// </summary>
        private void ChartAccelerationModeChanged(object sender, EventArgs e)
        {
            foreach (Series series in chart1.Series)
            {
                series.Points.Clear();
            }

            _hasSmoothedAcceleration = false;
            _lastRenderedAccelerationTimestamp = DateTime.MinValue;
            if (_hasAccelerationTarget)
            {
                SelectAccelerationChartTarget();
                RenderAccelerationChartFrame(DateTime.Now);
            }

            // This is checked again rather than using else, because the render above drops the
            // target when the cached sample is older than the hold time.
            if (!_hasAccelerationTarget)
            {
                XXnow.Text = "--- mg";
                YYnow.Text = "--- mg";
                ZZnow.Text = "--- mg";
            }

            UpdateChartRenderTimerState();
            RefreshAccelerationChartLayout();
        }

        /// <summary>
        /// The value is rounded first, so 15.6 maps like 16 and gives 2048. Any unlisted range
        /// falls back to the 2 g scale of 16384.
        /// </summary>
        private static double MapAccelerationSensitivityToLsbPerG(double sensitivityG)
        {
            int sensitivity = (int)Math.Round(sensitivityG);
            switch (sensitivity)
            {
                case 2:
                    return 16384.0;
                case 4:
                    return 8192.0;
                case 8:
                    return 4096.0;
                case 16:
                    return 2048.0;
                case 30:
                    return 1024.0;
                default:
                    return 16384.0;
            }
        }

        private static CalibrationBucket[] CreateCalibrationBuckets()
        {
            CalibrationBucket[] buckets = new CalibrationBucket[(int)CalibrationOrientation.Count];
            for (int i = 0; i < buckets.Length; i++)
            {
                buckets[i] = new CalibrationBucket();
            }

            return buckets;
        }

        private void AddCalibrationSample(CalibrationOrientation orientation, double rawX, double rawY, double rawZ)
        {
            // Only the axis aligned with gravity is stored, for example raw Z for Zup and Zdown.
            _calibrationBuckets[(int)orientation].Add(GetCalibrationOrientationValue(orientation, rawX, rawY, rawZ));
            UpdateCalibrationAverageOutput(orientation);
        }

        private double GetCalibrationOrientationValue(CalibrationOrientation orientation, double x, double y, double z)
        {
            switch (orientation)
            {
                case CalibrationOrientation.Xup:
                case CalibrationOrientation.Xdown:
                    return x;
                case CalibrationOrientation.Yup:
                case CalibrationOrientation.Ydown:
                    return y;
                case CalibrationOrientation.Zup:
                case CalibrationOrientation.Zdown:
                    return z;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// The raw average is shown in mg after conversion with the currently applied calibration.
        /// An empty bucket shows blank.
        /// </summary>
        private void UpdateCalibrationAverageOutput(CalibrationOrientation orientation)
        {
            CalibrationBucket bucket = _calibrationBuckets[(int)orientation];
            Label output = GetCalibrationOutputLabel(orientation);
            if (output == null)
            {
                return;
            }

            int axis = GetCalibrationOrientationAxis(orientation);
            double gValue = axis < 0 ? 0.0 : ConvertRawAccelerationToG(axis, bucket.RawAverage);
            output.Text = bucket.RawCount == 0 ? string.Empty : FormatAccelerationMg(gValue);
        }

        private int GetCalibrationOrientationAxis(CalibrationOrientation orientation)
        {
            switch (orientation)
            {
                case CalibrationOrientation.Xup:
                case CalibrationOrientation.Xdown:
                    return 0;
                case CalibrationOrientation.Yup:
                case CalibrationOrientation.Ydown:
                    return 1;
                case CalibrationOrientation.Zup:
                case CalibrationOrientation.Zdown:
                    return 2;
                default:
                    return -1;
            }
        }

        private Label GetCalibrationOutputLabel(CalibrationOrientation orientation)
        {
            switch (orientation)
            {
                case CalibrationOrientation.Xup:
                    return Xup;
                case CalibrationOrientation.Xdown:
                    return Xdown;
                case CalibrationOrientation.Yup:
                    return Yup;
                case CalibrationOrientation.Ydown:
                    // The Y-down average is shown in label12.
                    return label12;
                case CalibrationOrientation.Zup:
                    return Zup;
                case CalibrationOrientation.Zdown:
                    return Zdown;
                default:
                    return null;
            }
        }

        private void UpdateCalibrationOffsetOutputs()
        {
            UpdateCalibrationOffsetOutput(0, CalibrationOrientation.Xup, CalibrationOrientation.Xdown, Xoffset, Xgain);
            UpdateCalibrationOffsetOutput(1, CalibrationOrientation.Yup, CalibrationOrientation.Ydown, Yoffset, Ygain);
            UpdateCalibrationOffsetOutput(2, CalibrationOrientation.Zup, CalibrationOrientation.Zdown, Zoffset, Zgain);
        }

        /// <summary>
        /// Needs both the up and down buckets of the axis. The offset is the negated midpoint and
        /// the gain comes from the half-span. Example: averages 16500 and -16300 give a midpoint of
        /// 100, an offset of -100 and a gain of 16383 / 16400 ≈ 0.999.
        /// </summary>
        private void UpdateCalibrationOffsetOutput(
            int axis,
            CalibrationOrientation upOrientation,
            CalibrationOrientation downOrientation,
            Label offsetOutput,
            Label gainOutput)
        {
            CalibrationBucket upBucket = _calibrationBuckets[(int)upOrientation];
            CalibrationBucket downBucket = _calibrationBuckets[(int)downOrientation];
            if (upBucket.RawCount <= 0 || downBucket.RawCount <= 0)
            {
                offsetOutput.Text = string.Empty;
                gainOutput.Text = string.Empty;
                _calculatedAxisValid[axis] = false;
                return;
            }

            double rawMidpoint = (upBucket.RawAverage + downBucket.RawAverage) / 2.0;
            double rawHalfSpan = (upBucket.RawAverage - downBucket.RawAverage) / 2.0;
            // The offset is rounded away from zero, so a midpoint of 100.5 gives -101.
            int offsetRaw = (int)Math.Round(-rawMidpoint, MidpointRounding.AwayFromZero);
            double gain = CalculateCalibrationGain(rawHalfSpan);
            // When the gain is rejected, the offset is still shown as a number, but the axis stays
            // invalid and its results are not stored.
            if (double.IsNaN(gain) || double.IsInfinity(gain))
            {
                offsetOutput.Text = offsetRaw.ToString("0");
                gainOutput.Text = string.Empty;
                _calculatedAxisValid[axis] = false;
                return;
            }

            _calculatedOffsetRaw[axis] = offsetRaw;
            _calculatedGain[axis] = gain;
            _calculatedAxisValid[axis] = true;

            offsetOutput.Text = FormatCalibrationRawOffset(offsetRaw);
            gainOutput.Text = FormatCalibrationGain(gain);
        }

        private string FormatCalibrationRawOffset(int value)
        {
            return value.ToString("0");
        }

        private double CalculateCalibrationGain(double rawHalfSpan)
        {
            if (Math.Abs(rawHalfSpan) < CalibrationGainMinimumDenominator)
            {
                return double.NaN;
            }

            return CalibrationGainReference * (_accLsbPerG / MapAccelerationSensitivityToLsbPerG(2)) / rawHalfSpan;
        }

        private string FormatCalibrationGain(double gain)
        {
            return gain.ToString("0.000");
        }

        /// <summary>
        /// Ignored while a window runs or no orientation is detected. The buckets are not cleared,
        /// so separate windows for each of the six orientations add up until Start Over or Clear.
        /// </summary>
        private void StartCal_Click(object sender, EventArgs e)
        {
            if (_isCalibrationRunning || _currentCalibrationOrientation == CalibrationOrientation.None)
            {
                return;
            }

            _isCalibrationRunning = true;
            // UTC avoids jumps from local clock changes during the countdown.
            _calibrationEndUtc = DateTime.UtcNow.AddSeconds(CalibrationDurationSeconds);
            StartCal.UseVisualStyleBackColor = false;
            StartCal.BackColor = Color.Yellow;
            UpdateCalibrationCountdownButtonText();
            _calibrationCountdownTimer.Start();
        }

        /// <summary>
        /// Drops collected data and results and stops the countdown without computing anything. The
        /// applied offset and gain stay as they were. Start Cal stays disabled until the next
        /// sample detects an orientation again.
        /// </summary>
        private void RestartCal_Click(object sender, EventArgs e)
        {
            ClearCalibrationBuckets();
            ClearCalibrationOutputs();
            ClearCalculatedCalibrationValues();
            StopCalibrationCountdown(false);
            _currentCalibrationOrientation = CalibrationOrientation.None;
            IMUorient.Text = OrientationTextPrefix;
            StartCal.Enabled = false;
            StoreCal.Enabled = false;
        }

        /// <summary>
        /// Recomputes from the buckets first and does nothing unless all three axes are valid. The
        /// staged save also needs the logger values to be known.
        /// </summary>
        private void StoreCal_Click(object sender, EventArgs e)
        {
            UpdateCalibrationOffsetOutputs();

            if (!HaveAllCalculatedCalibrationValues())
            {
                return;
            }

            StageCalculatedManualCalibration();
        }

        /// <summary>
        /// Cancel is the default button. After confirmation, the applied and calculated values
        /// become 0 and 1 and a store with zero offsets and unity gains is requested. The manual
        /// state stays Idle, so a later ConfirmCalibrationSaved returns without a read-back.
        /// </summary>
        private void ClearValues_Click(object sender, EventArgs e)
        {
            DialogResult confirmation = MessageBox.Show(
                this,
                ClearCalibrationConfirmationText,
                "Clear IMU Calibration",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button2);
            if (confirmation != DialogResult.OK)
            {
                return;
            }

            ClearCalibrationBuckets();
            ClearStoredCalibrationValues();
            StopCalibrationCountdown(false);
            _currentCalibrationOrientation = CalibrationOrientation.None;
            IMUorient.Text = OrientationTextPrefix;
            StartCal.Enabled = false;
            StoreCal.Enabled = false;
            CalibrationStoreRequested?.Invoke(
                this,
                new ImuCalibrationStoreRequestedEventArgs(0, 0, 0, 1.0, 1.0, 1.0));
        }

        private void CalibrationCountdownTimer_Tick(object sender, EventArgs e)
        {
            if (!_isCalibrationRunning)
            {
                return;
            }

            // Runs every 250 ms and ends the window once the UTC deadline has passed.
            TimeSpan remaining = _calibrationEndUtc - DateTime.UtcNow;
            if (remaining <= TimeSpan.Zero)
            {
                StopCalibrationCountdown(true);
                return;
            }

            UpdateCalibrationCountdownButtonText();
        }

        private void UpdateCalibrationCountdownButtonText()
        {
            // Rounded up and clamped at zero, so 14.2 s remaining shows "15 s".
            int remainingSeconds = Math.Max(0, (int)Math.Ceiling((_calibrationEndUtc - DateTime.UtcNow).TotalSeconds));
            StartCal.Text = remainingSeconds.ToString() + " s";
        }

        /// <summary>
        /// false comes from Start Over and Clear and only resets the button. true marks a finished
        /// window, which computes results and may stage them.
        /// </summary>
        private void StopCalibrationCountdown(bool dataCollectionCompleted)
        {
            _calibrationCountdownTimer.Stop();
            // This flag is cleared first because IsCalibrationTransferBusy includes it, and the
            // staging check below must not see a busy panel.
            _isCalibrationRunning = false;
            _calibrationEndUtc = DateTime.MinValue;
            StartCal.Text = StartCalibrationButtonText;
            StartCal.BackColor = _startCalDefaultBackColor;
            StartCal.UseVisualStyleBackColor = _startCalDefaultUseVisualStyleBackColor;
            StartCal.Enabled = _currentCalibrationOrientation != CalibrationOrientation.None;

            if (dataCollectionCompleted)
            {
                UpdateCalibrationOffsetOutputs();
                UpdateStoreCalibrationButtonEnabled();
                // Calculated values go into the editors only when logger values are known and the
                // user has no unsaved edits. Nothing is sent until Save is pressed.
                if (_manualKnown && !_manualDirty && HaveAllCalculatedCalibrationValues() && !IsCalibrationTransferBusy)
                {
                    FillManualCalibration(_calculatedOffsetRaw, _calculatedGain);
                    // Recomputing the dirty flag marks the staged values as changes, which enables
                    // Save values.
                    ManualCalibrationEdited(this, EventArgs.Empty);
                    _manualStatus.Text = "Calculated calibration prepared. Save values to apply.";
                }
                // Runs last, so its StoreCal state, which also requires known logger values,
                // overrides the one set just above.
                UpdateManualCalibrationControls();
            }
        }

        private void UpdateStartCalibrationButtonEnabled(CalibrationOrientation orientation)
        {
            // While a window runs the button shows the countdown, so its enable state is left
            // alone.
            if (!_isCalibrationRunning)
            {
                StartCal.Enabled = !IsCalibrationTransferBusy && orientation != CalibrationOrientation.None;
            }
        }

        private void UpdateStoreCalibrationButtonEnabled()
        {
            StoreCal.Enabled = HaveAllCalibrationBucketsSamples() && HaveAllCalculatedCalibrationValues();
        }

        private bool HaveAllCalibrationBucketsSamples()
        {
            foreach (CalibrationBucket bucket in _calibrationBuckets)
            {
                if (bucket.RawCount <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        private bool HaveAllCalculatedCalibrationValues()
        {
            foreach (bool axisValid in _calculatedAxisValid)
            {
                if (!axisValid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the calculated results into the applied arrays used for conversion.
        /// </summary>
        private void ApplyCalculatedCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _accOffsetRaw[axis] = _calculatedOffsetRaw[axis];
                _accGain[axis] = _calculatedGain[axis];
            }
        }

        /// <summary>
        /// The calibration-tab labels show each unsmoothed corrected sample, while the chart labels
        /// show the smoothed target.
        /// </summary>
        private void UpdateCurrentAccelerationOutput(double x, double y, double z)
        {
            string xText = FormatAccelerationMg(x);
            string yText = FormatAccelerationMg(y);
            string zText = FormatAccelerationMg(z);
            xnow.Text = xText;
            ynow.Text = yText;
            znow.Text = zText;
        }

        private void UpdateCurrentAccelerationChartOutput(double x, double y, double z)
        {
            string xText = FormatAccelerationMg(x);
            string yText = FormatAccelerationMg(y);
            string zText = FormatAccelerationMg(z);
            XXnow.Text = xText;
            YYnow.Text = yText;
            ZZnow.Text = zText;
        }

        private string FormatAccelerationMg(double value)
        {
            // 0.0123 g becomes "12 mg"; the "0" format rounds to whole mg.
            double mg = value * 1000.0;
            return mg.ToString("0") + " mg";
        }

        private void UpdateCurrentTemperatureOutput(double? temperatureC)
        {
            // A sample without temperature leaves the last temperature on screen.
            if (!temperatureC.HasValue)
            {
                return;
            }

            TempNow.Text = FormatTemperatureC(temperatureC.Value);
        }

        private string FormatTemperatureC(double value)
        {
            return value.ToString("0.0") + " °C";
        }

        private void ClearCalibrationBuckets()
        {
            foreach (CalibrationBucket bucket in _calibrationBuckets)
            {
                bucket.Clear();
            }
        }

        private void ClearCalculatedCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _calculatedOffsetRaw[axis] = 0;
                _calculatedGain[axis] = 1.0;
                _calculatedAxisValid[axis] = false;
            }
        }

        /// <summary>
        /// Resets both applied and calculated values. Unlike ClearCalibrationOutputs, it shows 0
        /// offsets and 1.000 gains instead of blanks.
        /// </summary>
        private void ClearStoredCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _accOffsetRaw[axis] = 0.0;
                _accGain[axis] = 1.0;
                _calculatedOffsetRaw[axis] = 0;
                _calculatedGain[axis] = 1.0;
                _calculatedAxisValid[axis] = false;
            }

            Xup.Text = string.Empty;
            Xdown.Text = string.Empty;
            Yup.Text = string.Empty;
            label12.Text = string.Empty;
            Zup.Text = string.Empty;
            Zdown.Text = string.Empty;
            Xoffset.Text = FormatCalibrationRawOffset(0);
            Yoffset.Text = FormatCalibrationRawOffset(0);
            Zoffset.Text = FormatCalibrationRawOffset(0);
            Xgain.Text = FormatCalibrationGain(1.0);
            Ygain.Text = FormatCalibrationGain(1.0);
            Zgain.Text = FormatCalibrationGain(1.0);
        }

        private void ClearCalibrationOutputs()
        {
            Xup.Text = string.Empty;
            Xdown.Text = string.Empty;
            Yup.Text = string.Empty;
            label12.Text = string.Empty;
            Zup.Text = string.Empty;
            Zdown.Text = string.Empty;
            Xoffset.Text = string.Empty;
            Yoffset.Text = string.Empty;
            Zoffset.Text = string.Empty;
            Xgain.Text = string.Empty;
            Ygain.Text = string.Empty;
            Zgain.Text = string.Empty;
        }

        /// <summary>
        /// Removes the designer's series and legend and builds one line series per axis. The Y axis
        /// is fixed from -2 to 2 g, so larger values fall outside the plot.
        /// </summary>
        private void ConfigureAccelerationChart()
        {
            ChartArea area = chart1.ChartAreas["ChartArea1"];
            chart1.Series.Clear();
            chart1.Legends.Clear();
            // Chart errors are raised as exceptions instead of being suppressed.
            chart1.SuppressExceptions = false;
            chart1.AntiAliasing = AntiAliasingStyles.All;
            chart1.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            chart1.BorderlineColor = Color.LightGray;
            chart1.BorderlineDashStyle = ChartDashStyle.Solid;
            chart1.BorderlineWidth = 1;

            area.BackColor = Color.White;
            area.Position.Auto = true;
            area.InnerPlotPosition.Auto = true;
            area.AxisX.LabelStyle.Enabled = false;
            area.AxisX.Enabled = AxisEnabled.True;
            area.AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            area.AxisX.MajorGrid.LineColor = Color.Gainsboro;
            area.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            area.AxisX.LineColor = Color.Gray;
            area.AxisX.TitleForeColor = Color.Black;
            area.AxisX.Title = string.Empty;
            area.AxisY.Enabled = AxisEnabled.True;
            area.AxisY.Minimum = -2.0;
            area.AxisY.Maximum = 2.0;
            area.AxisY.Interval = 0.5;
            area.AxisY.Crossing = 0.0;
            area.AxisY.MajorGrid.LineColor = Color.Gainsboro;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            area.AxisY.LineColor = Color.Gray;
            area.AxisY.LabelStyle.ForeColor = Color.Black;
            area.AxisY.TitleForeColor = Color.Black;
            area.AxisY.Title = "Acceleration";

            Legend legend = new Legend("Legend1");
            legend.DockedToChartArea = "ChartArea1";
            legend.IsDockedInsideChartArea = true;
            // Manual legend position in percent of the chart area, near the top right corner.
            legend.Position.Auto = false;
            legend.Position.X = 81f;
            legend.Position.Y = 3f;
            legend.Position.Width = 16f;
            legend.Position.Height = 18f;
            legend.BackColor = Color.FromArgb(200, Color.White);
            chart1.Legends.Add(legend);

            chart1.Series.Add(CreateSeries("X", Color.Firebrick));
            chart1.Series.Add(CreateSeries("Y", Color.SeaGreen));
            chart1.Series.Add(CreateSeries("Z", Color.RoyalBlue));
            panel1.Invalidate();
            RefreshAccelerationChartLayout();

        }

        private void ConfigureCurrentValuesPanelBorder()
        {
            // The designer border is turned off and redrawn in Paint with the chart's border
            // color, so both outlines match.
            panel1.BorderStyle = BorderStyle.None;
            panel1.Paint += panel1_Paint;
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            System.Windows.Forms.ControlPaint.DrawBorder(
                e.Graphics,
                panel1.ClientRectangle,
                chart1.BorderlineColor,
                ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// X values are OLE Automation dates in days; AddPoint and UpdateVisibleRange use the same
        /// units.
        /// </summary>
        private Series CreateSeries(string name, Color color)
        {
            return new Series(name)
            {
                ChartArea = "ChartArea1",
                Legend = "Legend1",
                ChartType = SeriesChartType.Line,
                BorderWidth = 2,
                Color = color,
                XValueType = ChartValueType.DateTime,
                MarkerStyle = MarkerStyle.None
            };
        }

        private void AddPoint(string seriesName, DateTime timestamp, double value)
        {
            Series series = chart1.Series[seriesName];
            series.Points.AddXY(DateTimeAxisValue(timestamp), value);
            // Oldest points are removed until no more than 960 remain, which bounds memory.
            while (series.Points.Count > MaxImuSamples)
            {
                series.Points.RemoveAt(0);
            }
        }

        /// <summary>
        /// The X series stands for all three because every tick adds the same timestamp to each.
        /// The window spans the last 400 points.
        /// </summary>
        private void UpdateVisibleRange()
        {
            Series series = chart1.Series["X"];
            if (series.Points.Count == 0)
            {
                return;
            }

            int latestIndex = series.Points.Count - 1;
            int firstVisibleIndex = Math.Max(0, series.Points.Count - VisibleImuSamples);
            double minValue = series.Points[firstVisibleIndex].XValue;
            double maxValue = series.Points[latestIndex].XValue;
            // With a single point or identical timestamps the range would be empty, so it is
            // widened to one second, 1/86400 of a day, before the newest point.
            if (maxValue <= minValue)
            {
                minValue = maxValue - TimeSpan.FromSeconds(1.0).TotalDays;
            }

            chart1.ChartAreas["ChartArea1"].AxisX.Minimum = minValue;
            chart1.ChartAreas["ChartArea1"].AxisX.Maximum = maxValue;
        }

        private double DateTimeAxisValue(DateTime timestamp)
        {
            return timestamp.ToOADate();
        }

        private void ChartRenderTimer_Tick(object sender, EventArgs e)
        {
            // If the tab was left or the panel hidden, the timer is stopped instead of drawing.
            if (!IsAccelerationChartActive)
            {
                UpdateChartRenderTimerState();
                return;
            }

            RenderAccelerationChartFrame(DateTime.Now);
        }

        /// <summary>
        /// Each frame is stamped with render time, not sample time. If the newest sample is more
        /// than one second older than render time, the target is dropped and rendering waits for a
        /// new sample.
        /// </summary>
        private void RenderAccelerationChartFrame(DateTime timestamp)
        {
            if (!_hasAccelerationTarget || chart1.IsDisposed || !chart1.IsHandleCreated)
            {
                return;
            }

            if ((timestamp - _latestAccelerationTimestamp).TotalSeconds > AccelerationDisplayHoldSeconds)
            {
                _hasAccelerationTarget = false;
                UpdateChartRenderTimerState();
                return;
            }

            double x;
            double y;
            double z;
            CalculateSmoothedAcceleration(timestamp, out x, out y, out z);
            UpdateCurrentAccelerationChartOutput(x, y, z);
            AddPoint("X", timestamp, x);
            AddPoint("Y", timestamp, y);
            AddPoint("Z", timestamp, z);
            UpdateVisibleRange();
            RefreshAccelerationChartLayout();
        }

        /// <summary>
        /// The first frame after a reset starts from the target. Later frames move toward it by
        /// alpha. Example at 50 ms: a step from 0 to 1 g shows 0.2, 0.36, 0.488 and so on. A gap
        /// over 2 s or a non-positive gap jumps straight to the target.
        /// </summary>
        private void CalculateSmoothedAcceleration(DateTime timestamp, out double x, out double y, out double z)
        {
            if (!_hasSmoothedAcceleration)
            {
                _smoothedAccelerationX = _latestAccelerationX;
                _smoothedAccelerationY = _latestAccelerationY;
                _smoothedAccelerationZ = _latestAccelerationZ;
                _lastRenderedAccelerationTimestamp = timestamp;
                _hasSmoothedAcceleration = true;
            }
            else
            {
                double deltaSeconds = (timestamp - _lastRenderedAccelerationTimestamp).TotalSeconds;
                double alpha = deltaSeconds <= 0.0 || deltaSeconds > 2.0
                    ? 1.0
                    : deltaSeconds / (AccelerationSmoothingTimeConstantSeconds + deltaSeconds);
                _smoothedAccelerationX += alpha * (_latestAccelerationX - _smoothedAccelerationX);
                _smoothedAccelerationY += alpha * (_latestAccelerationY - _smoothedAccelerationY);
                _smoothedAccelerationZ += alpha * (_latestAccelerationZ - _smoothedAccelerationZ);
                _lastRenderedAccelerationTimestamp = timestamp;
            }

            x = _smoothedAccelerationX;
            y = _smoothedAccelerationY;
            z = _smoothedAccelerationZ;
        }

        private void UpdateChartRenderTimerState()
        {
            // Guards calls made before the constructor has created the timer.
            if (_chartRenderTimer == null)
            {
                return;
            }

            bool shouldRun = IsAccelerationChartActive && _hasAccelerationTarget;
            if (shouldRun && !_chartRenderTimer.Enabled)
            {
                _chartRenderTimer.Start();
            }
            else if (!shouldRun && _chartRenderTimer.Enabled)
            {
                _chartRenderTimer.Stop();
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs before the flags change, so the tab check in the zeroing timer is unaffected
            // either way.
            UpdateManualCalibrationControls();
            _isAccelerationChartSelected = ReferenceEquals(tabControl1.SelectedTab, IMUchartAcc);
            _isZeroCalibrationSelected = ReferenceEquals(tabControl1.SelectedTab, IMUcal);
            UpdateChartRenderTimerState();
            if (_isAccelerationChartSelected)
            {
                RefreshAccelerationChartLayout();
            }
        }

        private void Panel_IMU_VisibleChanged(object sender, EventArgs e)
        {
            UpdateChartRenderTimerState();
            if (Visible && _isAccelerationChartSelected)
            {
                RefreshAccelerationChartLayout();
            }
        }

        private void IMUchartAcc_Enter(object sender, EventArgs e)
        {
            RefreshAccelerationChartLayout();
        }

        private void RefreshAccelerationChartLayout()
        {
            if (chart1.IsDisposed || !chart1.IsHandleCreated)
            {
                return;
            }

            chart1.Invalidate();
        }

        /// <summary>
        /// Raised for manual saves, staged six-orientation saves and clears; the read event is
        /// raised for explicit reads and for post-save verification.
        /// </summary>
        public event EventHandler<ImuCalibrationStoreRequestedEventArgs> CalibrationStoreRequested;
        public event EventHandler CalibrationReadRequested;

        /// <summary>
        /// Any manual operation or a running collection window counts as busy and locks the other
        /// calibration actions.
        /// </summary>
        public bool IsCalibrationTransferBusy => _manualOperation != ManualCalibrationOperation.Idle || _isCalibrationRunning;

        private const int AccelerationAxisCount = 3;
        /// <summary>
        /// Idle → Reading → Idle for reads, and Idle → Saving → Verifying → Idle for saves. Zeroing
        /// is a local 5-second sampling phase.
        /// </summary>
        private enum ManualCalibrationOperation { Idle, Reading, Saving, Verifying, Zeroing }
        private readonly NumericUpDown[] _manualOffsets = new NumericUpDown[AccelerationAxisCount];
        private readonly NumericUpDown[] _manualGains = new NumericUpDown[AccelerationAxisCount];
        /// <summary>
        /// Read-back values are collected here until all six arrive. The requested values keep what
        /// was sent, so verification compares against them.
        /// </summary>
        private readonly int[] _manualReadOffsets = new int[AccelerationAxisCount]; private readonly double[] _manualReadGains = new double[AccelerationAxisCount];
        private readonly int[] _manualRequestedOffsets = new int[AccelerationAxisCount]; private readonly double[] _manualRequestedGains = new double[AccelerationAxisCount];
        /// <summary>
        /// Sum and sum of squares of raw X and Y during zeroing, giving both the mean and the
        /// standard deviation.
        /// </summary>
        private readonly double[] _manualZeroSum = new double[2]; private readonly double[] _manualZeroSquares = new double[2];
        private ManualCalibrationOperation _manualOperation; private System.Windows.Forms.Timer _manualTimer;
        /// <summary>
        /// _manualUpdating suppresses the edit handler during programmatic fills. _manualKnown
        /// means a full set of six values was received. Mask bits 0 to 2 are X, Y, Z offsets and
        /// bits 3 to 5 the gains, so 63 means all six.
        /// </summary>
        private bool _manualUpdating, _manualKnown, _manualDirty; private int _manualLoadedMask, _manualReadMask;
        private DateTime _manualDeadline, _manualZeroEnd; private int _manualZeroCount; private volatile bool _manualReadSamples;

        private void InitializeManualCalibration()
        {
            _manualOffsets[0] = ManualOffsetX; _manualOffsets[1] = ManualOffsetY; _manualOffsets[2] = ManualOffsetZ;
            _manualGains[0] = ManualGainX; _manualGains[1] = ManualGainY; _manualGains[2] = ManualGainZ;
            // This timer runs for the control's whole lifetime and only acts while zeroing or
            // waiting on a read.
            _manualTimer = new System.Windows.Forms.Timer(components) { Interval = 200 };
            _manualTimer.Tick += ManualCalibrationTimerTick; _manualTimer.Start(); UpdateManualCalibrationControls();
        }
        private void ManualRead_Click(object sender, EventArgs e) { ReadManualCalibration(); }
        private void ManualSave_Click(object sender, EventArgs e) { SaveManualCalibration(); }
        private void ManualZero_Click(object sender, EventArgs e) { StartManualZero(); }
        private void UpdateManualCalibrationControls()
        {
            // Controls are usable only when no manual operation or collection window is running.
            // The editors also need known logger values.
            bool controlsEnabled = _manualOperation == ManualCalibrationOperation.Idle && !_isCalibrationRunning;
            // An editor turns light yellow when it differs from the applied value. Offsets compare
            // as truncated integers; gains use a 5e-7 tolerance, half the smallest step six
            // decimal places show.
            for (int i = 0; i < AccelerationAxisCount; i++) { _manualOffsets[i].Enabled = _manualGains[i].Enabled = controlsEnabled && _manualKnown; _manualOffsets[i].BackColor = _manualKnown && (int)_manualOffsets[i].Value != (int)_accOffsetRaw[i] ? System.Drawing.Color.LightYellow : System.Drawing.SystemColors.Window; _manualGains[i].BackColor = _manualKnown && Math.Abs((double)_manualGains[i].Value - _accGain[i]) > .0000005 ? System.Drawing.Color.LightYellow : System.Drawing.SystemColors.Window; }
            _manualRead.Enabled = controlsEnabled; _manualSave.Enabled = controlsEnabled && _manualKnown && _manualDirty; _manualZero.Enabled = controlsEnabled && _manualKnown;
            StoreCal.Enabled = controlsEnabled && _manualKnown && HaveAllCalibrationBucketsSamples() && HaveAllCalculatedCalibrationValues(); ClearValues.Enabled = controlsEnabled;
            if (!_isCalibrationRunning) StartCal.Enabled = controlsEnabled && _currentCalibrationOrientation != CalibrationOrientation.None;
        }
        private void ManualCalibrationEdited(object sender, EventArgs e)
        {
            // Dirty is recomputed from scratch against the applied values, so undoing an edit
            // clears it. Programmatic fills are ignored.
            if (_manualUpdating) return; _manualDirty = false;
            for (int i = 0; i < AccelerationAxisCount; i++) _manualDirty |= (int)_manualOffsets[i].Value != (int)_accOffsetRaw[i] || Math.Abs((double)_manualGains[i].Value - _accGain[i]) > .0000005;
            _manualStatus.Text = _manualDirty ? "Unsaved changes. Chart Acc uses logger values." : "Values match logger calibration."; UpdateManualCalibrationControls();
        }
        /// <summary>
        /// Gains are clamped into each editor's Minimum and Maximum before assignment. Offsets are
        /// assigned directly, since the offset editors span the full int range.
        /// </summary>
        private void FillManualCalibration(int[] offsets, double[] gains)
        {
            // The flag is reset in finally so a failed assignment cannot leave the edit handler
            // muted.
            _manualUpdating = true; try
            {
                for (int i = 0; i < AccelerationAxisCount; i++)
                {
                    _manualOffsets[i].Value = offsets[i];
                    _manualGains[i].Value = Math.Min(_manualGains[i].Maximum, Math.Max(_manualGains[i].Minimum, (decimal)gains[i]));
                }
            }
            finally { _manualUpdating = false; }
        }
        /// <summary>
        /// Clears the mask and waits up to 10 seconds for all six values, which arrive through the
        /// public setters.
        /// </summary>
        private void ReadManualCalibration() { if (IsCalibrationTransferBusy) return; _manualOperation = ManualCalibrationOperation.Reading; _manualReadMask = 0; _manualDeadline = DateTime.UtcNow.AddSeconds(10); _manualStatus.Text = "Reading calibration from logger..."; UpdateManualCalibrationControls(); CalibrationReadRequested?.Invoke(this, EventArgs.Empty); }
        private void SaveManualCalibration()
        {
            if (IsCalibrationTransferBusy || !_manualKnown || !_manualDirty) return;
            // Editor values are copied before the event is raised, so verification compares
            // against exactly what was sent. While Saving, incoming values are ignored.
            for (int i = 0; i < AccelerationAxisCount; i++) { _manualRequestedOffsets[i] = (int)_manualOffsets[i].Value; _manualRequestedGains[i] = (double)_manualGains[i].Value; }
            _manualOperation = ManualCalibrationOperation.Saving; _manualDeadline = DateTime.UtcNow.AddSeconds(10); _manualStatus.Text = "Saving calibration in ESP..."; UpdateManualCalibrationControls();
            CalibrationStoreRequested?.Invoke(this, new ImuCalibrationStoreRequestedEventArgs(_manualRequestedOffsets[0], _manualRequestedOffsets[1], _manualRequestedOffsets[2], _manualRequestedGains[0], _manualRequestedGains[1], _manualRequestedGains[2]));
        }
        /// <summary>
        /// Only valid while Saving. It switches to Verifying and requests a read-back with a new
        /// 10-second deadline.
        /// </summary>
        public void ConfirmCalibrationSaved()
        {
            if (_manualOperation != ManualCalibrationOperation.Saving) return;
            _manualOperation = ManualCalibrationOperation.Verifying; _manualReadMask = 0; _manualDeadline = DateTime.UtcNow.AddSeconds(10); _manualStatus.Text = "Saved. Reading back to verify..."; CalibrationReadRequested?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Returns to Idle and stops zeroing sample collection; the applied values are left
        /// unchanged.
        /// </summary>
        public void FailCalibrationOperation(string message) { _manualOperation = ManualCalibrationOperation.Idle; _manualReadSamples = false; _manualStatus.Text = message; UpdateManualCalibrationControls(); }
        /// <summary>
        /// Forgets the loaded values, so the editors stay disabled until the next complete read.
        /// </summary>
        public void SetCalibrationDisconnected() { _manualKnown = false; _manualLoadedMask = 0; FailCalibrationOperation("Disconnected. Read calibration after reconnecting."); }
        private void ReceiveManualCalibrationValue(int axis, double value, bool gain)
        {
            if (_manualOperation == ManualCalibrationOperation.Saving) return;
            // A gain that is not finite or lies outside 0.01 to 100 aborts the current operation,
            // and the value is discarded.
            if (gain && (double.IsNaN(value) || double.IsInfinity(value) || value < .01 || value > 100)) { FailCalibrationOperation("Invalid calibration received from logger."); return; }
            // For example, the Y gain sets bit 1 + 3 = 4, which is 16.
            int bit = 1 << (axis + (gain ? 3 : 0));
            if (_manualOperation == ManualCalibrationOperation.Reading || _manualOperation == ManualCalibrationOperation.Verifying)
            {
                // Offsets are truncated toward zero when cast. Repeated values for the same axis
                // just overwrite earlier ones.
                if (gain) _manualReadGains[axis] = value; else _manualReadOffsets[axis] = (int)value; _manualReadMask |= bit;
                if (_manualReadMask != 63) return; bool verifying = _manualOperation == ManualCalibrationOperation.Verifying, match = true;
                // Offsets must match exactly. Gains may differ by 2e-6 times the gain, or 2e-6 for
                // gains below 1. The read values are applied even on a mismatch.
                for (int i = 0; i < AccelerationAxisCount; i++) { match &= _manualReadOffsets[i] == _manualRequestedOffsets[i] && Math.Abs(_manualReadGains[i] - _manualRequestedGains[i]) <= 2E-06 * Math.Max(1, Math.Abs(_manualRequestedGains[i])); _accOffsetRaw[i] = _manualReadOffsets[i]; _accGain[i] = _manualReadGains[i]; }
                _manualLoadedMask = 63; _manualKnown = true; _manualOperation = ManualCalibrationOperation.Idle;
                // On a mismatch the editors keep the requested values and stay dirty, so the user
                // can retry.
                if (!verifying || match) { FillManualCalibration(_manualReadOffsets, _manualReadGains); _manualDirty = false; } else _manualDirty = true;
                // Smoothing and the chart target are reset so the chart restarts from the next
                // sample under the new calibration.
                ResetCalibrationChart(); RefreshCalibrationLabels(); _manualStatus.Text = verifying ? match ? "Calibration saved and verified in ESP." : "Verification failed: logger values differ." : "Calibration read from logger.";
            }
            else
            {
                // Outside a read or verify, each value is applied on arrival. Once all six have
                // arrived, the editors follow the logger unless the user has unsaved edits.
                if (gain) _accGain[axis] = value; else _accOffsetRaw[axis] = value;
                _manualLoadedMask |= bit;
                if (_manualLoadedMask == 63) { _manualKnown = true; if (!_manualDirty) { FillManualCalibration(Array.ConvertAll(_accOffsetRaw, v => (int)v), _accGain); _manualStatus.Text = "Calibration read from logger."; } else { _manualStatus.Text = "Unsaved changes retained. Read from logger to replace."; } }
            }
            UpdateManualCalibrationControls();
        }
        /// <summary>
        /// The next frame starts smoothing afresh. Rendering pauses until a new sample arrives.
        /// </summary>
        private void ResetCalibrationChart() { _hasSmoothedAcceleration = false; _hasAccelerationTarget = false; }
        /// <summary>
        /// Applied offsets are shown truncated to whole counts.
        /// </summary>
        private void RefreshCalibrationLabels() { Xoffset.Text = FormatCalibrationRawOffset((int)_accOffsetRaw[0]); Yoffset.Text = FormatCalibrationRawOffset((int)_accOffsetRaw[1]); Zoffset.Text = FormatCalibrationRawOffset((int)_accOffsetRaw[2]); Xgain.Text = FormatCalibrationGain(_accGain[0]); Ygain.Text = FormatCalibrationGain(_accGain[1]); Zgain.Text = FormatCalibrationGain(_accGain[2]); }
        /// <summary>
        /// Puts the calculated values in the editors, recomputes dirty and saves. If they equal the
        /// applied values, dirty stays false and no save is raised.
        /// </summary>
        private void StageCalculatedManualCalibration()
        {
            if (IsCalibrationTransferBusy || !_manualKnown) return;
            FillManualCalibration(_calculatedOffsetRaw, _calculatedGain);
            ManualCalibrationEdited(this, EventArgs.Empty);
            SaveManualCalibration();
        }

        /// <summary>
        /// Needs known logger values. It collects for 5 seconds, and IsImuAccelerationReadActive
        /// keeps samples coming meanwhile.
        /// </summary>
        private void StartManualZero()
        { if (IsCalibrationTransferBusy || !_manualKnown) return; _manualOperation = ManualCalibrationOperation.Zeroing; _manualZeroCount = 0; Array.Clear(_manualZeroSum, 0, 2); Array.Clear(_manualZeroSquares, 0, 2); _manualZeroEnd = DateTime.UtcNow.AddSeconds(5); _manualReadSamples = true; _manualStatus.Text = "Keep logger level and still for 5 seconds..."; UpdateManualCalibrationControls(); }
        private void AddManualZeroSample(double x, double y, double z, double rawX, double rawY)
        {
            // Samples arriving after the window end are ignored; the timer tick finishes the
            // operation.
            if (_manualOperation != ManualCalibrationOperation.Zeroing || DateTime.UtcNow >= _manualZeroEnd) return;
            // Any sample with X or Y beyond 0.25 g, or Z more than 0.25 g from 1 g on either face,
            // cancels at once. Z is never accumulated.
            if (Math.Abs(x) > CalibrationLevelThresholdG || Math.Abs(y) > CalibrationLevelThresholdG || Math.Abs(Math.Abs(z) - 1) > CalibrationLevelThresholdG) { FailCalibrationOperation("Zeroing cancelled: place logger level and still."); return; }
            double[] raw = new[] { rawX, rawY };
            for (int i = 0; i < 2; i++) { _manualZeroSum[i] += raw[i]; _manualZeroSquares[i] += raw[i] * raw[i]; } _manualZeroCount++;
        }
        private void ManualCalibrationTimerTick(object sender, EventArgs e)
        {
            if (_manualOperation == ManualCalibrationOperation.Zeroing)
            {
                // Zeroing is cancelled if the panel is hidden or the Manual Calibration tab is
                // left.
                if (!Visible || !ReferenceEquals(tabControl1.SelectedTab, IMUmanual)) { FailCalibrationOperation("Zeroing cancelled."); return; }
                if (DateTime.UtcNow < _manualZeroEnd) return; if (_manualZeroCount < 5) { FailCalibrationOperation("Not enough IMU samples. Try again."); return; }
                // The spread is sqrt(mean of squares − mean²) in counts, converted to g. Example:
                // 200 counts with gain 1 and 16384 counts per g is 0.0122 g, above 0.01 g, so it
                // is cancelled. Max(0, …) absorbs small negative rounding.
                for (int i = 0; i < 2; i++) { double mean = _manualZeroSum[i] / _manualZeroCount; if (Math.Sqrt(Math.Max(0, _manualZeroSquares[i] / _manualZeroCount - mean * mean)) * Math.Abs(_accGain[i]) / _accLsbPerG > .01) { FailCalibrationOperation("Zeroing cancelled: logger moved during sampling."); return; } }
                // The X and Y editors receive the negated mean, rounded away from zero, so a mean
                // of 120.5 becomes -121. The Z editor is not changed.
                _manualUpdating = true; for (int i = 0; i < 2; i++) _manualOffsets[i].Value = (decimal)Math.Round(-_manualZeroSum[i] / _manualZeroCount, MidpointRounding.AwayFromZero); _manualUpdating = false;
                // Only the edit handler's single recompute runs here; nothing is saved until the
                // user presses Save.
                _manualOperation = ManualCalibrationOperation.Idle; _manualReadSamples = false; ManualCalibrationEdited(this, EventArgs.Empty); _manualStatus.Text = "X/Y zero offsets prepared. Save values to apply."; return;
            }
            // Reading, Saving and Verifying fail once their 10-second deadline passes without the
            // expected reply.
            if ((_manualOperation == ManualCalibrationOperation.Reading || _manualOperation == ManualCalibrationOperation.Saving || _manualOperation == ManualCalibrationOperation.Verifying) && DateTime.UtcNow >= _manualDeadline)
            { FailCalibrationOperation("No confirmation from logger. Read values or try again."); }
        }
    }
}
