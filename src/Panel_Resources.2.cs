/*
 * Charts device buffer usage on one tab of a user control and reports whether that tab is showing.
 * The constructor builds the designer layout and then replaces the designer's chart series and
 * legend with a single "UsedBuffers" line. AddBufferSample may be called from any thread: it moves
 * itself onto the UI thread, appends a point, keeps the newest 120 points and rescales both axes.
 * IsInternalBufferTabActive reads a flag that the tab-change handler keeps current.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CyteTo
{
    public class Panel_Resources : UserControl
    {
        /// <summary>
        /// Volatile so that threads other than the UI thread see the latest value written by the
        /// tab-change handler.
        /// </summary>
        private volatile bool _isInternalBufferTabSelected;

        private IContainer components;
        private TabControl tabControl1;
        private TabPage USBstorage;
        private TabPage IMUchartAcc;
        private Chart chart1;
        public Label label1;
        private CheckBox TrackBuffer;
        private ContextMenuStrip contextMenuStrip1;

        public Panel_Resources()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it uses chart1 and its first chart area.
            ConfigureBufferChart();
            // Sets the flag for the initial selection, since that selection is made before the
            // handler is attached.
            UpdateSelectedTabState();
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
        }

        public void AddBufferSample(DateTime timestamp, int maxUsedBuffers, int totalBuffers)
        {
            // Samples that arrive before the chart has a handle are dropped, since BeginInvoke
            // needs one.
            if (chart1.IsDisposed || !chart1.IsHandleCreated)
                return;

            if (chart1.InvokeRequired)
            {
                // Queues a call to this method on the UI thread, where InvokeRequired is false,
                // and returns without waiting.
                chart1.BeginInvoke(new Action(() => AddBufferSample(timestamp, maxUsedBuffers, totalBuffers)));
                return;
            }

            Series usedSeries = chart1.Series["UsedBuffers"];
            usedSeries.Points.AddXY(timestamp.ToOADate(), maxUsedBuffers);

            // Removes the oldest points first, so the 121st sample pushes out the first.
            while (usedSeries.Points.Count > 120)
            {
                usedSeries.Points.RemoveAt(0);
            }

            ChartArea area = chart1.ChartAreas[0];
            area.AxisY.Minimum = 0;
            // Math.Max keeps the top above the zero minimum: a totalBuffers of 0 gives a maximum
            // of 1.
            area.AxisY.Maximum = Math.Max(totalBuffers, 1);
            area.RecalculateAxesScale();

            // With a single point, the X minimum and maximum would be equal.
            if (usedSeries.Points.Count > 1)
            {
                area.AxisX.Minimum = usedSeries.Points[0].XValue;
                area.AxisX.Maximum = usedSeries.Points[usedSeries.Points.Count - 1].XValue;
            }

            chart1.Invalidate();
            chart1.Update();
        }

        public bool IsInternalBufferTabActive()
        {
            return _isInternalBufferTabSelected;
        }

        private void ConfigureBufferChart()
        {
            ChartArea area = chart1.ChartAreas[0];
            // Removes the designer's Series1 and Legend1, so the "UsedBuffers" lookup depends on
            // this method having run.
            chart1.Series.Clear();
            chart1.Legends.Clear();
            chart1.SuppressExceptions = false;

            area.BackColor = Color.White;
            area.AxisX.LabelStyle.Enabled = false;
            area.AxisX.MajorGrid.LineColor = Color.Gainsboro;
            area.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            area.AxisY.Minimum = 0;
            area.AxisY.Maximum = 200;
            area.AxisY.Interval = 20;
            area.AxisY.MajorGrid.LineColor = Color.Gainsboro;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            area.AxisY.Title = "Max Used Buffers";

            Legend legend = new Legend("Legend1");
            // Both names must match the chart area named in InitializeComponent.
            legend.DockedToChartArea = "ChartArea1";
            legend.IsDockedInsideChartArea = true;
            chart1.Legends.Add(legend);

            Series series = new Series("UsedBuffers");
            series.ChartArea = "ChartArea1";
            series.Legend = "Legend1";
            series.ChartType = SeriesChartType.Line;
            series.BorderWidth = 2;
            series.Color = Color.Firebrick;
            series.XValueType = ChartValueType.DateTime;
            chart1.Series.Add(series);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelectedTabState();
        }

        private void UpdateSelectedTabState()
        {
            _isInternalBufferTabSelected = tabControl1.SelectedTab == IMUchartAcc;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ChartArea chartArea1 = new ChartArea();
            Legend legend1 = new Legend();
            Series series1 = new Series();
            tabControl1 = new TabControl();
            USBstorage = new TabPage();
            IMUchartAcc = new TabPage();
            TrackBuffer = new CheckBox();
            chart1 = new Chart();
            label1 = new Label();
            contextMenuStrip1 = new ContextMenuStrip(components);
            tabControl1.SuspendLayout();
            IMUchartAcc.SuspendLayout();
            ((ISupportInitialize)chart1).BeginInit();
            SuspendLayout();
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(USBstorage);
            tabControl1.Controls.Add(IMUchartAcc);
            tabControl1.Location = new Point(19, 43);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(415, 285);
            tabControl1.TabIndex = 142;
            // 
            // USBstorage
            // 
            USBstorage.Location = new Point(4, 22);
            USBstorage.Name = "USBstorage";
            USBstorage.Padding = new Padding(3);
            USBstorage.Size = new Size(407, 259);
            USBstorage.TabIndex = 0;
            USBstorage.Text = "not used";
            USBstorage.UseVisualStyleBackColor = true;
            // 
            // IMUchartAcc
            // 
            IMUchartAcc.Controls.Add(TrackBuffer);
            IMUchartAcc.Controls.Add(chart1);
            IMUchartAcc.Location = new Point(4, 22);
            IMUchartAcc.Name = "IMUchartAcc";
            IMUchartAcc.Padding = new Padding(3);
            IMUchartAcc.Size = new Size(407, 259);
            IMUchartAcc.TabIndex = 1;
            IMUchartAcc.Text = "Internal Buffer";
            IMUchartAcc.UseVisualStyleBackColor = true;
            // 
            // TrackBuffer
            // 
            TrackBuffer.AutoSize = true;
            TrackBuffer.Location = new Point(17, 13);
            TrackBuffer.Name = "TrackBuffer";
            TrackBuffer.Size = new Size(90, 17);
            TrackBuffer.TabIndex = 1;
            TrackBuffer.Text = "Track Buffers";
            TrackBuffer.UseVisualStyleBackColor = true;
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new Point(6, 45);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            chart1.Series.Add(series1);
            chart1.Size = new Size(395, 208);
            chart1.TabIndex = 0;
            chart1.Text = "BufferChart";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(15, 10);
            label1.Name = "label1";
            label1.Size = new Size(138, 20);
            label1.TabIndex = 143;
            label1.Text = "Device Resources";
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(61, 4);
            // 
            // Panel_Resources
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(label1);
            Controls.Add(tabControl1);
            Name = "Panel_Resources";
            Size = new Size(450, 340);
            tabControl1.ResumeLayout(false);
            IMUchartAcc.ResumeLayout(false);
            IMUchartAcc.PerformLayout();
            ((ISupportInitialize)chart1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
