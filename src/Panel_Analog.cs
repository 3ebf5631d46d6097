/*
 * Edits and checks the settings of up to four analog channels and plots their incoming voltages.
 * All configuration lives in the text boxes and combo boxes. The public properties convert between
 * control state and numeric codes, and TryRead applies a range chosen by each box's name. User
 * edits go through ConfigurationEdited, which keeps the Hz and seconds boxes reciprocal and raises
 * ConfigurationChanged. The _updating flag silences those handlers during construction and during
 * programmatic rate updates. AddSample moves samples from any thread onto the UI thread and plots
 * them only while the chart tab is showing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public class Panel_Analog : UserControl
    {
        /// <summary>
        /// Starts true so the TextChanged and SelectedIndexChanged events fired inside
        /// InitializeComponent return early in ConfigurationEdited. SynchronizeRate also sets it
        /// briefly so that mirroring one rate box into the other does not re-enter.
        /// </summary>
        private bool _updating = true;
        /// <summary>
        /// True when the seconds box was the last rate box synchronized. TryGetConfiguration then
        /// derives the rate from seconds instead of from the Hz text.
        /// </summary>
        private bool _editedSeconds;
        /// <summary>
        /// Written by ChartSelectionChanged on the UI thread. It is volatile so that other threads
        /// reading IsChartActive see the latest value.
        /// </summary>
        private volatile bool _chartSelected;
        /// <summary>
        /// Timestamp of the last plotted sample, so a repeated timestamp is ignored. ResetChart
        /// sets it to null so that the next sample is always accepted.
        /// </summary>
        private long? _lastTimestamp;

        /// <summary>
        /// Raised for every user edit, including text that is invalid. Listeners should call
        /// TryGetConfiguration to learn whether the values are usable.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Constant 0 maps to combo index 1, "Single Ended (2x)". UpdateInputMode is called
        /// explicitly because the SelectedIndexChanged handler runs while _updating is still true.
        /// SamplingRateHz is set after _updating clears, so the seconds box is mirrored and
        /// _editedSeconds ends up false.
        /// </summary>
        public Panel_Analog()
        {
            InitializeComponent();
            InputMode = Panel_Analog.SingleEndedTwoChannelMode;
            UpdateInputMode();
            _updating = false;
            SamplingRateHz = 1.0;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsChartActive { get { return Visible && _chartSelected; } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int StorageFormat
        {
            // Combo index 1 ("Lorsatec HEX") is code 4, and anything else is 0. The setter maps 4
            // back to index 1 and every other value to index 0.
            get { return storageFormat.SelectedIndex == 1 ? 4 : 0; }
            set { storageFormat.SelectedIndex = value == 4 ? 1 : 0; }
        }



        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SamplingRateHz
        {
            get { return Read(samplingRate); }
            // Writes the value even when it is out of range, so 2.5 becomes "2.50". For 20 the
            // text becomes "20.00", SynchronizeRate leaves the seconds box alone because TryRead
            // fails, and the getter returns NaN.
            set { samplingRate.Text = value.ToString("0.00###############", System.Globalization.CultureInfo.CurrentCulture); SynchronizeRate(samplingRate); }
        }

        /// <summary>
        /// Offsets are shown with four decimals and slopes with six. Each getter returns NaN when
        /// its text fails to parse or is outside its range.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset1 { get { return Read(offset1); } set { offset1.Text = value.ToString("0.0000", System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset2 { get { return Read(offset2); } set { offset2.Text = value.ToString("0.0000", System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope1 { get { return Read(slope1); } set { slope1.Text = value.ToString("0.000000", System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope2 { get { return Read(slope2); } set { slope2.Text = value.ToString("0.000000", System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InputMode
        {
            // The combo order differs from the codes: index 0 "Differencial" is 1, index 1 "Single
            // Ended (2x)" is 0, and index 2 "Single Ended (4x)" is 2. No selection (-1) also reads
            // as 0.
            get { return inputMode.SelectedIndex == 2 ? 2 : inputMode.SelectedIndex == 0 ? 1 : 0; }
            set { inputMode.SelectedIndex = value == 2 ? 2 : value == 1 ? 0 : 1; }
        }
        internal const int SingleEndedTwoChannelMode = 0;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Gain1 { get { return gain1.SelectedIndex < 0 ? 1 : gain1.SelectedIndex; } set { gain1.SelectedIndex = value >= 0 && value <= 5 ? value : 1; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Gain2 { get { return gain2.SelectedIndex < 0 ? 1 : gain2.SelectedIndex; } set { gain2.SelectedIndex = value >= 0 && value <= 5 ? value : 1; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset3 { get { return Read(offset3); } set { offset3.Text=value.ToString("0.0000",System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope3 { get { return Read(slope3); } set { slope3.Text=value.ToString("0.000000",System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Gain3 { get { return gain3.SelectedIndex < 0 ? 1 : gain3.SelectedIndex; } set { gain3.SelectedIndex = value >= 0 && value <= 5 ? value : 1; } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset4 { get { return Read(offset4); } set { offset4.Text=value.ToString("0.0000",System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope4 { get { return Read(slope4); } set { slope4.Text=value.ToString("0.000000",System.Globalization.CultureInfo.CurrentCulture); } }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Gain4 { get { return gain4.SelectedIndex < 0 ? 1 : gain4.SelectedIndex; } set { gain4.SelectedIndex = value >= 0 && value <= 5 ? value : 1; } }

        /// <summary>
        /// Each assignment goes through a setter, so the control events run and listeners may
        /// receive ConfigurationChanged several times. The SamplingRateHz assignment also makes the
        /// Hz box the source of the rate.
        /// </summary>
        public void ResetConfiguration()
        {
            StorageFormat = 0;
            Gain1 = Gain2 = Gain3 = Gain4 = 1;
            InputMode = SingleEndedTwoChannelMode; SamplingRateHz = 1.0;
            Offset1 = Offset2 = Offset3 = Offset4 = 0.0;
            Slope1 = Slope2 = Slope3 = Slope4 = 1.0;
        }

        /// <summary>
        /// Ranges are chosen by the control's Name, so renaming a box changes its limits. The rate
        /// limits are reciprocal: 0.01 to 10 Hz matches 100 to 0.1 s.
        /// </summary>
        private static void Limits(TextBox box, out double minimum, out double maximum)
        {
            minimum = box.Name == "samplingRate" ? 0.01 : box.Name == "samplingEvery" ? 0.1 : box.Name.StartsWith("slope") ? 0.000001 : -1000;
            maximum = box.Name == "samplingRate" ? 10 : box.Name == "samplingEvery" ? 100 : 1000;
        }
        private static bool TryRead(TextBox box, out double value)
        {
            // Tries the current culture first, then turns commas into points and tries the
            // invariant culture. This lets "1,5" read as 1.5 in an en-US culture, where Float
            // style does not allow a comma.
            bool parsed = double.TryParse(box.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out value)
                || double.TryParse(box.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            double minimum, maximum;
            Limits(box, out minimum, out maximum);
            // The value must be finite and inside the limits from Limits, otherwise the entry
            // counts as invalid even if it parsed.
            return parsed && !double.IsNaN(value) && !double.IsInfinity(value) && value >= minimum && value <= maximum;
        }
        private static double Read(TextBox box)
        {
            double value; return TryRead(box, out value) ? value : double.NaN;
        }

        /// <summary>
        /// Channel 3 and 4 values are discarded, but they must still be valid for the call to
        /// return true.
        /// </summary>
        public bool TryGetConfiguration(out double rate, out double off1, out double slopeValue1, out double off2, out double slopeValue2)
        {
            return TryGetConfiguration(out rate, out off1, out slopeValue1, out off2, out slopeValue2, out _, out _, out _, out _);
        }
        public bool TryGetConfiguration(out double rate, out double off1, out double slopeValue1, out double off2, out double slopeValue2, out double off3, out double slopeValue3, out double off4, out double slopeValue4)
        {
            double seconds;
            // Uses non-short-circuit & so that every TryRead runs and every out parameter is
            // definitely assigned, even after a failure.
            var ok = TryRead(samplingRate, out rate) & TryRead(samplingEvery, out seconds);
            // Computing the rate from the seconds value avoids the rounding of the formatted Hz
            // text; for example, 4 s gives 0.25 Hz.
            if (_editedSeconds) rate = 1.0 / seconds;
            return ok & TryRead(offset1, out off1) & TryRead(slope1, out slopeValue1) & TryRead(offset2, out off2) & TryRead(slope2, out slopeValue2) & TryRead(offset3, out off3) & TryRead(slope3, out slopeValue3) & TryRead(offset4, out off4) & TryRead(slope4, out slopeValue4);
        }

        private void InputModeChanged(object sender, EventArgs e)
        {
            UpdateInputMode();
            ResetChart();
            ConfigurationEdited(sender, e);
        }

        private void UpdateInputMode()
        {
            // Differential mode (1) pairs the inputs, so the two rows are relabelled as pairs.
            // Only mode 2 shows the third and fourth rows.
            bool single = InputMode != 1, quad = InputMode == 2;
            channel1Label.Text = single ? "CH0" : "CH0/CH1";
            channel2Label.Text = single ? "CH1" : "CH2/CH3";
            // Hidden boxes are also disabled, so they cannot take focus and raise Validating.
            foreach (Control control in new Control[] { channel3Label, channel4Label, gain3, gain4, offset3, offset4, slope3, slope4 })
            { control.Visible = quad; control.Enabled = quad; }
            UpdateChartMode(InputMode, quad ? 4 : 2);
        }
        private void UpdateChartMode(int mode, int count)
        {
            // Assumes the four series created in InitializeComponent sit at indices 0 to 3 in
            // channel order.
            for (int channel = 0; channel < 4; channel++)
            {
                Series series = analogChart.Series[channel];
                series.Enabled = channel < count;
                series.LegendText = mode == 1 ? channel == 0 ? "CH0/CH1" : "CH2/CH3" : "CH" + channel;
            }
        }

        /// <summary>
        /// Does nothing while the edited box is invalid, so the other box keeps its last good
        /// value. For example, entering 4 in the seconds box writes "0.25" to the Hz box. _updating
        /// stops that write from re-entering through ConfigurationEdited.
        /// </summary>
        private void SynchronizeRate(TextBox edited)
        {
            double value;
            if (!TryRead(edited, out value)) return;
            _updating = true;
            try
            {
                _editedSeconds = edited == samplingEvery;
                TextBox destination = _editedSeconds ? samplingRate : samplingEvery;
                destination.Text = (1.0 / value).ToString("0.00###############", System.Globalization.CultureInfo.CurrentCulture);
            }
            finally { _updating = false; }
        }
        private void ConfigurationEdited(object sender, EventArgs e)
        {
            if (_updating) return;
            TextBox box = sender as TextBox;
            if (box == samplingRate || box == samplingEvery) SynchronizeRate(box);
            if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Setting Cancel keeps focus in the box until its text is a number within the limits from
        /// Limits.
        /// </summary>
        private void ValidateNumber(object sender, CancelEventArgs e)
        {
            var box = (TextBox)sender;
            double value;
            if (TryRead(box, out value)) return;
            e.Cancel = true;
            double minimum, maximum;
            Limits(box, out minimum, out maximum);
            MessageBox.Show(this, "Please enter a number between " + minimum + " and " + maximum + ".", "Analog configuration", MessageBoxButtons.OK, MessageBoxIcon.Information);
            box.SelectAll();
        }

        private void ChartSelectionChanged(object sender, EventArgs e)
        {
            _chartSelected = tabs.SelectedTab == chartTab;
            // Clearing the chart on each activation means that points from an earlier viewing are
            // never joined to new ones.
            if (IsChartActive) ResetChart();
        }
        private void ChartVisibilityChanged(object sender, EventArgs e)
        {
            if (IsChartActive) ResetChart();
        }
        private void ResetChart()
        {
            _lastTimestamp = null;
            foreach (Series series in analogChart.Series) series.Points.Clear();
            // NaN returns the X axis to automatic scaling until AddSample sets a window.
            analogChart.ChartAreas[0].AxisX.Minimum = double.NaN; analogChart.ChartAreas[0].AxisX.Maximum = double.NaN;
            currentValues.Text = "Waiting for measurement";
        }

        /// <summary>
        /// Uses the panel's current InputMode as the sample's mode.
        /// </summary>
        public void AddSample(DateTime receivedAt, long timestamp, double channel1, double channel2)
        {
            if (!IsDisposed && IsHandleCreated && InvokeRequired) { BeginInvoke(new Action(() => AddSample(receivedAt, timestamp, channel1, channel2))); return; }
            AddSample(receivedAt, timestamp, new[] { channel1, channel2 }, InputMode);
        }

        public void AddSample(DateTime receivedAt, long timestamp, double[] channels, int mode)
        {
            // Arrays that are null, not 2 or 4 long, or contain NaN or infinity are dropped
            // silently. The handle check is needed because BeginInvoke requires a created handle.
            if (IsDisposed || !IsHandleCreated || channels == null || (channels.Length != 2 && channels.Length != 4)) return;
            foreach (var channel in channels)
                if (double.IsNaN(channel) || double.IsInfinity(channel)) return;
            // Queues the call on the UI thread without waiting for it.
            if (InvokeRequired) { BeginInvoke(new Action(() => AddSample(receivedAt, timestamp, channels, mode))); return; }
            if (!IsChartActive || _lastTimestamp == timestamp) return;
            // Four series are drawn only when both the sample's mode and the panel are in mode 2.
            // For example, a 4-value array arriving while the panel is differential plots only the
            // first two values. The legend labels follow the sample's mode.
            int displayed = mode == 2 && InputMode == 2 ? channels.Length : 2;
            UpdateChartMode(mode, displayed);
            string[] labels = new string[displayed];
            for (int channel=0;channel<displayed;channel++)
                labels[channel] = analogChart.Series[channel].LegendText + ": " + channels[channel].ToString("0.0000") + " V";
            // The first two readings go on one line, and with four channels the last two go on a
            // second line.
            currentValues.Text = string.Join("    ", labels, 0, 2) + (displayed == 4 ? Environment.NewLine + string.Join("    ", labels, 2, 2) : "");
            _lastTimestamp = timestamp;
            for (int channel = 0; channel < displayed; channel++)
            {
                Series series = analogChart.Series[channel];
                // X is the receive time in OLE Automation days, and each series keeps at most 960
                // points.
                series.Points.AddXY(receivedAt.ToOADate(), channels[channel]);
                while (series.Points.Count > 960) series.Points.RemoveAt(0);
            }
            var points = analogChart.Series[0].Points;
            // The visible window covers the last 400 points of series 0, which always has at least
            // the point just added. With a single point, minimum equals maximum, so the axis spans
            // one second (1/86400 day) ending at that point.
            double maximum = points[points.Count - 1].XValue;
            double minimum = points[Math.Max(0, points.Count - 400)].XValue;
            analogChart.ChartAreas[0].AxisX.Minimum = minimum < maximum ? minimum : maximum - TimeSpan.FromSeconds(1).TotalDays;
            analogChart.ChartAreas[0].AxisX.Maximum = maximum;
            analogChart.Invalidate();
        }

        /// <summary>
        /// Shows the text only while the chart is visible. Like AddSample, it queues itself onto
        /// the UI thread.
        /// </summary>
        public void SetUnavailable(string reason)
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired) { BeginInvoke(new Action(() => SetUnavailable(reason))); return; }
            if (IsChartActive) currentValues.Text = reason;
        }

        protected override void Dispose(bool disposing) { if (disposing && components != null) components.Dispose(); base.Dispose(disposing); }

        private IContainer components;
        private Label titleLabel;
        private TabControl tabs;
        private TabPage settingsTab;
        private TabPage chartTab;
        private Label samplingLabel;
        private TextBox samplingRate;
        private Label hzLabel;
        private TextBox samplingEvery;
        private Label secondsLabel;
        private Label inputLabel;
        private ComboBox inputMode;
        private Label gainLabel;
        private Label offsetLabel;
        private Label slopeLabel;
        private Label formulaLabel;
        private Label storageFormatLabel;
        private ComboBox storageFormat;
        private Label currentValues;
        private Label channel1Label;
        private ComboBox gain1;
        private TextBox offset1;
        private TextBox slope1;
        private Label channel2Label;
        private ComboBox gain2;
        private TextBox offset2;
        private TextBox slope2;
        private Label channel3Label;
        private ComboBox gain3;
        private TextBox offset3;
        private TextBox slope3;
        private Label channel4Label;
        private ComboBox gain4;
        private TextBox offset4;
        private TextBox slope4;
        private System.Windows.Forms.DataVisualization.Charting.Chart analogChart;

        /// <summary>
        /// Every numeric box gets ConfigurationEdited on TextChanged and ValidateNumber on
        /// Validating. The control Names set here drive Limits, and the series order CH0 to CH3
        /// fixes the indices used when plotting.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.tabs = new System.Windows.Forms.TabControl();
            this.settingsTab = new System.Windows.Forms.TabPage();
            this.chartTab = new System.Windows.Forms.TabPage();
            this.samplingLabel = new System.Windows.Forms.Label();
            this.samplingRate = new System.Windows.Forms.TextBox();
            this.hzLabel = new System.Windows.Forms.Label();
            this.samplingEvery = new System.Windows.Forms.TextBox();
            this.secondsLabel = new System.Windows.Forms.Label();
            this.inputLabel = new System.Windows.Forms.Label();
            this.inputMode = new System.Windows.Forms.ComboBox();
            this.gainLabel = new System.Windows.Forms.Label();
            this.offsetLabel = new System.Windows.Forms.Label();
            this.slopeLabel = new System.Windows.Forms.Label();
            this.formulaLabel = new System.Windows.Forms.Label();
            this.storageFormatLabel = new System.Windows.Forms.Label();
            this.storageFormat = new System.Windows.Forms.ComboBox();
            this.currentValues = new System.Windows.Forms.Label();
            this.channel1Label = new System.Windows.Forms.Label();
            this.gain1 = new System.Windows.Forms.ComboBox();
            this.offset1 = new System.Windows.Forms.TextBox();
            this.slope1 = new System.Windows.Forms.TextBox();
            this.channel2Label = new System.Windows.Forms.Label();
            this.gain2 = new System.Windows.Forms.ComboBox();
            this.offset2 = new System.Windows.Forms.TextBox();
            this.slope2 = new System.Windows.Forms.TextBox();
            this.channel3Label = new System.Windows.Forms.Label();
            this.gain3 = new System.Windows.Forms.ComboBox();
            this.offset3 = new System.Windows.Forms.TextBox();
            this.slope3 = new System.Windows.Forms.TextBox();
            this.channel4Label = new System.Windows.Forms.Label();
            this.gain4 = new System.Windows.Forms.ComboBox();
            this.offset4 = new System.Windows.Forms.TextBox();
            this.slope4 = new System.Windows.Forms.TextBox();
            this.analogChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.SuspendLayout();
            this.tabs.SuspendLayout();
            this.settingsTab.SuspendLayout();
            this.chartTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.analogChart)).BeginInit();
            this.titleLabel.Name = "titleLabel"; this.titleLabel.Location = new System.Drawing.Point(16, 16); this.titleLabel.Size = new System.Drawing.Size(350, 24); this.titleLabel.Text = "Analog inputs"; this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.tabs.Name = "tabs"; this.tabs.Location = new System.Drawing.Point(16, 47); this.tabs.Size = new System.Drawing.Size(423, 287); this.tabs.TabIndex = 1; this.tabs.Anchor = System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right; this.tabs.Controls.Add(this.settingsTab); this.tabs.Controls.Add(this.chartTab); this.tabs.SelectedIndexChanged += new System.EventHandler(this.ChartSelectionChanged);
            this.settingsTab.Name = "settingsTab"; this.settingsTab.Location = new System.Drawing.Point(4, 22); this.settingsTab.Size = new System.Drawing.Size(415, 261); this.settingsTab.Text = "Settings"; this.settingsTab.Controls.Add(this.storageFormatLabel); this.settingsTab.Controls.Add(this.storageFormat);
            this.storageFormatLabel.Name = "storageFormatLabel"; this.storageFormatLabel.Text = "Storage Format"; this.storageFormatLabel.Location = new System.Drawing.Point(16, 238); this.storageFormatLabel.Size = new System.Drawing.Size(101, 18);
            this.storageFormat.Name = "storageFormat"; this.storageFormat.Location = new System.Drawing.Point(123, 235); this.storageFormat.Size = new System.Drawing.Size(120, 21); this.storageFormat.TabIndex = 15; this.storageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList; this.storageFormat.Items.AddRange(new object[] { "OFF", "Lorsatec HEX" }); this.storageFormat.SelectedIndex = 0; this.storageFormat.SelectedIndexChanged += new System.EventHandler(this.ConfigurationEdited);
            this.chartTab.Name = "chartTab"; this.chartTab.Location = new System.Drawing.Point(4, 22); this.chartTab.Size = new System.Drawing.Size(415, 261); this.chartTab.Text = "Chart";
            this.settingsTab.Controls.Add(this.inputLabel); this.settingsTab.Controls.Add(this.inputMode);
            this.settingsTab.Controls.Add(this.samplingLabel); this.settingsTab.Controls.Add(this.samplingRate); this.settingsTab.Controls.Add(this.hzLabel); this.settingsTab.Controls.Add(this.samplingEvery); this.settingsTab.Controls.Add(this.secondsLabel);
            this.settingsTab.Controls.Add(this.gainLabel); this.settingsTab.Controls.Add(this.offsetLabel); this.settingsTab.Controls.Add(this.slopeLabel); this.settingsTab.Controls.Add(this.formulaLabel);
            this.settingsTab.Controls.Add(this.channel1Label); this.settingsTab.Controls.Add(this.gain1); this.settingsTab.Controls.Add(this.offset1); this.settingsTab.Controls.Add(this.slope1);
            this.settingsTab.Controls.Add(this.channel2Label); this.settingsTab.Controls.Add(this.gain2); this.settingsTab.Controls.Add(this.offset2); this.settingsTab.Controls.Add(this.slope2);
            this.settingsTab.Controls.Add(this.channel3Label); this.settingsTab.Controls.Add(this.gain3); this.settingsTab.Controls.Add(this.offset3); this.settingsTab.Controls.Add(this.slope3);
            this.settingsTab.Controls.Add(this.channel4Label); this.settingsTab.Controls.Add(this.gain4); this.settingsTab.Controls.Add(this.offset4); this.settingsTab.Controls.Add(this.slope4);
            this.inputLabel.Name="inputLabel"; this.inputLabel.Location=new System.Drawing.Point(16,19); this.inputLabel.Size=new System.Drawing.Size(105,18); this.inputLabel.Text="Input connection";
            this.inputMode.Name="inputMode"; this.inputMode.Location=new System.Drawing.Point(123,16); this.inputMode.Size=new System.Drawing.Size(255,21); this.inputMode.TabIndex=0; this.inputMode.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList; this.inputMode.Items.AddRange(new object[]{"Differencial","Single Ended (2x)","Single Ended (4x)"}); this.inputMode.SelectedIndexChanged+=new System.EventHandler(this.InputModeChanged);
            this.samplingLabel.Name = "samplingLabel"; this.samplingLabel.Location = new System.Drawing.Point(16, 50); this.samplingLabel.Size = new System.Drawing.Size(101, 18); this.samplingLabel.Text = "Sampling Rate";
            this.samplingRate.Name = "samplingRate"; this.samplingRate.Location = new System.Drawing.Point(123, 47); this.samplingRate.Size = new System.Drawing.Size(80, 20); this.samplingRate.Text = "1.00"; this.samplingRate.TabIndex = 1;
            this.hzLabel.Name = "hzLabel"; this.hzLabel.Location = new System.Drawing.Point(207, 50); this.hzLabel.Size = new System.Drawing.Size(24, 18); this.hzLabel.Text = "Hz";
            this.samplingEvery.Name = "samplingEvery"; this.samplingEvery.Location = new System.Drawing.Point(231, 47); this.samplingEvery.Size = new System.Drawing.Size(80, 20); this.samplingEvery.Text = "1.00"; this.samplingEvery.TabIndex = 2;
            this.secondsLabel.Name = "secondsLabel"; this.secondsLabel.Location = new System.Drawing.Point(315, 50); this.secondsLabel.Size = new System.Drawing.Size(98, 18); this.secondsLabel.Text = "Every x seconds";
            this.gainLabel.Name = "gainLabel"; this.gainLabel.Location = new System.Drawing.Point(87, 79); this.gainLabel.Size = new System.Drawing.Size(116, 18); this.gainLabel.Text = "Gain / input range";
            this.offsetLabel.Name = "offsetLabel"; this.offsetLabel.Location = new System.Drawing.Point(216, 79); this.offsetLabel.Size = new System.Drawing.Size(80, 18); this.offsetLabel.Text = "Offset (V)";
            this.slopeLabel.Name = "slopeLabel"; this.slopeLabel.Location = new System.Drawing.Point(310, 79); this.slopeLabel.Size = new System.Drawing.Size(80, 18); this.slopeLabel.Text = "Slope";
            this.channel1Label.Name = "channel1Label"; this.channel1Label.Location = new System.Drawing.Point(16, 106); this.channel1Label.Size = new System.Drawing.Size(70, 18); this.channel1Label.Text = "CH0";
            this.gain1.Name = "gain1"; this.gain1.Location = new System.Drawing.Point(87, 103); this.gain1.Size = new System.Drawing.Size(116, 21); this.gain1.TabIndex = 3; this.gain1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList; this.gain1.Items.AddRange(new object[] { "2/3x (±6.144 V)", "1x (±4.096 V)", "2x (±2.048 V)", "4x (±1.024 V)", "8x (±0.512 V)", "16x (±0.256 V)" }); this.gain1.SelectedIndex = 1; this.gain1.SelectedIndexChanged += new System.EventHandler(this.ConfigurationEdited);
            this.offset1.Name = "offset1"; this.offset1.Location = new System.Drawing.Point(216, 103); this.offset1.Size = new System.Drawing.Size(80, 20); this.offset1.Text = "0.0000"; this.offset1.TabIndex = 4;
            this.slope1.Name = "slope1"; this.slope1.Location = new System.Drawing.Point(310, 103); this.slope1.Size = new System.Drawing.Size(80, 20); this.slope1.Text = "1.000000"; this.slope1.TabIndex = 5;
            this.channel2Label.Name = "channel2Label"; this.channel2Label.Location = new System.Drawing.Point(16, 136); this.channel2Label.Size = new System.Drawing.Size(70, 18); this.channel2Label.Text = "CH1";
            this.gain2.Name = "gain2"; this.gain2.Location = new System.Drawing.Point(87, 133); this.gain2.Size = new System.Drawing.Size(116, 21); this.gain2.TabIndex = 6; this.gain2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList; this.gain2.Items.AddRange(new object[] { "2/3x (±6.144 V)", "1x (±4.096 V)", "2x (±2.048 V)", "4x (±1.024 V)", "8x (±0.512 V)", "16x (±0.256 V)" }); this.gain2.SelectedIndex = 1; this.gain2.SelectedIndexChanged += new System.EventHandler(this.ConfigurationEdited);
            this.offset2.Name = "offset2"; this.offset2.Location = new System.Drawing.Point(216, 133); this.offset2.Size = new System.Drawing.Size(80, 20); this.offset2.Text = "0.0000"; this.offset2.TabIndex = 7;
            this.slope2.Name = "slope2"; this.slope2.Location = new System.Drawing.Point(310, 133); this.slope2.Size = new System.Drawing.Size(80, 20); this.slope2.Text = "1.000000"; this.slope2.TabIndex = 8;
            this.channel3Label.Name="channel3Label"; this.channel3Label.Location=new System.Drawing.Point(16,166); this.channel3Label.Size=new System.Drawing.Size(70,18); this.channel3Label.Text="CH2";
            this.gain3.Name="gain3"; this.gain3.Location=new System.Drawing.Point(87,163); this.gain3.Size=new System.Drawing.Size(116,21); this.gain3.TabIndex=9; this.gain3.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList; this.gain3.Items.AddRange(new object[]{"2/3x (±6.144 V)","1x (±4.096 V)","2x (±2.048 V)","4x (±1.024 V)","8x (±0.512 V)","16x (±0.256 V)"}); this.gain3.SelectedIndex=1; this.gain3.SelectedIndexChanged+=new System.EventHandler(this.ConfigurationEdited);
            this.offset3.Name="offset3"; this.offset3.Location=new System.Drawing.Point(216,163); this.offset3.Size=new System.Drawing.Size(80,20); this.offset3.Text="0.0000"; this.offset3.TabIndex=10;
            this.slope3.Name="slope3"; this.slope3.Location=new System.Drawing.Point(310,163); this.slope3.Size=new System.Drawing.Size(80,20); this.slope3.Text="1.000000"; this.slope3.TabIndex=11;
            this.channel4Label.Name="channel4Label"; this.channel4Label.Location=new System.Drawing.Point(16,196); this.channel4Label.Size=new System.Drawing.Size(70,18); this.channel4Label.Text="CH3";
            this.gain4.Name="gain4"; this.gain4.Location=new System.Drawing.Point(87,193); this.gain4.Size=new System.Drawing.Size(116,21); this.gain4.TabIndex=12; this.gain4.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList; this.gain4.Items.AddRange(new object[]{"2/3x (±6.144 V)","1x (±4.096 V)","2x (±2.048 V)","4x (±1.024 V)","8x (±0.512 V)","16x (±0.256 V)"}); this.gain4.SelectedIndex=1; this.gain4.SelectedIndexChanged+=new System.EventHandler(this.ConfigurationEdited);
            this.offset4.Name="offset4"; this.offset4.Location=new System.Drawing.Point(216,193); this.offset4.Size=new System.Drawing.Size(80,20); this.offset4.Text="0.0000"; this.offset4.TabIndex=13;
            this.slope4.Name="slope4"; this.slope4.Location=new System.Drawing.Point(310,193); this.slope4.Size=new System.Drawing.Size(80,20); this.slope4.Text="1.000000"; this.slope4.TabIndex=14;
            this.samplingRate.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.samplingRate.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.samplingEvery.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.samplingEvery.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.offset1.TextChanged += new System.EventHandler(this.ConfigurationEdited); this.offset1.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.slope1.TextChanged += new System.EventHandler(this.ConfigurationEdited); this.slope1.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.offset2.TextChanged += new System.EventHandler(this.ConfigurationEdited); this.offset2.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.slope2.TextChanged += new System.EventHandler(this.ConfigurationEdited); this.slope2.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.offset3.TextChanged+=new System.EventHandler(this.ConfigurationEdited); this.offset3.Validating+=new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.slope3.TextChanged+=new System.EventHandler(this.ConfigurationEdited); this.slope3.Validating+=new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.offset4.TextChanged+=new System.EventHandler(this.ConfigurationEdited); this.offset4.Validating+=new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.slope4.TextChanged+=new System.EventHandler(this.ConfigurationEdited); this.slope4.Validating+=new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            this.formulaLabel.Name = "formulaLabel"; this.formulaLabel.Location = new System.Drawing.Point(16, 217); this.formulaLabel.Size = new System.Drawing.Size(390, 18);
            this.formulaLabel.Text = "Corrected voltage = measured voltage × slope + offset";
            this.currentValues.Name = "currentValues"; this.currentValues.Location = new System.Drawing.Point(8, 8); this.currentValues.Size = new System.Drawing.Size(395, 42); this.currentValues.Text = "Waiting for measurement";
            this.analogChart.Name = "analogChart"; this.analogChart.Location = new System.Drawing.Point(8, 54); this.analogChart.Size = new System.Drawing.Size(395, 199);
            this.chartTab.Controls.Add(this.currentValues); this.chartTab.Controls.Add(this.analogChart);
            this.analogChart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            var chartArea = new System.Windows.Forms.DataVisualization.Charting.ChartArea("Voltage"); chartArea.AxisX.LabelStyle.Enabled = false; chartArea.AxisY.Title = "Voltage (V)"; chartArea.AxisY.IsStartedFromZero = false; chartArea.AxisY.LabelStyle.Format = "0.###"; chartArea.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gainsboro; chartArea.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gainsboro; this.analogChart.ChartAreas.Add(chartArea);
            var chartLegend = new System.Windows.Forms.DataVisualization.Charting.Legend("Channels"); chartLegend.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top; this.analogChart.Legends.Add(chartLegend);
            var channel1 = new System.Windows.Forms.DataVisualization.Charting.Series("CH0"); channel1.ChartArea = "Voltage"; channel1.Legend = "Channels"; channel1.ChartType = SeriesChartType.Line; channel1.Color = System.Drawing.Color.RoyalBlue; channel1.BorderWidth = 2; this.analogChart.Series.Add(channel1);
            var channel2 = new System.Windows.Forms.DataVisualization.Charting.Series("CH1"); channel2.ChartArea = "Voltage"; channel2.Legend = "Channels"; channel2.ChartType = SeriesChartType.Line; channel2.Color = System.Drawing.Color.DarkOrange; channel2.BorderWidth = 2; this.analogChart.Series.Add(channel2);
            var channel3 = new System.Windows.Forms.DataVisualization.Charting.Series("CH2"); channel3.ChartArea = "Voltage"; channel3.Legend = "Channels"; channel3.ChartType = SeriesChartType.Line; channel3.Color = System.Drawing.Color.ForestGreen; channel3.BorderWidth = 2; this.analogChart.Series.Add(channel3);
            var channel4 = new System.Windows.Forms.DataVisualization.Charting.Series("CH3"); channel4.ChartArea = "Voltage"; channel4.Legend = "Channels"; channel4.ChartType = SeriesChartType.Line; channel4.Color = System.Drawing.Color.Purple; channel4.BorderWidth = 2; this.analogChart.Series.Add(channel4);
            this.Controls.Add(this.titleLabel); this.Controls.Add(this.tabs); this.Name = "Panel_Analog"; this.Size = new System.Drawing.Size(455, 350); this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F); this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.VisibleChanged += new System.EventHandler(this.ChartVisibilityChanged);
            ((System.ComponentModel.ISupportInitialize)(this.analogChart)).EndInit(); this.chartTab.ResumeLayout(false); this.settingsTab.ResumeLayout(false); this.settingsTab.PerformLayout(); this.tabs.ResumeLayout(false); this.ResumeLayout(false);
        }

    }
}
