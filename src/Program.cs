/*
 * A Windows Forms user control that shows accelerometer readings from an IMU. It converts raw axis
 * counts to g using a per-axis offset and gain and a counts-per-g scale chosen by the sensitivity
 * setting, then shows the values as text. It also draws a smoothed three-line chart and runs a
 * six-position zero calibration. Samples can arrive on any thread and are handed to the UI thread;
 * the chart keeps only the latest sample as a target, which a 50 ms timer smooths and appends.
 * Calibration goes orientation detection, Start, a timed countdown, per-orientation raw averages,
 * computed offsets and gains, then Store, which applies them and raises CalibrationStoreRequested.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using System.Drawing;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel;
using Microsoft.Win32;
using System.Text.Json;
using System.Text;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Windows.Forms.DataVisualization.Charting;


namespace CyteTo
{
    public class Panel_IMU : UserControl
    {
        /// <summary>
        /// The chart timer period. It gives at most about 20 chart frames per second, however fast
        /// samples arrive, because points are appended per tick and not per sample.
        /// </summary>
        private const int ChartRenderIntervalMilliseconds = 50;
        /// <summary>
        /// The window shown on the X axis, in chart points. At one point per 50 ms tick, 400 points
        /// cover about 20 s, while MaxImuSamples (960) keeps about 48 s in each series before the
        /// oldest points are dropped.
        /// </summary>
        private const int VisibleImuSamples = 400;
        private const int MaxImuSamples = 960;
        /// <summary>
        /// The time constant of the exponential smoothing in CalculateSmoothedAcceleration. A 50 ms
        /// frame moves the plotted value 0.05 / (0.2 + 0.05) = 20% of the way toward the latest
        /// sample.
        /// </summary>
        private const double AccelerationSmoothingTimeConstantSeconds = 0.2;
        /// <summary>
        /// If the newest sample is older than this at render time, the chart stops drawing and its
        /// timer stops until a new sample arrives.
        /// </summary>
        private const double AccelerationDisplayHoldSeconds = 1.0;
        /// <summary>
        /// Orientation detection needs the two off-axis readings inside ±0.25 g and the main axis
        /// beyond ±0.75 g. For example, (0.98, 0.10, -0.05) g is X up, and (0.5, 0.5, 0.7) g
        /// matches no orientation.
        /// </summary>
        private const double CalibrationLevelThresholdG = 0.25;
        private const double CalibrationOrientationThresholdG = 0.75;
        private const string OrientationTextPrefix = "Orientation: ";
        private const int CalibrationDurationSeconds = 15;
        private const int CalibrationCountdownIntervalMilliseconds = 250;
        private const string StartCalibrationButtonText = "Start Cal";
        private const string ClearCalibrationConfirmationText = "This will clear the stored IMU calibration values on the ESP32. Continue?";
        /// <summary>
        /// The numerator of the gain formula at the 16384 counts-per-g scale.
        /// CalculateCalibrationGain scales it in proportion to the active scale, so at 8192
        /// counts/g it becomes 8191.5.
        /// </summary>
        private const double CalibrationGainReference = 16383.0;
        /// <summary>
        /// Serves two purposes: the neutral gain of 1.0 used for defaults and resets, and the
        /// smallest half-span, in raw counts, that CalculateCalibrationGain accepts.
        /// </summary>
        private const double CalibrationGainMinimumDenominator = 1.0;
        private const int AccelerationAxisCount = 3;
        private readonly System.Windows.Forms.Timer _chartRenderTimer;
        private readonly System.Windows.Forms.Timer _calibrationCountdownTimer;
        /// <summary>
        /// Written on the UI thread when the tab changes. It is volatile so that the public
        /// read-only properties give a current value to callers on other threads.
        /// </summary>
        private volatile bool _isAccelerationChartSelected;
        private volatile bool _isZeroCalibrationSelected;
        /// <summary>
        /// True only between StartCal_Click and StopCalibrationCountdown. Samples are collected
        /// into buckets only while it is set.
        /// </summary>
        private bool _isCalibrationRunning;
        /// <summary>
        /// Set when a sample has been stored for the chart and cleared when that sample is older
        /// than the display hold time. Together with chart visibility, it decides whether the
        /// render timer runs.
        /// </summary>
        private bool _hasAccelerationTarget;
        /// <summary>
        /// False until the first rendered frame. Its first frame seeds the smoothed values directly
        /// instead of easing toward them from zero.
        /// </summary>
        private bool _hasSmoothedAcceleration;
        /// <summary>
        /// One bucket per orientation, indexed by the CalibrationOrientation value 0..5. Buckets
        /// hold raw, uncorrected counts and keep adding up across calibration runs until Start Over
        /// or Clear values empties them.
        /// </summary>
        private readonly CalibrationBucket[] _calibrationBuckets = CreateCalibrationBuckets();
        /// <summary>
        /// The calibration in use, applied to every raw sample as (raw + offset) * gain /
        /// counts-per-g. Only StoreCal_Click, ClearStoredCalibrationValues and the public setters
        /// change it.
        /// </summary>
        private readonly double[] _accOffsetRaw = new double[AccelerationAxisCount];
        private readonly double[] _accGain = new double[] { CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator };
        /// <summary>
        /// Results computed from the buckets but not yet applied. An axis counts only while its
        /// _calculatedAxisValid entry is true.
        /// </summary>
        private readonly int[] _calculatedOffsetRaw = new int[AccelerationAxisCount];
        private readonly double[] _calculatedGain = new double[] { CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator };
        private readonly bool[] _calculatedAxisValid = new bool[AccelerationAxisCount];
        private DateTime _calibrationEndUtc = DateTime.MinValue;
        /// <summary>
        /// The StartCal appearance saved at construction, so the yellow countdown look can be
        /// undone when calibration stops.
        /// </summary>
        private Color _startCalDefaultBackColor;
        private bool _startCalDefaultUseVisualStyleBackColor;
        /// <summary>
        /// The newest converted sample and its caller-supplied timestamp. It is only the target
        /// that each render frame eases toward, not a queued series of points.
        /// </summary>
        private DateTime _latestAccelerationTimestamp = DateTime.MinValue;
        private DateTime _lastRenderedAccelerationTimestamp = DateTime.MinValue;
        private double _latestAccelerationX;
        private double _latestAccelerationY;
        private double _latestAccelerationZ;
        private double _smoothedAccelerationX;
        private double _smoothedAccelerationY;
        private double _smoothedAccelerationZ;
        /// <summary>
        /// Counts per g for the active range. It starts at the ±2 g scale and
        /// SetAccelerationSensitivityG replaces it.
        /// </summary>
        private double _accLsbPerG = 16384.0;
        /// <summary>
        /// The orientation found in the latest sample. It gates StartCal and decides which bucket
        /// receives samples.
        /// </summary>
        private CalibrationOrientation _currentCalibrationOrientation = CalibrationOrientation.None;

        private System.ComponentModel.IContainer components;
        public Label label1;
        private TabControl tabControl1;
        private TabPage IMUsettings;
        private TabPage IMUchartAcc;
        private Chart chart1;
        public Label label3;
        private Label label4;
        public ComboBox RS232_1_Baud;
        public ComboBox comboBox1;
        public ComboBox imu_rate;
        public Label label2;
        private TabPage IMUcal;
        private Button StartCal;
        private Button button1;
        public Label label5;
        public Label label6;
        public Label label8;
        public Label label7;
        /// <summary>
        /// Shows the Y-down average; GetCalibrationOutputLabel and the clearing methods use it in
        /// that role.
        /// </summary>
        public Label label12;
        public Label Yup;
        public Label Xdown;
        public Label Xup;
        public Label Zdown;
        public Label Zup;
        public Label IMUorient;
        public Label znow;
        public Label ynow;
        public Label xnow;
        public Label label13;
        public Label label14;
        public Label label15;
        public Label label9;
        private Button StoreCal;
        public Label Zoffset;
        public Label Yoffset;
        public Label Xoffset;
        public Label label19;
        public Label Zgain;
        public Label Ygain;
        public Label Xgain;
        public Label label20;
        public Label TempNow;
        public Label label24;
        public Label ZZnow;
        public Label YYnow;
        public Label XXnow;
        public Label label17;
        public Label label18;
        public Label label21;
        private System.Windows.Forms.Panel panel1;
        public ComboBox NoMotionSleep;
        private Label label10;
        private Button ClearValues;
        public Label label16;
        public Label IMUstatus;
        public ComboBox IMU_store_format;
        internal Label label11;

        /// <summary>
        /// Values 0..5 double as indexes into _calibrationBuckets, and Count sizes that array. None
        /// (-1) must never be used as an index, so every bucket access is guarded by a None check
        /// or a switch.
        /// </summary>
        private enum CalibrationOrientation
        {
            None = -1,
            Xup = 0,
            Xdown = 1,
            Yup = 2,
            Ydown = 3,
            Zup = 4,
            Zdown = 5,
            Count = 6
        }

        /// <summary>
        /// A running sum and count of one axis's raw readings for one orientation.
        /// </summary>
        private sealed class CalibrationBucket
        {
            public double RawSum;
            public int RawCount;

            public double RawAverage
            {
                // An empty bucket reports 0.0 instead of dividing by zero. Callers check RawCount
                // before treating the average as real.
                get { return RawCount != 0 ? RawSum / RawCount : 0.0; }
            }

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
        /// Carries integer raw offsets and multiplicative gains per axis. The values can be set
        /// only through the constructor.
        /// </summary>
        public sealed class ImuCalibrationStoreRequestedEventArgs : EventArgs
        {
            public ImuCalibrationStoreRequestedEventArgs(int offsetX, int offsetY, int offsetZ, double gainX, double gainY, double gainZ)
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
        /// Raised on the UI thread by Store Cal with the newly applied values, and by Clear values
        /// with zero offsets and unit gains.
        /// </summary>
        public event EventHandler<ImuCalibrationStoreRequestedEventArgs> CalibrationStoreRequested;

        public Panel_IMU()
        {
            InitializeComponent();

            // Both timers below are registered with this container, so Dispose(bool) releases them
            // along with it.
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }

            _chartRenderTimer = new System.Windows.Forms.Timer(components);
            _chartRenderTimer.Interval = ChartRenderIntervalMilliseconds;
            _chartRenderTimer.Tick += ChartRenderTimer_Tick;
            _calibrationCountdownTimer = new System.Windows.Forms.Timer(components);
            _calibrationCountdownTimer.Interval = CalibrationCountdownIntervalMilliseconds;
            _calibrationCountdownTimer.Tick += CalibrationCountdownTimer_Tick;
            // Saves the button's look before any countdown changes it to yellow.
            _startCalDefaultBackColor = StartCal.BackColor;
            _startCalDefaultUseVisualStyleBackColor = StartCal.UseVisualStyleBackColor;
            StartCal.Click += StartCal_Click;
            button1.Click += RestartCal_Click;
            StoreCal.Click += StoreCal_Click;
            ClearValues.Click += ClearValues_Click;
            // Store stays disabled until a completed countdown leaves samples in all six buckets
            // and a valid result for every axis.
            StoreCal.Enabled = false;
            // Replaces the chart's initial single series and legend with the X, Y and Z series
            // before any sample is drawn.
            ConfigureAccelerationChart();
            ConfigureCurrentValuesPanelBorder();
            ClearCalibrationOutputs();
            SetImuWakeStatusText("n/a");
            // Seeds the tab flags from the starting selection, because SelectedIndexChanged only
            // fires on later changes.
            _isAccelerationChartSelected = tabControl1.SelectedTab == IMUchartAcc;
            _isZeroCalibrationSelected = tabControl1.SelectedTab == IMUcal;
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
            VisibleChanged += Panel_IMU_VisibleChanged;
            IMUchartAcc.Enter += IMUchartAcc_Enter;
        }

        public bool IsAccelerationChartSelected
        {
            get { return _isAccelerationChartSelected; }
        }

        public bool IsAccelerationChartActive
        {
            get { return Visible && _isAccelerationChartSelected; }
        }

        /// <summary>
        /// True while the control is visible and either the chart or the calibration tab is
        /// selected. Those are the two tabs that use incoming samples.
        /// </summary>
        public bool IsImuAccelerationReadActive
        {
            get { return Visible && (_isAccelerationChartSelected || _isZeroCalibrationSelected); }
        }

        public void SetImuWakeStatus(bool awake)
        {
            SetImuWakeStatusText(awake ? "Awake" : "Sleep");
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-posts itself with BeginInvoke and
        /// returns at once. Null or blank text shows "n/a".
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
        /// Changes only the counts-per-g scale. The offsets and gains stay as they are, and samples
        /// already charted are not rescaled.
        /// </summary>
        public void SetAccelerationSensitivityG(double sensitivityG)
        {
            _accLsbPerG = MapAccelerationSensitivityToLsbPerG(sensitivityG);
        }

        /// <summary>
        /// Axis 0, 1 and 2 are X, Y and Z. An index outside that range is silently ignored. The
        /// value takes effect with the next converted sample.
        /// </summary>
        public void SetAccelerationCalibrationOffsetRaw(int axis, double offsetRaw)
        {
            if (axis < 0 || axis >= _accOffsetRaw.Length)
            {
                return;
            }

            _accOffsetRaw[axis] = offsetRaw;
        }

        /// <summary>
        /// Out-of-range axes are ignored. The gain multiplies every converted reading on that axis,
        /// so 0 would flatten it to 0 g.
        /// </summary>
        public void SetAccelerationCalibrationGain(int axis, double gain)
        {
            if (axis < 0 || axis >= _accGain.Length)
            {
                return;
            }

            _accGain[axis] = gain;
        }

        public void GetCurrentAccelerationCalibration(
            out int offsetX,
            out int offsetY,
            out int offsetZ,
            out double gainX,
            out double gainY,
            out double gainZ)
        {
            // Offsets are kept as doubles but reported as integers, rounding halves away from
            // zero: 12.5 becomes 13 and -12.5 becomes -13.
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
        /// The entry point for device samples, from any thread. Before the control has a window
        /// handle, or after disposal, the sample is dropped. Otherwise it is posted to the UI
        /// thread and converted with the current calibration. temperatureC may be null, which
        /// leaves the shown temperature unchanged.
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

            // Axis indexes 0, 1 and 2 select the X, Y and Z offset and gain.
            double x = ConvertRawAccelerationToG(0, rawX);
            double y = ConvertRawAccelerationToG(1, rawY);
            double z = ConvertRawAccelerationToG(2, rawZ);

            AddConvertedAccelerationSample(timestamp, x, y, z, true, rawX, rawY, rawZ, temperatureC);
        }

        /// <summary>
        /// Updates the live text, temperature and orientation on every sample, whichever tab is
        /// shown. The chart target is updated only while the chart tab is selected and the chart
        /// has a handle.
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

            UpdateCurrentAccelerationOutput(x, y, z);
            UpdateCurrentTemperatureOutput(temperatureC);
            // Orientation is judged from calibrated g values, but the raw counts are passed along
            // because the buckets average raw readings.
            UpdateZeroCalibrationOrientation(x, y, z, hasRaw, rawX, rawY, rawZ);

            if (!_isAccelerationChartSelected || chart1.IsDisposed || !chart1.IsHandleCreated)
            {
                return;
            }

            _latestAccelerationTimestamp = timestamp;
            _latestAccelerationX = x;
            _latestAccelerationY = y;
            _latestAccelerationZ = z;
            _hasAccelerationTarget = true;
            // Starts the render timer on the first target. A later sample only refreshes the
            // target, and the next tick picks it up.
            UpdateChartRenderTimerState();
        }

        private void UpdateZeroCalibrationOrientation(double x, double y, double z, bool hasRaw, double rawX, double rawY, double rawZ)
        {
            CalibrationOrientation orientation = DetectCalibrationOrientation(x, y, z);
            _currentCalibrationOrientation = orientation;

            string text = GetZeroCalibrationOrientationText(orientation);
            // Assigns only on change, so the label is not reset on every incoming sample.
            if (IMUorient.Text != text)
            {
                IMUorient.Text = text;
            }

            UpdateStartCalibrationButtonEnabled(orientation);

            // During a run, each sample goes to the bucket of whatever orientation it shows.
            // Turning the device mid-run therefore fills several buckets, and samples taken while
            // tilting (None) are discarded.
            if (_isCalibrationRunning && orientation != CalibrationOrientation.None && hasRaw)
            {
                AddCalibrationSample(orientation, rawX, rawY, rawZ);
            }
        }

        /// <summary>
        /// Checks X, then Y, then Z, and returns the first match. Because each test needs the other
        /// two axes below 0.25 g and its own axis beyond 0.75 g, at most one case can match a given
        /// sample.
        /// </summary>
        private CalibrationOrientation DetectCalibrationOrientation(double x, double y, double z)
        {
            if (IsWithinCalibrationLevelThreshold(y) && IsWithinCalibrationLevelThreshold(z))
            {
                if (x > CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Xup;
                }

                if (x < -CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Xdown;
                }
            }

            if (IsWithinCalibrationLevelThreshold(x) && IsWithinCalibrationLevelThreshold(z))
            {
                if (y > CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Yup;
                }

                if (y < -CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Ydown;
                }
            }

            if (IsWithinCalibrationLevelThreshold(x) && IsWithinCalibrationLevelThreshold(y))
            {
                if (z > CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Zup;
                }

                if (z < -CalibrationOrientationThresholdG)
                {
                    return CalibrationOrientation.Zdown;
                }
            }

            return CalibrationOrientation.None;
        }

        private string GetZeroCalibrationOrientationText(CalibrationOrientation orientation)
        {
            switch (orientation)
            {
                case CalibrationOrientation.Xup:
                    return OrientationTextPrefix + "X up";
                case CalibrationOrientation.Xdown:
                    return OrientationTextPrefix + "X down";
                case CalibrationOrientation.Yup:
                    return OrientationTextPrefix + "Y up";
                case CalibrationOrientation.Ydown:
                    return OrientationTextPrefix + "Y down";
                case CalibrationOrientation.Zup:
                    return OrientationTextPrefix + "Z up";
                case CalibrationOrientation.Zdown:
                    return OrientationTextPrefix + "Z down";
                default:
                    return OrientationTextPrefix;
            }
        }

        private bool IsWithinCalibrationLevelThreshold(double value)
        {
            return Math.Abs(value) < CalibrationLevelThresholdG;
        }

        /// <summary>
        /// Applies offset, gain and scale in that order. With raw 16000, offset 200, gain 1.0 and
        /// 16384 counts/g: (16000 + 200) * 1.0 / 16384 ≈ 0.989 g. An invalid axis falls back to
        /// offset 0 and gain 1.
        /// </summary>
        private double ConvertRawAccelerationToG(int axis, double rawValue)
        {
            double offsetRaw = axis >= 0 && axis < _accOffsetRaw.Length ? _accOffsetRaw[axis] : 0.0;
            double gain = axis >= 0 && axis < _accGain.Length ? _accGain[axis] : CalibrationGainMinimumDenominator;
            return (rawValue + offsetRaw) * gain / _accLsbPerG;
        }

        private static double MapAccelerationSensitivityToLsbPerG(double sensitivityG)
        {
            // The value is rounded before matching, so 3.6 maps to 8192. Any level not listed,
            // including 0, falls back to the ±2 g scale of 16384.
            int sensitivityGLevel = (int)Math.Round(sensitivityG);
            switch (sensitivityGLevel)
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
            for (int index = 0; index < buckets.Length; index++)
            {
                buckets[index] = new CalibrationBucket();
            }

            return buckets;
        }

        private void AddCalibrationSample(CalibrationOrientation orientation, double rawX, double rawY, double rawZ)
        {
            // Only the axis that gravity lies along is recorded. An X-up sample stores its raw X
            // count, for example.
            double orientationValue = GetCalibrationOrientationValue(orientation, rawX, rawY, rawZ);
            _calibrationBuckets[(int)orientation].Add(orientationValue);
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

        private void UpdateCalibrationAverageOutput(CalibrationOrientation orientation)
        {
            CalibrationBucket bucket = _calibrationBuckets[(int)orientation];
            Label output = GetCalibrationOutputLabel(orientation);
            if (output != null)
            {
                int axis = GetCalibrationOrientationAxis(orientation);
                // The raw average is shown after converting it with the calibration currently
                // applied. After Store, the same bucket therefore reads close to ±1000 mg.
                double averageG = axis >= 0 ? ConvertRawAccelerationToG(axis, bucket.RawAverage) : 0.0;
                // An empty bucket shows blank text instead of the 0.0 average.
                output.Text = bucket.RawCount > 0 ? FormatAccelerationMg(averageG) : string.Empty;
            }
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
        /// Needs both opposing buckets. The offset is the negated midpoint of the two averages, and
        /// the gain comes from their half-span. With up 16600 and down -16200: midpoint 200 gives
        /// offset -200; half-span 16400 gives gain 16383 / 16400 ≈ 0.999 at 16384 counts/g.
        /// </summary>
        private void UpdateCalibrationOffsetOutput(int axis, CalibrationOrientation upOrientation, CalibrationOrientation downOrientation, Label offsetOutput, Label gainOutput)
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

            double rawSum = upBucket.RawAverage + downBucket.RawAverage;
            double rawHalfSpan = (upBucket.RawAverage - downBucket.RawAverage) / 2.0;
            int calculatedOffsetRaw = (int)Math.Round(-(rawSum / 2.0), MidpointRounding.AwayFromZero);
            double gain = CalculateCalibrationGain(rawHalfSpan);
            // A half-span under one count yields NaN. The offset is still shown, but the axis
            // stays invalid, so Store remains unavailable.
            if (double.IsNaN(gain) || double.IsInfinity(gain))
            {
                offsetOutput.Text = FormatCalibrationRawOffset(calculatedOffsetRaw);
                gainOutput.Text = string.Empty;
                _calculatedAxisValid[axis] = false;
                return;
            }

            _calculatedOffsetRaw[axis] = calculatedOffsetRaw;
            _calculatedGain[axis] = gain;
            _calculatedAxisValid[axis] = true;
            offsetOutput.Text = FormatCalibrationRawOffset(calculatedOffsetRaw);
            gainOutput.Text = FormatCalibrationGain(gain);
        }

        private string FormatCalibrationRawOffset(int value)
        {
            return value.ToString("0");
        }

        private double CalculateCalibrationGain(double rawHalfSpan)
        {
            // Guards against near-zero or zero division when the up and down averages almost
            // coincide. A negative half-span, with up below down, passes and gives a negative
            // gain.
            if (Math.Abs(rawHalfSpan) < CalibrationGainMinimumDenominator)
            {
                return double.NaN;
            }

            return CalibrationGainReference * (_accLsbPerG / 16384.0) / rawHalfSpan;
        }

        private string FormatCalibrationGain(double gain)
        {
            return gain.ToString("0.000");
        }

        /// <summary>
        /// Ignored while a run is active or when no orientation is detected. A second click during
        /// the countdown therefore does nothing. Samples are collected by
        /// UpdateZeroCalibrationOrientation, not here.
        /// </summary>
        private void StartCal_Click(object sender, EventArgs e)
        {
            if (_isCalibrationRunning || _currentCalibrationOrientation == CalibrationOrientation.None)
            {
                return;
            }

            _isCalibrationRunning = true;
            _calibrationEndUtc = DateTime.UtcNow.AddSeconds(CalibrationDurationSeconds);
            StartCal.UseVisualStyleBackColor = false;
            StartCal.BackColor = Color.Yellow;
            UpdateCalibrationCountdownButtonText();
            _calibrationCountdownTimer.Start();
        }

        /// <summary>
        /// Start Over discards buckets, shown results and pending values, but keeps the calibration
        /// currently applied. StartCal stays disabled until the next sample shows an orientation.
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
        /// Recomputes from the buckets first, so the applied values match what the labels show. The
        /// buckets hold raw counts, so recomputing after an earlier Store gives the same result.
        /// </summary>
        private void StoreCal_Click(object sender, EventArgs e)
        {
            UpdateCalibrationOffsetOutputs();
            if (!HaveAllCalculatedCalibrationValues())
            {
                return;
            }

            // Applies the values before raising the event, so later samples already use the new
            // calibration whether or not a handler is attached.
            ApplyCalculatedCalibrationValues();
            if (CalibrationStoreRequested != null)
            {
                CalibrationStoreRequested(this, new ImuCalibrationStoreRequestedEventArgs(
                    _calculatedOffsetRaw[0],
                    _calculatedOffsetRaw[1],
                    _calculatedOffsetRaw[2],
                    _calculatedGain[0],
                    _calculatedGain[1],
                    _calculatedGain[2]));
            }
        }

        private void ClearValues_Click(object sender, EventArgs e)
        {
            // Cancel is the default button, so pressing Enter does not clear anything.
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
            // Resets the applied calibration to offset 0 and gain 1, so readings change at once.
            // The offset and gain labels show "0" and "1.000" instead of blank.
            ClearStoredCalibrationValues();
            StopCalibrationCountdown(false);
            _currentCalibrationOrientation = CalibrationOrientation.None;
            IMUorient.Text = OrientationTextPrefix;
            StartCal.Enabled = false;
            StoreCal.Enabled = false;

            if (CalibrationStoreRequested != null)
            {
                // Reports the neutral calibration through the same event that Store uses.
                CalibrationStoreRequested(this, new ImuCalibrationStoreRequestedEventArgs(0, 0, 0, CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator, CalibrationGainMinimumDenominator));
            }
        }

        private void CalibrationCountdownTimer_Tick(object sender, EventArgs e)
        {
            if (!_isCalibrationRunning)
            {
                return;
            }

            // The end time is checked on each 250 ms tick, so the run can overrun the 15 s by up
            // to one tick.
            if (DateTime.UtcNow >= _calibrationEndUtc)
            {
                StopCalibrationCountdown(true);
                return;
            }

            UpdateCalibrationCountdownButtonText();
        }

        private void UpdateCalibrationCountdownButtonText()
        {
            // Rounds up, so the label shows 15 s right after starting and never goes below 0 s.
            int remainingSeconds = Math.Max(0, (int)Math.Ceiling((_calibrationEndUtc - DateTime.UtcNow).TotalSeconds));
            StartCal.Text = remainingSeconds.ToString() + " s";
        }

        /// <summary>
        /// Completed runs compute results and may enable Store. Resets pass false and skip that
        /// step. StartCal is re-enabled from the last detected orientation.
        /// </summary>
        private void StopCalibrationCountdown(bool dataCollectionCompleted)
        {
            _calibrationCountdownTimer.Stop();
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
            }
        }

        private void UpdateStartCalibrationButtonEnabled(CalibrationOrientation orientation)
        {
            // Left alone during a run so the countdown button keeps its state.
            if (!_isCalibrationRunning)
            {
                StartCal.Enabled = orientation != CalibrationOrientation.None;
            }
        }

        private void UpdateStoreCalibrationButtonEnabled()
        {
            // Both checks matter. All six buckets can have samples while an axis still has an
            // unusable gain.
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

        private void ApplyCalculatedCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _accOffsetRaw[axis] = _calculatedOffsetRaw[axis];
                _accGain[axis] = _calculatedGain[axis];
            }
        }

        private void UpdateCurrentAccelerationOutput(double x, double y, double z)
        {
            string xText = FormatAccelerationMg(x);
            string yText = FormatAccelerationMg(y);
            string zText = FormatAccelerationMg(z);
            xnow.Text = xText;
            ynow.Text = yText;
            znow.Text = zText;
        }

        /// <summary>
        /// Fills the chart tab's side panel with the smoothed values plotted, not the raw latest
        /// sample.
        /// </summary>
        private void UpdateCurrentAccelerationChartOutput(double x, double y, double z)
        {
            string xText = FormatAccelerationMg(x);
            string yText = FormatAccelerationMg(y);
            string zText = FormatAccelerationMg(z);
            XXnow.Text = xText;
            YYnow.Text = yText;
            ZZnow.Text = zText;
        }

        /// <summary>
        /// Converts g to whole milli-g, so 0.9876 g shows as "988 mg".
        /// </summary>
        private string FormatAccelerationMg(double value)
        {
            return (value * 1000.0).ToString("0") + " mg";
        }

        private void UpdateCurrentTemperatureOutput(double? temperatureC)
        {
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

        /// <summary>
        /// Clears only the pending results. The applied calibration is unchanged.
        /// </summary>
        private void ClearCalculatedCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _calculatedOffsetRaw[axis] = 0;
                _calculatedGain[axis] = CalibrationGainMinimumDenominator;
                _calculatedAxisValid[axis] = false;
            }
        }

        private void ClearStoredCalibrationValues()
        {
            for (int axis = 0; axis < AccelerationAxisCount; axis++)
            {
                _accOffsetRaw[axis] = 0.0;
                _accGain[axis] = CalibrationGainMinimumDenominator;
                _calculatedOffsetRaw[axis] = 0;
                _calculatedGain[axis] = CalibrationGainMinimumDenominator;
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
            Xgain.Text = FormatCalibrationGain(CalibrationGainMinimumDenominator);
            Ygain.Text = FormatCalibrationGain(CalibrationGainMinimumDenominator);
            Zgain.Text = FormatCalibrationGain(CalibrationGainMinimumDenominator);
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
        /// Sets a fixed Y scale of -2..2 g with a 0.5 g grid, not auto-scaling. X labels are
        /// hidden, since X values are timestamps. The legend is docked inside ChartArea1 at the top
        /// right, placed as percentages of the area.
        /// </summary>
        private void ConfigureAccelerationChart()
        {
            ChartArea chartArea = chart1.ChartAreas[0];

            // Removes the initial Series1 and legend. The X, Y and Z series and Legend1 added
            // below are the ones AddPoint and CreateSeries refer to by name.
            chart1.Series.Clear();
            chart1.Legends.Clear();
            chart1.SuppressExceptions = false;
            chart1.AntiAliasing = AntiAliasingStyles.All;
            chart1.TextAntiAliasingQuality = TextAntiAliasingQuality.High;
            chart1.BorderlineColor = Color.LightGray;
            chart1.BorderlineDashStyle = ChartDashStyle.Solid;
            chart1.BorderlineWidth = 1;
            chartArea.BackColor = Color.White;
            chartArea.Position.Auto = true;
            chartArea.InnerPlotPosition.Auto = true;
            chartArea.AxisX.LabelStyle.Enabled = false;
            chartArea.AxisX.Enabled = AxisEnabled.True;
            chartArea.AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount;
            chartArea.AxisX.MajorGrid.LineColor = Color.Gainsboro;
            chartArea.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            chartArea.AxisX.LineColor = Color.Gray;
            chartArea.AxisX.TitleForeColor = Color.Black;
            chartArea.AxisX.Title = string.Empty;
            chartArea.AxisY.Enabled = AxisEnabled.True;
            chartArea.AxisY.Minimum = -2.0;
            chartArea.AxisY.Maximum = 2.0;
            chartArea.AxisY.Interval = 0.5;
            chartArea.AxisY.Crossing = 0.0;
            chartArea.AxisY.MajorGrid.LineColor = Color.Gainsboro;
            chartArea.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            chartArea.AxisY.LineColor = Color.Gray;
            chartArea.AxisY.LabelStyle.ForeColor = Color.Black;
            chartArea.AxisY.TitleForeColor = Color.Black;
            chartArea.AxisY.Title = "Acceleration";

            Legend legend = new Legend("Legend1");
            legend.DockedToChartArea = "ChartArea1";
            legend.IsDockedInsideChartArea = true;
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

        /// <summary>
        /// Hides the panel's own border and paints one in the chart's border color, so both frames
        /// match.
        /// </summary>
        private void ConfigureCurrentValuesPanelBorder()
        {
            panel1.BorderStyle = BorderStyle.None;
            panel1.Paint += panel1_Paint;
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, panel1.ClientRectangle, chart1.BorderlineColor, ButtonBorderStyle.Solid);
        }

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

        /// <summary>
        /// X values are OLE Automation dates. Once a series holds more than 960 points, the oldest
        /// are removed from the front.
        /// </summary>
        private void AddPoint(string seriesName, DateTime timestamp, double value)
        {
            Series series = chart1.Series[seriesName];
            series.Points.AddXY(DateTimeAxisValue(timestamp), value);

            while (series.Points.Count > MaxImuSamples)
            {
                series.Points.RemoveAt(0);
            }
        }

        /// <summary>
        /// Shows the last 400 points of the X series, which all three series share because each
        /// frame adds to them together. With a single point, the minimum is set 1 s (in OADate
        /// days) earlier, so the axis range is never empty.
        /// </summary>
        private void UpdateVisibleRange()
        {
            Series series = chart1.Series["X"];
            if (series.Points.Count == 0)
            {
                return;
            }

            int maxIndex = series.Points.Count - 1;
            int minIndex = Math.Max(0, series.Points.Count - VisibleImuSamples);
            double minimum = series.Points[minIndex].XValue;
            double maximum = series.Points[maxIndex].XValue;

            if (maximum <= minimum)
            {
                minimum = maximum - TimeSpan.FromSeconds(1).TotalDays;
            }

            chart1.ChartAreas[0].AxisX.Minimum = minimum;
            chart1.ChartAreas[0].AxisX.Maximum = maximum;
        }

        private double DateTimeAxisValue(DateTime timestamp)
        {
            return timestamp.ToOADate();
        }

        /// <summary>
        /// Also stops the timer once the chart tab is hidden or deselected, instead of drawing
        /// off-screen.
        /// </summary>
        private void ChartRenderTimer_Tick(object sender, EventArgs e)
        {
            if (!IsAccelerationChartActive)
            {
                UpdateChartRenderTimerState();
                return;
            }

            // Frames are stamped with local DateTime.Now, not the sample timestamp. The hold check
            // in RenderAccelerationChartFrame compares the stored sample timestamp against this
            // value.
            RenderAccelerationChartFrame(DateTime.Now);
        }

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
                double elapsedSeconds = (timestamp - _lastRenderedAccelerationTimestamp).TotalSeconds;
                // The factor is dt / (0.2 + dt), so a 50 ms frame gives 0.2 and a 200 ms frame
                // gives 0.5. A gap over 2 s, or a non-positive one, snaps straight to the latest
                // sample.
                double smoothingFactor = elapsedSeconds <= 0.0 || elapsedSeconds > 2.0
                    ? 1.0
                    : elapsedSeconds / (AccelerationSmoothingTimeConstantSeconds + elapsedSeconds);

                _smoothedAccelerationX += smoothingFactor * (_latestAccelerationX - _smoothedAccelerationX);
                _smoothedAccelerationY += smoothingFactor * (_latestAccelerationY - _smoothedAccelerationY);
                _smoothedAccelerationZ += smoothingFactor * (_latestAccelerationZ - _smoothedAccelerationZ);
                _lastRenderedAccelerationTimestamp = timestamp;
            }

            x = _smoothedAccelerationX;
            y = _smoothedAccelerationY;
            z = _smoothedAccelerationZ;
        }

        private void UpdateChartRenderTimerState()
        {
            // Returns if the timer has not been created yet.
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

        /// <summary>
        /// Refreshes both flags together, because the acceleration-read state depends on either
        /// tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            _isAccelerationChartSelected = tabControl1.SelectedTab == IMUchartAcc;
            _isZeroCalibrationSelected = tabControl1.SelectedTab == IMUcal;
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
        /// Disposing the container also stops and disposes both timers created in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a title label and three tab pages. The pages hold settings combo
        /// boxes, the chart with its value panel, and the calibration table with the Start Cal,
        /// Store Cal, Start Over and Clear values buttons. The sensitivity list 2, 4, 8, 16, 30
        /// matches the levels MapAccelerationSensitivityToLsbPerG recognizes. The chart's single
        /// series and legend set here are replaced in ConfigureAccelerationChart.
        /// </summary>
        private void InitializeComponent()
        {
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            Series series1 = new Series();
            this.label1 = new Label();
            this.tabControl1 = new TabControl();
            this.IMUsettings = new TabPage();
            this.NoMotionSleep = new ComboBox();
            this.label10 = new Label();
            this.imu_rate = new ComboBox();
            this.label2 = new Label();
            this.comboBox1 = new ComboBox();
            this.label4 = new Label();
            this.RS232_1_Baud = new ComboBox();
            this.label3 = new Label();
            this.IMUchartAcc = new TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label16 = new Label();
            this.IMUstatus = new Label();
            this.XXnow = new Label();
            this.TempNow = new Label();
            this.label21 = new Label();
            this.label24 = new Label();
            this.label18 = new Label();
            this.ZZnow = new Label();
            this.label17 = new Label();
            this.YYnow = new Label();
            this.chart1 = new Chart();
            this.IMUcal = new TabPage();
            this.ClearValues = new Button();
            this.Zgain = new Label();
            this.Ygain = new Label();
            this.Xgain = new Label();
            this.label20 = new Label();
            this.Zoffset = new Label();
            this.Yoffset = new Label();
            this.Xoffset = new Label();
            this.label19 = new Label();
            this.znow = new Label();
            this.ynow = new Label();
            this.xnow = new Label();
            this.label13 = new Label();
            this.label14 = new Label();
            this.label15 = new Label();
            this.label9 = new Label();
            this.StoreCal = new Button();
            this.IMUorient = new Label();
            this.Zdown = new Label();
            this.Zup = new Label();
            this.label12 = new Label();
            this.Yup = new Label();
            this.Xdown = new Label();
            this.Xup = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label6 = new Label();
            this.label5 = new Label();
            this.StartCal = new Button();
            this.button1 = new Button();
            this.IMU_store_format = new ComboBox();
            this.label11 = new Label();
            this.tabControl1.SuspendLayout();
            this.IMUsettings.SuspendLayout();
            this.IMUchartAcc.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.IMUcal.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(94, 20);
            this.label1.TabIndex = 140;
            this.label1.Text = "IMU Sensor";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.IMUsettings);
            this.tabControl1.Controls.Add(this.IMUchartAcc);
            this.tabControl1.Controls.Add(this.IMUcal);
            this.tabControl1.Location = new Point(19, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(415, 285);
            this.tabControl1.TabIndex = 141;
            // 
            // IMUsettings
            // 
            this.IMUsettings.Controls.Add(this.IMU_store_format);
            this.IMUsettings.Controls.Add(this.label11);
            this.IMUsettings.Controls.Add(this.NoMotionSleep);
            this.IMUsettings.Controls.Add(this.label10);
            this.IMUsettings.Controls.Add(this.imu_rate);
            this.IMUsettings.Controls.Add(this.label2);
            this.IMUsettings.Controls.Add(this.comboBox1);
            this.IMUsettings.Controls.Add(this.label4);
            this.IMUsettings.Controls.Add(this.RS232_1_Baud);
            this.IMUsettings.Controls.Add(this.label3);
            this.IMUsettings.Location = new Point(4, 22);
            this.IMUsettings.Name = "IMUsettings";
            this.IMUsettings.Padding = new Padding(3);
            this.IMUsettings.Size = new Size(407, 259);
            this.IMUsettings.TabIndex = 0;
            this.IMUsettings.Text = "Settings";
            this.IMUsettings.UseVisualStyleBackColor = true;
            // 
            // NoMotionSleep
            // 
            this.NoMotionSleep.FormattingEnabled = true;
            this.NoMotionSleep.Items.AddRange(new object[] {
            "OFF",
            "Parcial",
            "Full"});
            this.NoMotionSleep.Location = new Point(97, 120);
            this.NoMotionSleep.Name = "NoMotionSleep";
            this.NoMotionSleep.Size = new Size(70, 21);
            this.NoMotionSleep.TabIndex = 62;
            this.NoMotionSleep.Text = "OFF";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(8, 123);
            this.label10.Name = "label10";
            this.label10.Size = new Size(83, 13);
            this.label10.TabIndex = 61;
            this.label10.Text = "No-motion sleep";
            // 
            // imu_rate
            // 
            this.imu_rate.FormattingEnabled = true;
            this.imu_rate.Items.AddRange(new object[] {
            "2",
            "4",
            "8",
            "16",
            "30"});
            this.imu_rate.Location = new Point(97, 22);
            this.imu_rate.Name = "imu_rate";
            this.imu_rate.Size = new Size(70, 21);
            this.imu_rate.TabIndex = 59;
            this.imu_rate.Text = "2";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(7, 26);
            this.label2.Name = "label2";
            this.label2.Size = new Size(54, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Sensitivity";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "1",
            "4",
            "5",
            "10",
            "50",
            "100",
            "200",
            "500"});
            this.comboBox1.Location = new Point(97, 49);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new Size(70, 21);
            this.comboBox1.TabIndex = 57;
            this.comboBox1.Text = "5";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(7, 81);
            this.label4.Name = "label4";
            this.label4.Size = new Size(78, 13);
            this.label4.TabIndex = 56;
            this.label4.Text = "Low Pass Filter";
            // 
            // RS232_1_Baud
            // 
            this.RS232_1_Baud.FormattingEnabled = true;
            this.RS232_1_Baud.Items.AddRange(new object[] {
            "5",
            "10",
            "20",
            "42",
            "98",
            "188"});
            this.RS232_1_Baud.Location = new Point(97, 76);
            this.RS232_1_Baud.Name = "RS232_1_Baud";
            this.RS232_1_Baud.Size = new Size(70, 21);
            this.RS232_1_Baud.TabIndex = 55;
            this.RS232_1_Baud.Text = "5";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(7, 53);
            this.label3.Name = "label3";
            this.label3.Size = new Size(76, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Sampling Rate";
            // 
            // IMUchartAcc
            // 
            this.IMUchartAcc.Controls.Add(this.panel1);
            this.IMUchartAcc.Controls.Add(this.chart1);
            this.IMUchartAcc.Location = new Point(4, 22);
            this.IMUchartAcc.Name = "IMUchartAcc";
            this.IMUchartAcc.Padding = new Padding(3);
            this.IMUchartAcc.Size = new Size(407, 259);
            this.IMUchartAcc.TabIndex = 1;
            this.IMUchartAcc.Text = "Chart Acc";
            this.IMUchartAcc.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label16);
            this.panel1.Controls.Add(this.IMUstatus);
            this.panel1.Controls.Add(this.XXnow);
            this.panel1.Controls.Add(this.TempNow);
            this.panel1.Controls.Add(this.label21);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Controls.Add(this.label18);
            this.panel1.Controls.Add(this.ZZnow);
            this.panel1.Controls.Add(this.label17);
            this.panel1.Controls.Add(this.YYnow);
            this.panel1.ForeColor = SystemColors.ControlText;
            this.panel1.Location = new Point(7, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(79, 247);
            this.panel1.TabIndex = 98;
            // 
            // label16
            // 
            this.label16.Location = new Point(3, 109);
            this.label16.Name = "label16";
            this.label16.Size = new Size(30, 16);
            this.label16.TabIndex = 99;
            this.label16.Text = "Stat";
            this.label16.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // IMUstatus
            // 
            this.IMUstatus.Location = new Point(24, 109);
            this.IMUstatus.Name = "IMUstatus";
            this.IMUstatus.Size = new Size(52, 16);
            this.IMUstatus.TabIndex = 98;
            this.IMUstatus.Text = "Sleep";
            this.IMUstatus.TextAlign = ContentAlignment.MiddleRight;
            // 
            // XXnow
            // 
            this.XXnow.Location = new Point(21, 8);
            this.XXnow.Name = "XXnow";
            this.XXnow.Size = new Size(55, 16);
            this.XXnow.TabIndex = 93;
            this.XXnow.Text = "-000 mg";
            this.XXnow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // TempNow
            // 
            this.TempNow.Location = new Point(21, 83);
            this.TempNow.Name = "TempNow";
            this.TempNow.Size = new Size(55, 16);
            this.TempNow.TabIndex = 97;
            this.TempNow.Text = "-0 °C";
            this.TempNow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label21
            // 
            this.label21.Location = new Point(3, 8);
            this.label21.Name = "label21";
            this.label21.Size = new Size(20, 16);
            this.label21.TabIndex = 90;
            this.label21.Text = "X";
            this.label21.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label24
            // 
            this.label24.Location = new Point(3, 83);
            this.label24.Name = "label24";
            this.label24.Size = new Size(20, 16);
            this.label24.TabIndex = 96;
            this.label24.Text = "°C";
            this.label24.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label18
            // 
            this.label18.Location = new Point(3, 32);
            this.label18.Name = "label18";
            this.label18.Size = new Size(20, 16);
            this.label18.TabIndex = 91;
            this.label18.Text = "Y";
            this.label18.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ZZnow
            // 
            this.ZZnow.Location = new Point(21, 56);
            this.ZZnow.Name = "ZZnow";
            this.ZZnow.Size = new Size(55, 16);
            this.ZZnow.TabIndex = 95;
            this.ZZnow.Text = "-000 mg";
            this.ZZnow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label17
            // 
            this.label17.Location = new Point(3, 56);
            this.label17.Name = "label17";
            this.label17.Size = new Size(20, 16);
            this.label17.TabIndex = 92;
            this.label17.Text = "Z";
            this.label17.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // YYnow
            // 
            this.YYnow.Location = new Point(21, 32);
            this.YYnow.Name = "YYnow";
            this.YYnow.Size = new Size(55, 16);
            this.YYnow.TabIndex = 94;
            this.YYnow.Text = "-000 mg";
            this.YYnow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new Point(91, 6);
            this.chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chart1.Series.Add(series1);
            this.chart1.Size = new Size(310, 247);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "IMUchart";
            // 
            // IMUcal
            // 
            this.IMUcal.Controls.Add(this.ClearValues);
            this.IMUcal.Controls.Add(this.Zgain);
            this.IMUcal.Controls.Add(this.Ygain);
            this.IMUcal.Controls.Add(this.Xgain);
            this.IMUcal.Controls.Add(this.label20);
            this.IMUcal.Controls.Add(this.Zoffset);
            this.IMUcal.Controls.Add(this.Yoffset);
            this.IMUcal.Controls.Add(this.Xoffset);
            this.IMUcal.Controls.Add(this.label19);
            this.IMUcal.Controls.Add(this.znow);
            this.IMUcal.Controls.Add(this.ynow);
            this.IMUcal.Controls.Add(this.xnow);
            this.IMUcal.Controls.Add(this.label13);
            this.IMUcal.Controls.Add(this.label14);
            this.IMUcal.Controls.Add(this.label15);
            this.IMUcal.Controls.Add(this.label9);
            this.IMUcal.Controls.Add(this.StoreCal);
            this.IMUcal.Controls.Add(this.IMUorient);
            this.IMUcal.Controls.Add(this.Zdown);
            this.IMUcal.Controls.Add(this.Zup);
            this.IMUcal.Controls.Add(this.label12);
            this.IMUcal.Controls.Add(this.Yup);
            this.IMUcal.Controls.Add(this.Xdown);
            this.IMUcal.Controls.Add(this.Xup);
            this.IMUcal.Controls.Add(this.label8);
            this.IMUcal.Controls.Add(this.label7);
            this.IMUcal.Controls.Add(this.label6);
            this.IMUcal.Controls.Add(this.label5);
            this.IMUcal.Controls.Add(this.StartCal);
            this.IMUcal.Controls.Add(this.button1);
            this.IMUcal.Location = new Point(4, 22);
            this.IMUcal.Name = "IMUcal";
            this.IMUcal.Padding = new Padding(3);
            this.IMUcal.Size = new Size(407, 259);
            this.IMUcal.TabIndex = 2;
            this.IMUcal.Text = "Zero Calibration";
            this.IMUcal.UseVisualStyleBackColor = true;
            // 
            // ClearValues
            // 
            this.ClearValues.Location = new Point(320, 230);
            this.ClearValues.Name = "ClearValues";
            this.ClearValues.Size = new Size(75, 23);
            this.ClearValues.TabIndex = 88;
            this.ClearValues.Text = "Clear values";
            this.ClearValues.UseVisualStyleBackColor = true;
            // 
            // Zgain
            // 
            this.Zgain.ForeColor = SystemColors.ControlDark;
            this.Zgain.Location = new Point(340, 175);
            this.Zgain.Name = "Zgain";
            this.Zgain.Size = new Size(57, 16);
            this.Zgain.TabIndex = 87;
            this.Zgain.Text = "-0.000";
            this.Zgain.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Ygain
            // 
            this.Ygain.ForeColor = SystemColors.ControlDark;
            this.Ygain.Location = new Point(340, 151);
            this.Ygain.Name = "Ygain";
            this.Ygain.Size = new Size(57, 16);
            this.Ygain.TabIndex = 86;
            this.Ygain.Text = "-0.000";
            this.Ygain.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Xgain
            // 
            this.Xgain.ForeColor = SystemColors.ControlDark;
            this.Xgain.Location = new Point(340, 127);
            this.Xgain.Name = "Xgain";
            this.Xgain.Size = new Size(57, 16);
            this.Xgain.TabIndex = 85;
            this.Xgain.Text = "-0.000";
            this.Xgain.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label20
            // 
            this.label20.ForeColor = SystemColors.ControlDark;
            this.label20.Location = new Point(340, 105);
            this.label20.Name = "label20";
            this.label20.Size = new Size(57, 16);
            this.label20.TabIndex = 84;
            this.label20.Text = "Gain";
            this.label20.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Zoffset
            // 
            this.Zoffset.ForeColor = SystemColors.ControlDark;
            this.Zoffset.Location = new Point(270, 175);
            this.Zoffset.Name = "Zoffset";
            this.Zoffset.Size = new Size(65, 16);
            this.Zoffset.TabIndex = 83;
            this.Zoffset.Text = "-000 mg";
            this.Zoffset.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Yoffset
            // 
            this.Yoffset.ForeColor = SystemColors.ControlDark;
            this.Yoffset.Location = new Point(270, 151);
            this.Yoffset.Name = "Yoffset";
            this.Yoffset.Size = new Size(65, 16);
            this.Yoffset.TabIndex = 82;
            this.Yoffset.Text = "-000 mg";
            this.Yoffset.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Xoffset
            // 
            this.Xoffset.ForeColor = SystemColors.ControlDark;
            this.Xoffset.Location = new Point(270, 127);
            this.Xoffset.Name = "Xoffset";
            this.Xoffset.Size = new Size(65, 16);
            this.Xoffset.TabIndex = 81;
            this.Xoffset.Text = "-000 mg";
            this.Xoffset.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label19
            // 
            this.label19.ForeColor = SystemColors.ControlDark;
            this.label19.Location = new Point(270, 105);
            this.label19.Name = "label19";
            this.label19.Size = new Size(65, 16);
            this.label19.TabIndex = 80;
            this.label19.Text = "Offset";
            this.label19.TextAlign = ContentAlignment.MiddleRight;
            // 
            // znow
            // 
            this.znow.Location = new Point(60, 175);
            this.znow.Name = "znow";
            this.znow.Size = new Size(65, 16);
            this.znow.TabIndex = 79;
            this.znow.Text = "-000 mg";
            this.znow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // ynow
            // 
            this.ynow.Location = new Point(60, 151);
            this.ynow.Name = "ynow";
            this.ynow.Size = new Size(65, 16);
            this.ynow.TabIndex = 78;
            this.ynow.Text = "-000 mg";
            this.ynow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // xnow
            // 
            this.xnow.Location = new Point(60, 127);
            this.xnow.Name = "xnow";
            this.xnow.Size = new Size(65, 16);
            this.xnow.TabIndex = 77;
            this.xnow.Text = "-000 mg";
            this.xnow.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.Location = new Point(8, 175);
            this.label13.Name = "label13";
            this.label13.Size = new Size(50, 16);
            this.label13.TabIndex = 76;
            this.label13.Text = "Z-Axis";
            this.label13.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Location = new Point(8, 151);
            this.label14.Name = "label14";
            this.label14.Size = new Size(50, 16);
            this.label14.TabIndex = 75;
            this.label14.Text = "Y-Axis";
            this.label14.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Location = new Point(8, 127);
            this.label15.Name = "label15";
            this.label15.Size = new Size(50, 16);
            this.label15.TabIndex = 74;
            this.label15.Text = "X-Axis";
            this.label15.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.ForeColor = SystemColors.ActiveCaptionText;
            this.label9.Location = new Point(60, 105);
            this.label9.Name = "label9";
            this.label9.Size = new Size(65, 16);
            this.label9.TabIndex = 63;
            this.label9.Text = "Now";
            this.label9.TextAlign = ContentAlignment.MiddleRight;
            // 
            // StoreCal
            // 
            this.StoreCal.Enabled = false;
            this.StoreCal.Location = new Point(11, 230);
            this.StoreCal.Name = "StoreCal";
            this.StoreCal.Size = new Size(75, 23);
            this.StoreCal.TabIndex = 73;
            this.StoreCal.Text = "Store Cal";
            this.StoreCal.UseVisualStyleBackColor = true;
            // 
            // IMUorient
            // 
            this.IMUorient.AutoSize = true;
            this.IMUorient.Location = new Point(92, 72);
            this.IMUorient.Name = "IMUorient";
            this.IMUorient.Size = new Size(64, 13);
            this.IMUorient.TabIndex = 72;
            this.IMUorient.Text = "Orientation: ";
            // 
            // Zdown
            // 
            this.Zdown.ForeColor = SystemColors.ControlDark;
            this.Zdown.Location = new Point(200, 175);
            this.Zdown.Name = "Zdown";
            this.Zdown.Size = new Size(65, 16);
            this.Zdown.TabIndex = 71;
            this.Zdown.Text = "-000 mg";
            this.Zdown.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Zup
            // 
            this.Zup.ForeColor = SystemColors.ControlDark;
            this.Zup.Location = new Point(130, 175);
            this.Zup.Name = "Zup";
            this.Zup.Size = new Size(65, 16);
            this.Zup.TabIndex = 70;
            this.Zup.Text = "-000 mg";
            this.Zup.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label12
            // 
            this.label12.ForeColor = SystemColors.ControlDark;
            this.label12.Location = new Point(200, 151);
            this.label12.Name = "label12";
            this.label12.Size = new Size(65, 16);
            this.label12.TabIndex = 69;
            this.label12.Text = "-000 mg";
            this.label12.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Yup
            // 
            this.Yup.ForeColor = SystemColors.ControlDark;
            this.Yup.Location = new Point(130, 151);
            this.Yup.Name = "Yup";
            this.Yup.Size = new Size(65, 16);
            this.Yup.TabIndex = 68;
            this.Yup.Text = "-000 mg";
            this.Yup.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Xdown
            // 
            this.Xdown.ForeColor = SystemColors.ControlDark;
            this.Xdown.Location = new Point(200, 127);
            this.Xdown.Name = "Xdown";
            this.Xdown.Size = new Size(65, 16);
            this.Xdown.TabIndex = 67;
            this.Xdown.Text = "-000 mg";
            this.Xdown.TextAlign = ContentAlignment.MiddleRight;
            // 
            // Xup
            // 
            this.Xup.ForeColor = SystemColors.ControlDark;
            this.Xup.Location = new Point(130, 127);
            this.Xup.Name = "Xup";
            this.Xup.Size = new Size(65, 16);
            this.Xup.TabIndex = 66;
            this.Xup.Text = "-000 mg";
            this.Xup.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.ForeColor = SystemColors.ControlDark;
            this.label8.Location = new Point(200, 105);
            this.label8.Name = "label8";
            this.label8.Size = new Size(65, 16);
            this.label8.TabIndex = 62;
            this.label8.Text = "Down";
            this.label8.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.ForeColor = SystemColors.ControlDark;
            this.label7.Location = new Point(130, 105);
            this.label7.Name = "label7";
            this.label7.Size = new Size(65, 16);
            this.label7.TabIndex = 61;
            this.label7.Text = "Up";
            this.label7.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(8, 33);
            this.label6.Name = "label6";
            this.label6.Size = new Size(283, 13);
            this.label6.TabIndex = 60;
            this.label6.Text = "2) This tool detects orientation - hit \"Start Cal\" when active";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(8, 12);
            this.label5.Name = "label5";
            this.label5.Size = new Size(171, 13);
            this.label5.TabIndex = 59;
            this.label5.Text = "1) Place device on a level  surface";
            // 
            // StartCal
            // 
            this.StartCal.Enabled = false;
            this.StartCal.Location = new Point(11, 67);
            this.StartCal.Name = "StartCal";
            this.StartCal.Size = new Size(75, 23);
            this.StartCal.TabIndex = 1;
            this.StartCal.Text = "Start Cal";
            this.StartCal.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new Point(92, 230);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Start Over";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // IMU_store_format
            // 
            this.IMU_store_format.AutoCompleteCustomSource.AddRange(new string[] {
            "Raw UART",
            "GPS/NMEA"});
            this.IMU_store_format.FormattingEnabled = true;
            this.IMU_store_format.Items.AddRange(new object[] {
            "OFF",
            "RAW",
            "Timestamp Ascii",
            "Timestamp Hex",
            "Lorsatec HEX"});
            this.IMU_store_format.Location = new Point(97, 159);
            this.IMU_store_format.Name = "IMU_store_format";
            this.IMU_store_format.Size = new Size(84, 21);
            this.IMU_store_format.TabIndex = 166;
            this.IMU_store_format.Text = "RAW";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = SystemColors.ControlText;
            this.label11.Location = new Point(12, 162);
            this.label11.Name = "label11";
            this.label11.Size = new Size(79, 13);
            this.label11.TabIndex = 165;
            this.label11.Text = "Storage Format";
            // 
            // Panel_IMU
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Name = "Panel_IMU";
            this.Size = new Size(450, 340);
            this.tabControl1.ResumeLayout(false);
            this.IMUsettings.ResumeLayout(false);
            this.IMUsettings.PerformLayout();
            this.IMUchartAcc.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.IMUcal.ResumeLayout(false);
            this.IMUcal.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
