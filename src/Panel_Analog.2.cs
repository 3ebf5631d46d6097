/*
 * A WinForms user control that edits analog-input settings (sampling rate or period, per-channel
 * offset and slope, input connection) and plots two-channel voltage samples. Each text box is
 * parsed against limits chosen by its control name. Editing the rate or period rewrites the other
 * box as its reciprocal and raises ConfigurationChanged; TryGetConfiguration reads every value
 * back at once. AddSample and SetUnavailable may be called from any thread: they marshal to the UI
 * thread and only touch the chart tab while it is selected and the control is visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public class Panel_Analog : UserControl
    {
        /// <summary>
        /// Starts true so that text and selection changes made during construction do not run
        /// ConfigurationEdited; the constructor clears it after setting the combo box.
        /// </summary>
        bool _updating = true;
        /// <summary>
        /// True when the period box was the last of the two sampling boxes synchronized;
        /// TryGetConfiguration then derives the rate from the period.
        /// </summary>
        bool _editedSeconds;
        volatile bool _chartSelected;
        /// <summary>
        /// Timestamp of the last plotted sample; null after ResetChart, so the next sample is
        /// always plotted.
        /// </summary>
        long? _lastTimestamp;
        IContainer components;
        Label titleLabel;
        TabControl tabs;
        TabPage settingsTab;
        TabPage chartTab;
        Label samplingLabel;
        TextBox samplingRate;
        Label hzLabel;
        TextBox samplingEvery;
        Label secondsLabel;
        Label channel1Label;
        Label channel2Label;
        Label offsetLabel;
        TextBox offset1;
        TextBox offset2;
        Label slopeLabel;
        TextBox slope1;
        TextBox slope2;
        Label formulaLabel;
        Label inputLabel;
        ComboBox inputMode;
        Label currentValues;
        Chart analogChart;
        public event EventHandler ConfigurationChanged;
        public Panel_Analog()
        {
            InitializeComponent();
            inputMode.SelectedIndex = 0;
            _updating = false;
            SamplingRateHz = 1;
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsChartActive { get { return Visible && _chartSelected; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SamplingRateHz
        {
            // Returns NaN when the text does not parse or lies outside the 0.01 to 10 range.
            get { return Read(samplingRate); }
            // Calls SynchronizeRate explicitly so the period box follows even when
            // ConfigurationEdited is suppressed by _updating.
            set { samplingRate.Text = value.ToString("0.00###############", CultureInfo.CurrentCulture); SynchronizeRate(samplingRate); }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset1 { get { return Read(offset1); } set { offset1.Text = value.ToString("0.0000", CultureInfo.CurrentCulture); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Offset2 { get { return Read(offset2); } set { offset2.Text = value.ToString("0.0000", CultureInfo.CurrentCulture); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope1 { get { return Read(slope1); } set { slope1.Text = value.ToString("0.000000", CultureInfo.CurrentCulture); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Slope2 { get { return Read(slope2); } set { slope2.Text = value.ToString("0.000000", CultureInfo.CurrentCulture); } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InputMode { get { return Math.Max(0, inputMode.SelectedIndex); } set { inputMode.SelectedIndex = value == 1 ? 1 : 0; } }
        public void ResetConfiguration()
        {
            InputMode = 0;
            SamplingRateHz = 1;
            Offset1 = Offset2 = 0;
            Slope1 = Slope2 = 1;
        }
        /// <summary>
        /// Limits depend on the control's Name, so renaming a box in InitializeComponent changes
        /// its range. The rate range of 0.01 to 10 matches the period range of 100 to 0.1 seconds.
        /// </summary>
        static void Limits(TextBox box, out double minimum, out double maximum)
        {
            minimum = box.Name == "samplingRate" ? 0.01 : box.Name == "samplingEvery" ? 0.1 :
                box.Name.StartsWith("slope") ? 0.000001 : -1000;
            maximum = box.Name == "samplingRate" ? 10 : box.Name == "samplingEvery" ? 100 : 1000;
        }
        /// <summary>
        /// A second parse replaces commas with dots under the invariant culture. For example, "0,5"
        /// fails under en-US because Float styles reject group separators, then parses as 0.5.
        /// </summary>
        static bool TryRead(TextBox box, out double value)
        {
            bool valid = double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ||
                double.TryParse(box.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            double minimum, maximum; Limits(box, out minimum, out maximum);
            return valid && !double.IsNaN(value) && !double.IsInfinity(value) && value >= minimum && value <= maximum;
        }
        static double Read(TextBox box) { double value; return TryRead(box, out value) ? value : double.NaN; }
        public bool TryGetConfiguration(out double rate, out double off1, out double gain1, out double off2, out double gain2)
        {
            // The non-short-circuit & runs both reads, so seconds is definitely assigned and every
            // out value is filled even after a failure.
            bool valid = TryRead(samplingRate, out rate) & TryRead(samplingEvery, out double seconds);
            // For example, a period of 4 seconds gives a rate of 0.25 Hz.
            if (_editedSeconds) rate = 1 / seconds;
            return valid & TryRead(offset1, out off1) & TryRead(slope1, out gain1)
                & TryRead(offset2, out off2) & TryRead(slope2, out gain2);
        }
        /// <summary>
        /// Invalid input leaves the other box unchanged. _updating stops the TextChanged raised by
        /// writing the other box from recursing back here. For example, a rate of 4 writes "0.25"
        /// into the period box.
        /// </summary>
        void SynchronizeRate(TextBox edited)
        {
            if (!TryRead(edited, out double value)) return;
            _updating = true;
            try
            {
                _editedSeconds = ReferenceEquals(edited, samplingEvery);
                (_editedSeconds ? samplingRate : samplingEvery).Text = (1 / value).ToString("0.00###############", CultureInfo.CurrentCulture);
            }
            finally { _updating = false; }
        }
        void ConfigurationEdited(object sender, EventArgs e)
        {
            if (_updating) return;
            if (sender is TextBox box && (ReferenceEquals(box, samplingRate) || ReferenceEquals(box, samplingEvery))) SynchronizeRate(box);
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Cancelling keeps focus in the box until its text is in range.
        /// </summary>
        void ValidateNumber(object sender, CancelEventArgs e)
        {
            TextBox box = (TextBox)sender; double value;
            if (TryRead(box, out value)) return; e.Cancel = true;
            Limits(box, out double minimum, out double maximum);
            MessageBox.Show(this, "Please enter a number between " + minimum + " and " + maximum + ".", "Analog configuration",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            box.SelectAll();
        }
        void ChartSelectionChanged(object sender, EventArgs e) { _chartSelected = ReferenceEquals(tabs.SelectedTab, chartTab); if (IsChartActive) ResetChart(); }
        void ChartVisibilityChanged(object sender, EventArgs e) { if (IsChartActive) ResetChart(); }
        /// <summary>
        /// Assigning NaN to the axis limits returns the X axis to automatic scaling.
        /// </summary>
        void ResetChart()
        {
            _lastTimestamp = null;
            analogChart.Series["Channel 1"].Points.Clear(); analogChart.Series["Channel 2"].Points.Clear();
            analogChart.ChartAreas[0].AxisX.Minimum = double.NaN; analogChart.ChartAreas[0].AxisX.Maximum = double.NaN;
            currentValues.Text = "Waiting for measurement";
        }
        public void AddSample(DateTime receivedAt, long timestamp, double channel1, double channel2)
        {
            // Non-finite values are dropped before any marshaling to the UI thread.
            if (IsDisposed || !IsHandleCreated || double.IsNaN(channel1) || double.IsInfinity(channel1) ||
                double.IsNaN(channel2) || double.IsInfinity(channel2)) return;
            // Re-enters this method on the UI thread, where the same checks run again.
            if (InvokeRequired) { BeginInvoke(new Action(() => AddSample(receivedAt, timestamp, channel1, channel2))); return; }
            if (!IsChartActive) return;
            currentValues.Text = "CH1: " + channel1.ToString("0.0000") + " V    CH2: " + channel2.ToString("0.0000") + " V";
            // A repeated timestamp refreshes only the label, not the plot.
            if (_lastTimestamp == timestamp) return;
            _lastTimestamp = timestamp;
            foreach (Series series in analogChart.Series)
            {
                series.Points.AddXY(receivedAt.ToOADate(), series.Name == "Channel 1" ? channel1 : channel2);
                while (series.Points.Count > 960) series.Points.RemoveAt(0);
            }
            // The X range shows the last 400 points of the first series. With a single point,
            // oldest equals latest, so the window becomes one second (1/86400 of an OADate day)
            // ending at that point.
            DataPointCollection channel = analogChart.Series[0].Points;
            double latest = channel[channel.Count - 1].XValue;
            double oldest = channel[Math.Max(0, channel.Count - 400)].XValue;
            analogChart.ChartAreas[0].AxisX.Minimum = oldest < latest ? oldest : latest - TimeSpan.FromSeconds(1).TotalDays;
            analogChart.ChartAreas[0].AxisX.Maximum = latest;
            analogChart.Invalidate();
        }
        public void SetUnavailable(string reason)
        {
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired) { BeginInvoke(new Action(() => SetUnavailable(reason))); return; }
            // Shows the reason only while the chart tab is active; otherwise the call does
            // nothing.
            if (IsChartActive) currentValues.Text = reason;
        }
        protected override void Dispose(bool disposing) { if (disposing && components != null) components.Dispose(); base.Dispose(disposing); }
        /// <summary>
        /// Series names "Channel 1" and "Channel 2" and the text box names set here are looked up
        /// by string in AddSample, ResetChart and Limits.
        /// </summary>
        void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.titleLabel = new System.Windows.Forms.Label();
            this.tabs = new System.Windows.Forms.TabControl();
            this.settingsTab = new System.Windows.Forms.TabPage();
            this.samplingLabel = new System.Windows.Forms.Label();
            this.samplingRate = new System.Windows.Forms.TextBox();
            this.hzLabel = new System.Windows.Forms.Label();
            this.samplingEvery = new System.Windows.Forms.TextBox();
            this.secondsLabel = new System.Windows.Forms.Label();
            this.channel1Label = new System.Windows.Forms.Label();
            this.channel2Label = new System.Windows.Forms.Label();
            this.offsetLabel = new System.Windows.Forms.Label();
            this.offset1 = new System.Windows.Forms.TextBox();
            this.offset2 = new System.Windows.Forms.TextBox();
            this.slopeLabel = new System.Windows.Forms.Label();
            this.slope1 = new System.Windows.Forms.TextBox();
            this.slope2 = new System.Windows.Forms.TextBox();
            this.formulaLabel = new System.Windows.Forms.Label();
            this.inputMode = new System.Windows.Forms.ComboBox();
            this.inputLabel = new System.Windows.Forms.Label();
            this.chartTab = new System.Windows.Forms.TabPage();
            this.currentValues = new System.Windows.Forms.Label();
            this.analogChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.tabs.SuspendLayout();
            this.settingsTab.SuspendLayout();
            this.chartTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.analogChart)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.titleLabel.Location = new System.Drawing.Point(16, 16);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(350, 24);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "Analog inputs";
            // 
            // tabs
            // 
            this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabs.Controls.Add(this.settingsTab);
            this.tabs.Controls.Add(this.chartTab);
            this.tabs.Location = new System.Drawing.Point(16, 47);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(423, 287);
            this.tabs.TabIndex = 1;
            this.tabs.SelectedIndexChanged += new System.EventHandler(this.ChartSelectionChanged);
            // 
            // settingsTab
            // 
            this.settingsTab.Controls.Add(this.samplingLabel);
            this.settingsTab.Controls.Add(this.samplingRate);
            this.settingsTab.Controls.Add(this.hzLabel);
            this.settingsTab.Controls.Add(this.samplingEvery);
            this.settingsTab.Controls.Add(this.secondsLabel);
            this.settingsTab.Controls.Add(this.channel1Label);
            this.settingsTab.Controls.Add(this.channel2Label);
            this.settingsTab.Controls.Add(this.offsetLabel);
            this.settingsTab.Controls.Add(this.offset1);
            this.settingsTab.Controls.Add(this.offset2);
            this.settingsTab.Controls.Add(this.slopeLabel);
            this.settingsTab.Controls.Add(this.slope1);
            this.settingsTab.Controls.Add(this.slope2);
            this.settingsTab.Controls.Add(this.formulaLabel);
            this.settingsTab.Controls.Add(this.inputMode);
            this.settingsTab.Controls.Add(this.inputLabel);
            this.settingsTab.Location = new System.Drawing.Point(4, 22);
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.Size = new System.Drawing.Size(415, 261);
            this.settingsTab.TabIndex = 0;
            this.settingsTab.Text = "Settings";
            this.settingsTab.UseVisualStyleBackColor = true;
            // 
            // samplingLabel
            // 
            this.samplingLabel.Location = new System.Drawing.Point(16, 22);
            this.samplingLabel.Name = "samplingLabel";
            this.samplingLabel.Size = new System.Drawing.Size(101, 18);
            this.samplingLabel.TabIndex = 0;
            this.samplingLabel.Text = "Sampling Rate";
            // 
            // samplingRate
            // 
            this.samplingRate.Location = new System.Drawing.Point(123, 19);
            this.samplingRate.Name = "samplingRate";
            this.samplingRate.Size = new System.Drawing.Size(80, 20);
            this.samplingRate.TabIndex = 1;
            this.samplingRate.Text = "1.00";
            this.samplingRate.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.samplingRate.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // hzLabel
            // 
            this.hzLabel.Location = new System.Drawing.Point(207, 22);
            this.hzLabel.Name = "hzLabel";
            this.hzLabel.Size = new System.Drawing.Size(24, 18);
            this.hzLabel.TabIndex = 2;
            this.hzLabel.Text = "Hz";
            // 
            // samplingEvery
            // 
            this.samplingEvery.Location = new System.Drawing.Point(231, 19);
            this.samplingEvery.Name = "samplingEvery";
            this.samplingEvery.Size = new System.Drawing.Size(80, 20);
            this.samplingEvery.TabIndex = 3;
            this.samplingEvery.Text = "1.00";
            this.samplingEvery.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.samplingEvery.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // secondsLabel
            // 
            this.secondsLabel.Location = new System.Drawing.Point(315, 22);
            this.secondsLabel.Name = "secondsLabel";
            this.secondsLabel.Size = new System.Drawing.Size(91, 30);
            this.secondsLabel.TabIndex = 4;
            this.secondsLabel.Text = "Every x seconds";
            // 
            // channel1Label
            // 
            this.channel1Label.Location = new System.Drawing.Point(123, 70);
            this.channel1Label.Name = "channel1Label";
            this.channel1Label.Size = new System.Drawing.Size(95, 18);
            this.channel1Label.TabIndex = 5;
            this.channel1Label.Text = "Channel 1";
            // 
            // channel2Label
            // 
            this.channel2Label.Location = new System.Drawing.Point(221, 70);
            this.channel2Label.Name = "channel2Label";
            this.channel2Label.Size = new System.Drawing.Size(95, 18);
            this.channel2Label.TabIndex = 6;
            this.channel2Label.Text = "Channel 2";
            // 
            // offsetLabel
            // 
            this.offsetLabel.Location = new System.Drawing.Point(16, 101);
            this.offsetLabel.Name = "offsetLabel";
            this.offsetLabel.Size = new System.Drawing.Size(101, 18);
            this.offsetLabel.TabIndex = 7;
            this.offsetLabel.Text = "Offset correction (V)";
            // 
            // offset1
            // 
            this.offset1.Location = new System.Drawing.Point(123, 98);
            this.offset1.Name = "offset1";
            this.offset1.Size = new System.Drawing.Size(80, 20);
            this.offset1.TabIndex = 8;
            this.offset1.Text = "0.0000";
            this.offset1.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.offset1.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // offset2
            // 
            this.offset2.Location = new System.Drawing.Point(221, 98);
            this.offset2.Name = "offset2";
            this.offset2.Size = new System.Drawing.Size(80, 20);
            this.offset2.TabIndex = 9;
            this.offset2.Text = "0.0000";
            this.offset2.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.offset2.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // slopeLabel
            // 
            this.slopeLabel.Location = new System.Drawing.Point(16, 135);
            this.slopeLabel.Name = "slopeLabel";
            this.slopeLabel.Size = new System.Drawing.Size(89, 18);
            this.slopeLabel.TabIndex = 10;
            this.slopeLabel.Text = "Slope correction";
            // 
            // slope1
            // 
            this.slope1.Location = new System.Drawing.Point(123, 132);
            this.slope1.Name = "slope1";
            this.slope1.Size = new System.Drawing.Size(80, 20);
            this.slope1.TabIndex = 11;
            this.slope1.Text = "1.000000";
            this.slope1.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.slope1.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // slope2
            // 
            this.slope2.Location = new System.Drawing.Point(221, 132);
            this.slope2.Name = "slope2";
            this.slope2.Size = new System.Drawing.Size(80, 20);
            this.slope2.TabIndex = 12;
            this.slope2.Text = "1.000000";
            this.slope2.TextChanged += new System.EventHandler(this.ConfigurationEdited);
            this.slope2.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateNumber);
            // 
            // formulaLabel
            // 
            this.formulaLabel.Location = new System.Drawing.Point(16, 177);
            this.formulaLabel.Name = "formulaLabel";
            this.formulaLabel.Size = new System.Drawing.Size(390, 18);
            this.formulaLabel.TabIndex = 13;
            this.formulaLabel.Text = "Corrected voltage = measured voltage × slope + offset";
            // 
            // inputMode
            // 
            this.inputMode.Items.AddRange(new object[] {
            "AIN0/GND + AIN1/GND",
            "AIN0–AIN1 + AIN2–AIN3"});
            this.inputMode.Location = new System.Drawing.Point(123, 205);
            this.inputMode.Name = "inputMode";
            this.inputMode.Size = new System.Drawing.Size(255, 21);
            this.inputMode.TabIndex = 14;
            this.inputMode.SelectedIndexChanged += new System.EventHandler(this.ConfigurationEdited);
            // 
            // inputLabel
            // 
            this.inputLabel.Location = new System.Drawing.Point(16, 208);
            this.inputLabel.Name = "inputLabel";
            this.inputLabel.Size = new System.Drawing.Size(101, 20);
            this.inputLabel.TabIndex = 15;
            this.inputLabel.Text = "Input connection";
            // 
            // chartTab
            // 
            this.chartTab.Controls.Add(this.currentValues);
            this.chartTab.Controls.Add(this.analogChart);
            this.chartTab.Location = new System.Drawing.Point(4, 22);
            this.chartTab.Name = "chartTab";
            this.chartTab.Size = new System.Drawing.Size(415, 261);
            this.chartTab.TabIndex = 1;
            this.chartTab.Text = "Chart";
            this.chartTab.UseVisualStyleBackColor = true;
            // 
            // currentValues
            // 
            this.currentValues.Location = new System.Drawing.Point(8, 8);
            this.currentValues.Name = "currentValues";
            this.currentValues.Size = new System.Drawing.Size(395, 22);
            this.currentValues.TabIndex = 0;
            this.currentValues.Text = "Waiting for measurement";
            // 
            // analogChart
            // 
            chartArea1.AxisX.LabelStyle.Enabled = false;
            chartArea1.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisY.IsStartedFromZero = false;
            chartArea1.AxisY.LabelStyle.Format = "0.###";
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            chartArea1.AxisY.Title = "Voltage (V)";
            chartArea1.Name = "Voltage";
            this.analogChart.ChartAreas.Add(chartArea1);
            this.analogChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.analogChart.BorderlineColor = System.Drawing.Color.LightGray;
            this.analogChart.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            legend1.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
            legend1.Name = "Channels";
            this.analogChart.Legends.Add(legend1);
            this.analogChart.Location = new System.Drawing.Point(8, 36);
            this.analogChart.Name = "analogChart";
            series1.BorderWidth = 2;
            series1.ChartArea = "Voltage";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Color = System.Drawing.Color.RoyalBlue;
            series1.Legend = "Channels";
            series1.Name = "Channel 1";
            series2.BorderWidth = 2;
            series2.ChartArea = "Voltage";
            series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series2.Color = System.Drawing.Color.DarkOrange;
            series2.Legend = "Channels";
            series2.Name = "Channel 2";
            this.analogChart.Series.Add(series1);
            this.analogChart.Series.Add(series2);
            this.analogChart.Size = new System.Drawing.Size(395, 217);
            this.analogChart.TabIndex = 1;
            // 
            // Panel_Analog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.tabs);
            this.Name = "Panel_Analog";
            this.Size = new System.Drawing.Size(455, 350);
            this.VisibleChanged += new System.EventHandler(this.ChartVisibilityChanged);
            this.tabs.ResumeLayout(false);
            this.settingsTab.ResumeLayout(false);
            this.settingsTab.PerformLayout();
            this.chartTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.analogChart)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
