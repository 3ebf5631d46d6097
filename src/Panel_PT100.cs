/*
 * A WinForms control that configures a PT100 sensor and shows its readings on three tabs:
 * Settings, Chart and Calibration. Text box and combo edits pass through OnConfigurationChanged,
 * which checks them against per-box limits, updates cached fields and raises ConfigurationChanged.
 * The Hz and seconds fields mirror each other through SynchronizeSamplingFields, guarded by
 * _syncingSamplingFields. Host threads push readings with AddTemperatureSample,
 * SetTemperatureUnavailable and SetResistanceSample; each re-posts itself to the UI thread and
 * drops data unless its tab is showing. A store click raises CalibrationStoreRequested, and the
 * host answers by calling CompleteCalibrationStore.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public class Panel_PT100 : UserControl
    {
        /// <summary>
        /// Ordered like the sensorType combo items, so a combo index maps directly to one of these
        /// codes.
        /// </summary>
        private static readonly string[] SensorTypeValues = { "2WIRE", "3WIRE", "4WIRE" };
        /// <summary>
        /// True when the last sampling edit was typed in the seconds field;
        /// TryGetMeasurementConfiguration then derives the rate as 1 / interval instead of reading
        /// the Hz text.
        /// </summary>
        private bool _samplingEditedAsInterval;
        /// <summary>
        /// The seconds field's limits of 0.1 to 100 s are the reciprocals of this range: 1 / 0.1 =
        /// 10 Hz and 1 / 100 = 0.01 Hz.
        /// </summary>
        private const double MinimumSamplingRateHz = 0.01;
        private const double MaximumSamplingRateHz = 10.0;
        private double _samplingRateHz = 1.0;
        /// <summary>
        /// Starts true so that TextChanged events fired inside InitializeComponent are ignored; the
        /// constructor clears it once the controls exist.
        /// </summary>
        private bool _syncingSamplingFields = true;
        /// <summary>
        /// Keeps at least two decimals, so 1 Hz shows as "1.00", and allows up to seventeen.
        /// </summary>
        private const string SamplingNumberFormat = "0.00###############";
        /// <summary>
        /// Cached values, updated only when the matching box holds a number within its limits.
        /// </summary>
        private double _offsetC;
        private double _slope = 1.0;
        /// <summary>
        /// Stays true until the constructor has applied the saved scale, so YScaleChanged does not
        /// write that scale straight back to settings.
        /// </summary>
        private bool _loadingYScale = true;
        /// <summary>
        /// Written on the UI thread when the tab changes. They are volatile so that other threads
        /// reading the public Is...Active properties see the latest value.
        /// </summary>
        private volatile bool _isChartSelected;
        private volatile bool _isCalibrationSelected;
        /// <summary>
        /// Set from the Raw values checkbox; the host reads it through UseRawChartValues.
        /// </summary>
        private volatile bool _useRawChartValues;
        // IEC 60751 Callendar-Van Dusen coefficients for a PT100 (R0 = 100 ohm) and the ends of
        // its table, -200 degC and 850 degC, at the 0.01 ohm the table lists.
        private const double Pt100R0 = 100.0;
        private const double CvdA = 3.9083e-3;
        private const double CvdB = -5.775e-7;
        private const double CvdC = -4.183e-12;
        private const double MinimumResistanceOhms = 18.52;
        private const double MaximumResistanceOhms = 390.48;
        /// <summary>
        /// Device timestamp of the last plotted point. A repeat updates the labels but adds no
        /// point. Null after a reset, so the next sample always plots.
        /// </summary>
        private long? _lastSampleTimestampUs;
        /// <summary>
        /// The X axis spans the newest 400 points, while the series keeps up to 960, dropping the
        /// oldest beyond that.
        /// </summary>
        private const int VisibleSamples = 400;
        private const int MaxSamples = 960;

        private IContainer components;
        private Chart temperatureChart;
        private Panel currentValuesPanel;
        private Label temperatureLabel;
        private Label temperatureNow;
        private Label sensorStatus;
        private Label titleLabel;
        private TextBox samplingRate;
        private Label sensorTypeLabel;
        private Label samplingRateLabel;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        public ComboBox sensorType;
        private Label label1;
        public ComboBox yScale;
        private Label label3;
        private TextBox samplingrateevery;
        private Label label2;
        private Label correctionFormulaLabel;
        private TextBox offset;
        private Label slopeLabel;
        private TextBox slope;
        private Label offsetLabel;
        private CheckBox rawValues;
        private Button storeCalibration;
        private Label calibrationStatus;
        private Label resistanceNowLabel;
        private Label resistanceNow;
        public ComboBox PT100_store_format;

        /// <summary>True while the Chart tab is visible.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsTemperatureChartActive { get { return Visible && _isChartSelected; } }

        /// <summary>True while the Calibration tab is visible.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsCalibrationActive { get { return Visible && _isCalibrationSelected; } }

        /// <summary>True when the chart plots the uncorrected resistance, converted locally.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseRawChartValues { get { return _useRawChartValues; } }

        /// <summary>Carries the offset and slope the user asked to store in the logger.</summary>
        public sealed class Pt100CalibrationStoreEventArgs : EventArgs
        {
            public Pt100CalibrationStoreEventArgs(double offset, double slope)
            {
                Offset = offset;
                Slope = slope;
            }

            public double Offset { get; private set; }
            public double Slope { get; private set; }
        }

        /// <summary>
        /// Raised by the store button with valid values; the host answers with
        /// CompleteCalibrationStore.
        /// </summary>
        public event EventHandler<Pt100CalibrationStoreEventArgs> CalibrationStoreRequested;

        /// <summary>Ends a store request and shows its outcome.</summary>
        public void CompleteCalibrationStore(bool success, string message = null)
        {
            // Re-enables the button that StoreCalibrationClicked disabled. With a null message,
            // the default text is chosen by success. It touches controls directly, without the
            // BeginInvoke step the sample methods use.
            storeCalibration.Enabled = true;
            calibrationStatus.Text = message ?? (success ? "Calibration saved." : "Calibration could not be saved.");
        }

        private void StoreCalibrationClicked(object sender, EventArgs e)
        {
            double offsetValue, slopeValue;
            // Both numbers must parse and lie within GetNumberLimits (offset -1000..1000, slope
            // 0.000001..1000). Otherwise only the status text changes and no event is raised.
            if (!TryReadNumber(offset, out offsetValue) || !TryReadNumber(slope, out slopeValue))
            {
                double offsetMinimum, offsetMaximum, slopeMinimum, slopeMaximum;
                GetNumberLimits(offset, out offsetMinimum, out offsetMaximum);
                GetNumberLimits(slope, out slopeMinimum, out slopeMaximum);
                calibrationStatus.Text = "Offset must be from " + offsetMinimum.ToString(CultureInfo.CurrentCulture) +
                    " to " + offsetMaximum.ToString(CultureInfo.CurrentCulture) + ", slope from " +
                    slopeMinimum.ToString(CultureInfo.CurrentCulture) + " to " + slopeMaximum.ToString(CultureInfo.CurrentCulture) + ".";
                return;
            }
            // The busy state is set first, because the host may complete the request at once.
            storeCalibration.Enabled = false;
            calibrationStatus.Text = "Saving calibration...";
            // With no handler attached, nothing calls CompleteCalibrationStore, so the button
            // stays disabled and the status stays on "Saving calibration...".
            if (CalibrationStoreRequested != null)
                CalibrationStoreRequested(this, new Pt100CalibrationStoreEventArgs(offsetValue, slopeValue));
        }

        /// <summary>
        /// Shows a resistance reading on the Calibration tab. A null timestamp marks a value that
        /// is not the raw reading.
        /// </summary>
        public void SetResistanceSample(double resistanceOhms, long? timestampUs)
        {
            // Bad values are dropped before marshalling, and BeginInvoke needs a created handle,
            // so an early or disposed control just returns.
            if (IsDisposed || !IsHandleCreated || double.IsNaN(resistanceOhms) || double.IsInfinity(resistanceOhms))
                return;

            // A call from a worker thread re-posts itself to the UI thread without waiting, and
            // the checks above run again there.
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => SetResistanceSample(resistanceOhms, timestampUs)));
                return;
            }
            // Checked on the UI thread, where the tab state is current; readings arriving while
            // the Calibration tab is hidden are dropped.
            if (!IsCalibrationActive)
                return;

            double temperatureC;
            // For example, 138.506 Ω with a timestamp shows "138.506 Ω = 100.00 °C". A value such
            // as 10 Ω shows "outside PT100 range".
            resistanceNow.Text = resistanceOhms.ToString("0.000") + " Ω" + (timestampUs.HasValue ? "" : " (not raw)") + " = " +
                (TryConvertResistanceToTemperature(resistanceOhms, out temperatureC)
                    ? temperatureC.ToString("0.00") + " °C" : "outside PT100 range");
        }

        /// <summary>
        /// Converts a PT100 resistance to a temperature with the IEC 60751 Callendar-Van Dusen
        /// equation; false for NaN, infinity or a resistance outside -200..850 degC.
        /// </summary>
        public static bool TryConvertResistanceToTemperature(double resistanceOhms, out double temperatureC)
        {
            temperatureC = double.NaN;
            // The range test also rejects infinities, since +∞ exceeds the maximum and -∞ falls
            // below the minimum.
            if (double.IsNaN(resistanceOhms) || resistanceOhms < MinimumResistanceOhms || resistanceOhms > MaximumResistanceOhms)
                return false;
            // Resistance relative to R0; for example, 138.5055 Ω gives 1.385055.
            double ratio = resistanceOhms / Pt100R0;
            // At and above 0 degC R = R0 (1 + A T + B T^2), solved directly.
            double t = (-CvdA + Math.Sqrt(CvdA * CvdA - 4 * CvdB * (1 - ratio))) / (2 * CvdB);
            // Below 0 degC the C (T - 100) T^3 term joins; Newton's method refines from there.
            for (int i = 0; t < 0 && i < 20; i++)
            {
                // f is the residual of the full equation. The derivative uses d/dT of C (T - 100)
                // T³, which is C (4T³ - 300T²).
                double f = 1 + CvdA * t + CvdB * t * t + CvdC * (t - 100) * t * t * t - ratio;
                double derivative = CvdA + 2 * CvdB * t + CvdC * (4 * t * t * t - 300 * t * t);
                double step = f / derivative;
                t -= step;
                if (Math.Abs(step) < 1e-9) break;
            }
            // The table's ends are rounded to 0.01 ohm, so keep the result within them.
            temperatureC = Math.Max(-200.0, Math.Min(850.0, t));
            return true;
        }

        /// <summary>Adds one temperature sample to the local chart.</summary>
        public void AddTemperatureSample(DateTime timestamp, long sampleTimestampUs, double temperatureC)
        {
            // Same guard and UI-thread marshalling as SetResistanceSample.
            if (IsDisposed || !IsHandleCreated || double.IsNaN(temperatureC) || double.IsInfinity(temperatureC))
                return;

            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => AddTemperatureSample(timestamp, sampleTimestampUs, temperatureC)));
                return;
            }
            if (!IsTemperatureChartActive)
                return;

            // The labels update for every sample, including repeats of the last timestamp.
            sensorStatus.Text = "Measuring";
            temperatureNow.Text = temperatureC.ToString("0.00") + " °C";
            if (_lastSampleTimestampUs == sampleTimestampUs)
                return;
            _lastSampleTimestampUs = sampleTimestampUs;

            DataPointCollection points = temperatureChart.Series["PT100"].Points;
            // X is stored as an OLE Automation date in days, which matches the series' DateTime X
            // type.
            points.AddXY(timestamp.ToOADate(), temperatureC);
            while (points.Count > MaxSamples) points.RemoveAt(0);
            ChartArea area = temperatureChart.ChartAreas[0];
            double latest = points[points.Count - 1].XValue;
            // With 960 points, this picks points[560], so the newest 400 are in view and the rest
            // are kept off-axis.
            double oldestVisible = points[Math.Max(0, points.Count - VisibleSamples)].XValue;
            // If only one point exists, or the oldest visible point is not earlier than the
            // latest, the window becomes the final second (1/86400 day) so the axis never has zero
            // width.
            area.AxisX.Minimum = oldestVisible < latest ? oldestVisible : latest - TimeSpan.FromSeconds(1.0).TotalDays;
            area.AxisX.Maximum = latest;
            // Makes the chart recompute its automatic values after the points and axis limits
            // change.
            temperatureChart.ResetAutoValues();
            temperatureChart.Invalidate();
        }

        /// <summary>Shows an invalid, disconnected, or absent conversion without adding a false point.</summary>
        public void SetTemperatureUnavailable(string statusText = "No valid measurement")
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => SetTemperatureUnavailable(statusText)));
                return;
            }

            // Only the labels change and no point is added, so the line has no false value where
            // readings were missing.
            if (!IsTemperatureChartActive)
                return;
            temperatureNow.Text = "n/a";
            sensorStatus.Text = statusText;
        }

        /// <summary>
        /// Entering the Chart tab starts a fresh series. Entering Calibration shows "n/a" until the
        /// next resistance reading.
        /// </summary>
        private void ChartSelectionChanged(object sender, EventArgs e)
        {
            _isChartSelected = ReferenceEquals(tabControl1.SelectedTab, tabPage2);
            _isCalibrationSelected = ReferenceEquals(tabControl1.SelectedTab, tabPage3);
            if (_isChartSelected) ResetTemperatureChart();
            if (_isCalibrationSelected) resistanceNow.Text = "n/a";
        }

        private void RawValuesChanged(object sender, EventArgs e)
        {
            // The series changes meaning, so it starts over.
            _useRawChartValues = rawValues.Checked;
            ResetTemperatureChart();
        }

        /// <summary>
        /// Also fires when the control is hidden, but it resets only when the control becomes
        /// visible with the Chart tab selected.
        /// </summary>
        private void ChartVisibilityChanged(object sender, EventArgs e)
        {
            if (Visible && _isChartSelected) ResetTemperatureChart();
        }

        private void ResetTemperatureChart()
        {
            // Clearing the timestamp lets the next sample plot even if it repeats the last one;
            // NaN axis limits return the X axis to automatic scaling.
            _lastSampleTimestampUs = null;
            sensorStatus.Text = "Waiting for measurement";
            temperatureNow.Text = "n/a";
            temperatureChart.Series["PT100"].Points.Clear();
            temperatureChart.ChartAreas[0].AxisX.Minimum = double.NaN;
            temperatureChart.ChartAreas[0].AxisX.Maximum = double.NaN;
            temperatureChart.Invalidate();
        }

        /// <summary>
        /// Raised after every text or selection change once construction is done, including entries
        /// that fail validation and leave the cached values unchanged.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SensorType
        {
            // With no selection (index -1), the getter falls back to "2WIRE".
            get { return SensorTypeValues[Math.Max(0, sensorType.SelectedIndex)]; }
            set
            {
                // Matching is case-insensitive, so "3wire" selects index 1; null or unknown text
                // selects index 0.
                int index = Array.IndexOf(SensorTypeValues, (value ?? "").ToUpperInvariant());
                sensorType.SelectedIndex = index < 0 ? 0 : index;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SamplingRateHz { get { return _samplingRateHz; } set { SetNumber(samplingRate, value); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double OffsetC { get { return _offsetC; } set { SetNumber(offset, value); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope { get { return _slope; } set { SetNumber(slope, value); } }

        public Panel_PT100()
        {
            InitializeComponent();
            // The flag must be cleared before SetNumber, so that later user edits reach
            // OnConfigurationChanged.
            _syncingSamplingFields = false;
            SetNumber(samplingRate, _samplingRateHz);
            sensorType.SelectedIndex = 0;
            // In the designer, the saved-settings lookup is skipped.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            string preferredYScale = null;
            try { preferredYScale = Properties.Settings.Default.Pt100YScale; }
            catch (System.Configuration.ConfigurationErrorsException exception)
            { Trace.TraceWarning("PT100 Y scale could not be loaded: " + exception.Message); }
            // A saved scale no longer in the list is mapped to the nearest current item.
            if (preferredYScale == "-40°C to 120°C") preferredYScale = "-60°C to 120°C";
            int savedScale = yScale.Items.IndexOf(preferredYScale ?? "");
            // Selecting an item fires YScaleChanged while _loadingYScale is still true, so the
            // axis is set but not saved back. A missing setting falls back to the first item.
            yScale.SelectedIndex = savedScale >= 0 ? savedScale : 0;
            _loadingYScale = false;
        }

        private void YScaleChanged(object sender, EventArgs args)
        {
            // Pulls signed numbers out of the item text, so "-20°C to 60°C" gives "-20" and "60";
            // a decimal comma becomes a point.
            string[] values = Regex.Matches(yScale.SelectedItem as string ?? "", @"[+-]?\d+(?:[.,]\d+)?")
                .Cast<Match>().Select(match => match.Value.Replace(',', '.')).ToArray();
            double minimum, maximum;
            // Anything other than exactly two ascending numbers leaves the axis unchanged.
            if (values.Length != 2 ||
                !double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out minimum) ||
                !double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out maximum) ||
                minimum >= maximum)
                return;

            Axis y = temperatureChart.ChartAreas[0].AxisY;
            y.Minimum = minimum;
            y.Maximum = maximum;
            temperatureChart.Invalidate();
            if (_loadingYScale || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;
            // Save failures are only traced, so the chosen scale still applies for this session.
            try
            {
                Properties.Settings.Default.Pt100YScale = yScale.SelectedItem as string;
                Properties.Settings.Default.Save();
            }
            catch (System.Configuration.ConfigurationErrorsException exception)
            { Trace.TraceWarning("PT100 Y scale could not be saved: " + exception.Message); }
            catch (System.IO.IOException exception)
            { Trace.TraceWarning("PT100 Y scale could not be saved: " + exception.Message); }
            catch (UnauthorizedAccessException exception)
            { Trace.TraceWarning("PT100 Y scale could not be saved: " + exception.Message); }
        }

        /// <summary>
        /// Each value goes through its setter, so the text boxes, cached fields and sampling mirror
        /// all update.
        /// </summary>
        public void ResetConfiguration() { SensorType = "2WIRE"; SamplingRateHz = 1; OffsetC = 0; Slope = 1; PT100_store_format.Text = "RAW"; }

        /// <summary>
        /// Returns false if any of the four boxes is invalid, and the Hz box must be valid even
        /// when the rate comes from the interval. For example, an interval of 4 s entered last
        /// yields 0.25 Hz.
        /// </summary>
        public bool TryGetMeasurementConfiguration(out double rateHz, out double offsetC, out double slopeFactor)
        {
            bool rateOk = TryReadNumber(samplingRate, out rateHz);
            double editedInterval;
            bool intervalOk = TryReadNumber(samplingrateevery, out editedInterval);
            if (_samplingEditedAsInterval && intervalOk) rateHz = 1.0 / editedInterval;
            bool offsetOk = TryReadNumber(offset, out offsetC);
            bool slopeOk = TryReadNumber(slope, out slopeFactor);
            return rateOk && intervalOk && offsetOk && slopeOk;
        }

        /// <summary>
        /// Under en-US, "0,5" fails the first parse because Float does not allow thousands
        /// separators, then parses as 0.5 on the invariant retry.
        /// </summary>
        private static bool TryReadNumber(TextBox control, out double value)
        {
            // Accept both "," and "." entry on non-comma cultures.
            bool parsed = double.TryParse(control.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ||
                double.TryParse(control.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            double minimum, maximum;
            GetNumberLimits(control, out minimum, out maximum);
            // The bounds are inclusive, and a parsed NaN or infinity is rejected as well.
            return parsed && !double.IsNaN(value) && !double.IsInfinity(value) && value >= minimum && value <= maximum;
        }

        /// <summary>
        /// Limits are keyed on the control's Name, so renaming a box in the designer silently gives
        /// it the default -1000..1000 range.
        /// </summary>
        private static void GetNumberLimits(TextBox control, out double minimum, out double maximum)
        {
            minimum = control.Name == "samplingRate" ? MinimumSamplingRateHz
                : control.Name == "samplingrateevery" ? 0.1
                : control.Name == "slope" ? 0.000001 : -1000;
            maximum = control.Name == "samplingRate" ? MaximumSamplingRateHz
                : control.Name == "samplingrateevery" ? 100 : 1000;
        }

        /// <summary>
        /// Stores the rate and rewrites the other field or fields with the guard set, so their
        /// TextChanged events do not recurse. For example, typing 4 in the seconds box sets the
        /// rate to 0.25 and the Hz box to "0.25". A null editedControl rewrites both fields.
        /// </summary>
        private void SynchronizeSamplingFields(double rateHz, TextBox editedControl)
        {
            _samplingRateHz = rateHz;
            _samplingEditedAsInterval = ReferenceEquals(editedControl, samplingrateevery);
            _syncingSamplingFields = true;
            try
            {
                if (!ReferenceEquals(editedControl, samplingRate))
                    samplingRate.Text = rateHz.ToString(SamplingNumberFormat, CultureInfo.CurrentCulture);
                if (!ReferenceEquals(editedControl, samplingrateevery))
                    samplingrateevery.Text = (1.0 / rateHz).ToString(SamplingNumberFormat, CultureInfo.CurrentCulture);
            }
            finally { _syncingSamplingFields = false; }
        }

        /// <summary>
        /// Out-of-range values are ignored. The sampling rate is routed to the synchronizer, and
        /// any other box except offset is treated as slope; the callers here pass only
        /// samplingRate, offset or slope.
        /// </summary>
        private void SetNumber(TextBox control, double value)
        {
            double minimum, maximum;
            GetNumberLimits(control, out minimum, out maximum);
            if (double.IsNaN(value) || double.IsInfinity(value) || value < minimum || value > maximum) return;
            if (ReferenceEquals(control, samplingRate)) { SynchronizeSamplingFields(value, null); return; }
            if (ReferenceEquals(control, offset)) _offsetC = value; else _slope = value;
            string format = ReferenceEquals(control, offset) ? "0.0000" : "0.000000";
            // For example, OffsetC = 0.5 shows "0.5000". Setting Text fires
            // OnConfigurationChanged, which re-parses the value and raises ConfigurationChanged.
            control.Text = value.ToString(format, CultureInfo.CurrentCulture);
        }

        private void ValidateNumber(object sender, CancelEventArgs args)
        {
            var control = (TextBox)sender; double ignored;
            if (TryReadNumber(control, out ignored)) return;
            // Cancelling keeps focus in the box until it holds a valid number.
            args.Cancel = true;
            double minimum, maximum;
            GetNumberLimits(control, out minimum, out maximum);
            MessageBox.Show(this, "Please enter a number between " + minimum.ToString(CultureInfo.CurrentCulture) +
                " and " + maximum.ToString(CultureInfo.CurrentCulture) + ".", "PT100 configuration",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            control.SelectAll();
        }

        /// <summary>
        /// Shared by the numeric boxes and the combos. A combo is not a TextBox, so it skips
        /// parsing and only raises the event.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs args)
        {
            // Ignores the changes made by SynchronizeSamplingFields, and those made during
            // InitializeComponent.
            if (_syncingSamplingFields) return;
            var control = sender as TextBox;
            if (control != null)
            {
                double value;
                // Invalid text still notifies the host, but the cached values keep their last
                // valid numbers.
                if (!TryReadNumber(control, out value)) { if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty); return; }
                if (ReferenceEquals(control, samplingRate)) SynchronizeSamplingFields(value, control);
                else if (ReferenceEquals(control, samplingrateevery)) SynchronizeSamplingFields(1.0 / value, control);
                else if (ReferenceEquals(control, offset)) _offsetC = value;
                else if (ReferenceEquals(control, slope)) _slope = value;
            }
            if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing) { if (disposing && (components != null)) components.Dispose(); base.Dispose(disposing); }

        /// <summary>
        /// Builds the three tabs and wires TextChanged and Validating on the four numeric boxes.
        /// The Y axis starts at -5..40, matching the first yScale item. The series name "PT100" is
        /// the one the chart methods look up.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.temperatureChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.currentValuesPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.yScale = new System.Windows.Forms.ComboBox();
            this.temperatureLabel = new System.Windows.Forms.Label();
            this.temperatureNow = new System.Windows.Forms.Label();
            this.sensorStatus = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.sensorType = new System.Windows.Forms.ComboBox();
            this.samplingRate = new System.Windows.Forms.TextBox();
            this.sensorTypeLabel = new System.Windows.Forms.Label();
            this.samplingRateLabel = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.samplingrateevery = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.offset = new System.Windows.Forms.TextBox();
            this.slopeLabel = new System.Windows.Forms.Label();
            this.slope = new System.Windows.Forms.TextBox();
            this.offsetLabel = new System.Windows.Forms.Label();
            this.correctionFormulaLabel = new System.Windows.Forms.Label();
            this.PT100_store_format = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.rawValues = new System.Windows.Forms.CheckBox();
            this.storeCalibration = new System.Windows.Forms.Button();
            this.calibrationStatus = new System.Windows.Forms.Label();
            this.resistanceNowLabel = new System.Windows.Forms.Label();
            this.resistanceNow = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.temperatureChart)).BeginInit();
            this.currentValuesPanel.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // temperatureChart
            // 
            this.temperatureChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.temperatureChart.BorderlineColor = System.Drawing.Color.LightGray;
            this.temperatureChart.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            chartArea1.AxisX.LabelStyle.Enabled = false;
            chartArea1.AxisX.LineColor = System.Drawing.Color.Gray;
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisX.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY.IsStartedFromZero = false;
            chartArea1.AxisY.LabelStyle.Format = "0.##";
            chartArea1.AxisY.LineColor = System.Drawing.Color.Gray;
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            chartArea1.AxisY.Maximum = 40D;
            chartArea1.AxisY.Minimum = -5D;
            chartArea1.AxisY.Title = "Temperature (°C)";
            chartArea1.BackColor = System.Drawing.Color.White;
            chartArea1.Name = "TemperatureArea";
            this.temperatureChart.ChartAreas.Add(chartArea1);
            this.temperatureChart.Location = new System.Drawing.Point(91, 6);
            this.temperatureChart.Name = "temperatureChart";
            series1.BorderWidth = 2;
            series1.ChartArea = "TemperatureArea";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Color = System.Drawing.Color.Firebrick;
            series1.IsVisibleInLegend = false;
            series1.Name = "PT100";
            series1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime;
            this.temperatureChart.Series.Add(series1);
            this.temperatureChart.Size = new System.Drawing.Size(314, 251);
            this.temperatureChart.TabIndex = 0;
            // 
            // currentValuesPanel
            // 
            this.currentValuesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.currentValuesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.currentValuesPanel.Controls.Add(this.rawValues);
            this.currentValuesPanel.Controls.Add(this.label1);
            this.currentValuesPanel.Controls.Add(this.yScale);
            this.currentValuesPanel.Controls.Add(this.temperatureLabel);
            this.currentValuesPanel.Controls.Add(this.temperatureNow);
            this.currentValuesPanel.Controls.Add(this.sensorStatus);
            this.currentValuesPanel.Location = new System.Drawing.Point(7, 6);
            this.currentValuesPanel.Name = "currentValuesPanel";
            this.currentValuesPanel.Size = new System.Drawing.Size(79, 251);
            this.currentValuesPanel.TabIndex = 1;
            // 
            // rawValues
            // 
            this.rawValues.AutoSize = true;
            this.rawValues.Location = new System.Drawing.Point(3, 185);
            this.rawValues.Name = "rawValues";
            this.rawValues.Size = new System.Drawing.Size(76, 17);
            this.rawValues.TabIndex = 7;
            this.rawValues.Text = "Raw values";
            this.rawValues.UseVisualStyleBackColor = true;
            this.rawValues.CheckedChanged += new System.EventHandler(this.RawValuesChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 209);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Y Scale";
            // 
            // yScale
            // 
            this.yScale.BackColor = System.Drawing.SystemColors.Window;
            this.yScale.ForeColor = System.Drawing.SystemColors.WindowText;
            this.yScale.FormattingEnabled = true;
            this.yScale.Items.AddRange(new object[] {
            "-5°C to 40°C",
            "-20°C to 60°C",
            "-60°C to 120°C"});
            this.yScale.Location = new System.Drawing.Point(3, 225);
            this.yScale.Name = "yScale";
            this.yScale.Size = new System.Drawing.Size(71, 21);
            this.yScale.TabIndex = 3;
            this.yScale.Text = "-5°C to 40°C";
            this.yScale.SelectedIndexChanged += new System.EventHandler(this.YScaleChanged);
            // 
            // temperatureLabel
            // 
            this.temperatureLabel.Location = new System.Drawing.Point(3, 8);
            this.temperatureLabel.Name = "temperatureLabel";
            this.temperatureLabel.Size = new System.Drawing.Size(71, 20);
            this.temperatureLabel.TabIndex = 0;
            this.temperatureLabel.Text = "PT100";
            // 
            // temperatureNow
            // 
            this.temperatureNow.Location = new System.Drawing.Point(3, 30);
            this.temperatureNow.Name = "temperatureNow";
            this.temperatureNow.Size = new System.Drawing.Size(71, 40);
            this.temperatureNow.TabIndex = 1;
            this.temperatureNow.Text = "n/a";
            // 
            // sensorStatus
            // 
            this.sensorStatus.Location = new System.Drawing.Point(3, 82);
            this.sensorStatus.Name = "sensorStatus";
            this.sensorStatus.Size = new System.Drawing.Size(71, 79);
            this.sensorStatus.TabIndex = 2;
            this.sensorStatus.Text = "Waiting for measurement";
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(15, 10);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(110, 20);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "PT100 Sensor";
            // 
            // sensorType
            // 
            this.sensorType.BackColor = System.Drawing.SystemColors.Window;
            this.sensorType.ForeColor = System.Drawing.SystemColors.WindowText;
            this.sensorType.FormattingEnabled = true;
            this.sensorType.Items.AddRange(new object[] {
            "PT100 (2-wire)",
            "PT100 (3-wire)",
            "PT100 (4-wire)"});
            this.sensorType.Location = new System.Drawing.Point(108, 18);
            this.sensorType.Name = "sensorType";
            this.sensorType.Size = new System.Drawing.Size(95, 21);
            this.sensorType.TabIndex = 1;
            this.sensorType.SelectedIndexChanged += new System.EventHandler(this.OnConfigurationChanged);
            // 
            // samplingRate
            // 
            this.samplingRate.Location = new System.Drawing.Point(108, 56);
            this.samplingRate.Name = "samplingRate";
            this.samplingRate.Size = new System.Drawing.Size(57, 20);
            this.samplingRate.TabIndex = 2;
            this.samplingRate.Text = "1.00";
            this.samplingRate.TextChanged += new System.EventHandler(this.OnConfigurationChanged);
            this.samplingRate.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // sensorTypeLabel
            // 
            this.sensorTypeLabel.AutoSize = true;
            this.sensorTypeLabel.Location = new System.Drawing.Point(21, 21);
            this.sensorTypeLabel.Name = "sensorTypeLabel";
            this.sensorTypeLabel.Size = new System.Drawing.Size(67, 13);
            this.sensorTypeLabel.TabIndex = 5;
            this.sensorTypeLabel.Text = "Sensor Type";
            // 
            // samplingRateLabel
            // 
            this.samplingRateLabel.AutoSize = true;
            this.samplingRateLabel.Location = new System.Drawing.Point(21, 59);
            this.samplingRateLabel.Name = "samplingRateLabel";
            this.samplingRateLabel.Size = new System.Drawing.Size(76, 13);
            this.samplingRateLabel.TabIndex = 6;
            this.samplingRateLabel.Text = "Sampling Rate";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(19, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(419, 289);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.ChartSelectionChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.PT100_store_format);
            this.tabPage1.Controls.Add(this.label11);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.samplingrateevery);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.sensorType);
            this.tabPage1.Controls.Add(this.sensorTypeLabel);
            this.tabPage1.Controls.Add(this.samplingRate);
            this.tabPage1.Controls.Add(this.samplingRateLabel);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(411, 263);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Settings";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(275, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Every x seconds";
            // 
            // samplingrateevery
            // 
            this.samplingrateevery.Location = new System.Drawing.Point(212, 56);
            this.samplingrateevery.Name = "samplingrateevery";
            this.samplingrateevery.Size = new System.Drawing.Size(57, 20);
            this.samplingrateevery.TabIndex = 11;
            this.samplingrateevery.Text = "1.00";
            this.samplingrateevery.TextChanged += new System.EventHandler(this.OnConfigurationChanged);
            this.samplingrateevery.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(171, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(20, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Hz";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.currentValuesPanel);
            this.tabPage2.Controls.Add(this.temperatureChart);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(411, 263);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Chart";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.correctionFormulaLabel);
            this.tabPage3.Controls.Add(this.offset);
            this.tabPage3.Controls.Add(this.slopeLabel);
            this.tabPage3.Controls.Add(this.slope);
            this.tabPage3.Controls.Add(this.offsetLabel);
            this.tabPage3.Controls.Add(this.storeCalibration);
            this.tabPage3.Controls.Add(this.calibrationStatus);
            this.tabPage3.Controls.Add(this.resistanceNowLabel);
            this.tabPage3.Controls.Add(this.resistanceNow);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(411, 263);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Calibration";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // offset
            // 
            this.offset.Location = new System.Drawing.Point(131, 17);
            this.offset.Name = "offset";
            this.offset.Size = new System.Drawing.Size(95, 20);
            this.offset.TabIndex = 9;
            this.offset.Text = "0.0000";
            this.offset.TextChanged += new System.EventHandler(this.OnConfigurationChanged);
            this.offset.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // slopeLabel
            // 
            this.slopeLabel.AutoSize = true;
            this.slopeLabel.Location = new System.Drawing.Point(9, 46);
            this.slopeLabel.Name = "slopeLabel";
            this.slopeLabel.Size = new System.Drawing.Size(84, 13);
            this.slopeLabel.TabIndex = 12;
            this.slopeLabel.Text = "Slope correction";
            // 
            // slope
            // 
            this.slope.Location = new System.Drawing.Point(131, 43);
            this.slope.Name = "slope";
            this.slope.Size = new System.Drawing.Size(95, 20);
            this.slope.TabIndex = 10;
            this.slope.Text = "1.000000";
            this.slope.TextChanged += new System.EventHandler(this.OnConfigurationChanged);
            this.slope.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // offsetLabel
            // 
            this.offsetLabel.AutoSize = true;
            this.offsetLabel.Location = new System.Drawing.Point(9, 20);
            this.offsetLabel.Name = "offsetLabel";
            this.offsetLabel.Size = new System.Drawing.Size(105, 13);
            this.offsetLabel.TabIndex = 11;
            this.offsetLabel.Text = "Offset correction (°C)";
            // 
            // correctionFormulaLabel
            // 
            this.correctionFormulaLabel.Location = new System.Drawing.Point(9, 71);
            this.correctionFormulaLabel.Name = "correctionFormulaLabel";
            this.correctionFormulaLabel.Size = new System.Drawing.Size(380, 26);
            this.correctionFormulaLabel.TabIndex = 13;
            this.correctionFormulaLabel.Text = "Corrected temperature = measured temperature × slope + offset";
            // 
            // storeCalibration
            // 
            this.storeCalibration.Location = new System.Drawing.Point(131, 102);
            this.storeCalibration.Name = "storeCalibration";
            this.storeCalibration.Size = new System.Drawing.Size(120, 23);
            this.storeCalibration.TabIndex = 14;
            this.storeCalibration.Text = "Store calibration";
            this.storeCalibration.UseVisualStyleBackColor = true;
            this.storeCalibration.Click += new System.EventHandler(this.StoreCalibrationClicked);
            // 
            // calibrationStatus
            // 
            this.calibrationStatus.Location = new System.Drawing.Point(9, 132);
            this.calibrationStatus.Name = "calibrationStatus";
            this.calibrationStatus.Size = new System.Drawing.Size(380, 26);
            this.calibrationStatus.TabIndex = 15;
            // 
            // resistanceNowLabel
            // 
            this.resistanceNowLabel.AutoSize = true;
            this.resistanceNowLabel.Location = new System.Drawing.Point(9, 166);
            this.resistanceNowLabel.Name = "resistanceNowLabel";
            this.resistanceNowLabel.Size = new System.Drawing.Size(80, 13);
            this.resistanceNowLabel.TabIndex = 16;
            this.resistanceNowLabel.Text = "Live resistance";
            // 
            // resistanceNow
            // 
            this.resistanceNow.Location = new System.Drawing.Point(131, 166);
            this.resistanceNow.Name = "resistanceNow";
            this.resistanceNow.Size = new System.Drawing.Size(258, 13);
            this.resistanceNow.TabIndex = 17;
            this.resistanceNow.Text = "n/a";
            // 
            // PT100_store_format
            // 
            this.PT100_store_format.AutoCompleteCustomSource.AddRange(new string[] {
            "Raw UART",
            "GPS/NMEA"});
            this.PT100_store_format.FormattingEnabled = true;
            this.PT100_store_format.Items.AddRange(new object[] {
            "OFF",
            "RAW",
            "Timestamp Ascii",
            "Lorsatec HEX"});
            this.PT100_store_format.Location = new System.Drawing.Point(108, 110);
            this.PT100_store_format.Name = "PT100_store_format";
            this.PT100_store_format.Size = new System.Drawing.Size(84, 21);
            this.PT100_store_format.TabIndex = 168;
            this.PT100_store_format.Text = "RAW";
            this.PT100_store_format.SelectedIndexChanged += new System.EventHandler(this.OnConfigurationChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label11.Location = new System.Drawing.Point(21, 113);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 167;
            this.label11.Text = "Storage Format";
            // 
            // Panel_PT100
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.titleLabel);
            this.Name = "Panel_PT100";
            this.Size = new System.Drawing.Size(455, 350);
            this.VisibleChanged += new System.EventHandler(this.ChartVisibilityChanged);
            ((System.ComponentModel.ISupportInitialize)(this.temperatureChart)).EndInit();
            this.currentValuesPanel.ResumeLayout(false);
            this.currentValuesPanel.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Caption for the Storage Format combo on the Settings tab.
        /// </summary>
        internal Label label11;
    }
}
