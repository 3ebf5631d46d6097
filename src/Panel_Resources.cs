/*
 * Hosts a tab control whose "Internal Buffer" tab plots samples pushed in through AddBufferSample
 * as a line chart that keeps the most recent 120 points. Tab changes update a volatile flag, so
 * other threads can ask whether that tab is showing. The two cleanup buttons only raise events,
 * and the host does the work. The constructor must build the designer controls first, then replace
 * the designer's chart series with the "UsedBuffers" series that AddBufferSample looks up by name.
 */
using System;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_Resources : UserControl
    {
        public event EventHandler ComPortCleanupRequested;
        public event EventHandler AllSiliconLabsCleanupRequested;
        /// <summary>
        /// Written on the UI thread by UpdateSelectedTabState. Volatile because
        /// IsInternalBufferTabActive may read it from a sampling thread.
        /// </summary>
        private volatile bool _isInternalBufferTabSelected;
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Button CleanupComPortsButton;
        public System.Windows.Forms.Button CleanupAllSiliconLabsButton;
        public System.Windows.Forms.Label ComPortCleanupStatus;
        private System.Windows.Forms.Label comPortCleanupHelp;
        private System.Windows.Forms.TabPage thisAppTab;
        private System.Windows.Forms.TabControl tabControl1;

        private void CleanupComPortsClick(object sender, EventArgs e)
        {
            // Sends this panel as the sender. With no subscriber, the click does nothing.
            ComPortCleanupRequested?.Invoke(this, EventArgs.Empty);
        }

        private void CleanupAllSiliconLabsClick(object sender, EventArgs e)
        {
            AllSiliconLabsCleanupRequested?.Invoke(this, EventArgs.Empty);
        }

        public Panel_Resources()
        {
            InitializeComponent();
            ConfigureBufferChart();
            // Subscription happens after this call, so the starting state is set here. Tab 0 is
            // selected at start, so the flag begins false.
            UpdateSelectedTabState();
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
        }

        public bool IsInternalBufferTabActive()
        {
            return _isInternalBufferTabSelected;
        }

        public void AddBufferSample(DateTime timestamp, int maxUsedBuffers, int totalBuffers)
        {
            // BeginInvoke needs a window handle, so samples that arrive before the handle exists
            // or after disposal are dropped, not queued.
            if (chart1.IsDisposed || !chart1.IsHandleCreated)
            {
                return;
            }

            if (chart1.InvokeRequired)
            {
                // Posts the call asynchronously and returns. The re-entered call checks disposal
                // again on the UI thread.
                chart1.BeginInvoke(new Action(() => AddBufferSample(timestamp, maxUsedBuffers, totalBuffers)));
                return;
            }

            var series = chart1.Series["UsedBuffers"];
            // X is stored as an OLE Automation date to match the series' DateTime value type.
            series.Points.AddXY(timestamp.ToOADate(), maxUsedBuffers);

            // Drops the oldest points. For example, adding a 121st point removes point 0.
            while (series.Points.Count > 120)
            {
                series.Points.RemoveAt(0);
            }

            var area = chart1.ChartAreas[0];
            area.AxisY.Minimum = 0;
            // Overrides the initial maximum of 200 on every sample. A totalBuffers of 0 gives a
            // maximum of 1, so the axis never has a zero range.
            area.AxisY.Maximum = Math.Max(totalBuffers, 1);
            area.RecalculateAxesScale();

            // A single point would make the minimum equal the maximum, so the X window is fitted
            // only from two points up.
            if (series.Points.Count > 1)
            {
                area.AxisX.Minimum = series.Points[0].XValue;
                area.AxisX.Maximum = series.Points[series.Points.Count - 1].XValue;
            }

            // Update repaints right away instead of waiting for the message queue.
            chart1.Invalidate();
            chart1.Update();
        }

        private void ConfigureBufferChart()
        {
            var area = chart1.ChartAreas[0];
            chart1.Series.Clear();
            chart1.Legends.Clear();
            chart1.SuppressExceptions = false;
            area.BackColor = System.Drawing.Color.White;
            area.AxisX.LabelStyle.Enabled = false;
            area.AxisX.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            area.AxisX.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            area.AxisY.Minimum = 0;
            area.AxisY.Maximum = 200;
            area.AxisY.Interval = 20;
            area.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gainsboro;
            area.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            area.AxisY.Title = "Max Used Buffers";

            // "ChartArea1" is the area name given in InitializeComponent, and it is kept after
            // Series and Legends are cleared.
            var legend = new System.Windows.Forms.DataVisualization.Charting.Legend("Legend1")
            {
                DockedToChartArea = "ChartArea1",
                IsDockedInsideChartArea = true
            };
            chart1.Legends.Add(legend);

            var series = new System.Windows.Forms.DataVisualization.Charting.Series("UsedBuffers")
            {
                ChartArea = "ChartArea1",
                Legend = "Legend1",
                ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line,
                BorderWidth = 2,
                Color = System.Drawing.Color.Firebrick,
                XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.DateTime
            };
            chart1.Series.Add(series);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSelectedTabState();
        }

        private void UpdateSelectedTabState()
        {
            // True only for the tab titled "Internal Buffer".
            _isInternalBufferTabSelected = tabControl1.SelectedTab == IMUchartAcc;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes contextMenuStrip1, which is registered with this container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Panel_Resources));
            this.CleanupComPortsButton = new System.Windows.Forms.Button();
            this.CleanupAllSiliconLabsButton = new System.Windows.Forms.Button();
            this.comPortCleanupHelp = new System.Windows.Forms.Label();
            this.ComPortCleanupStatus = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.USBstorage = new System.Windows.Forms.TabPage();
            this.IMUchartAcc = new System.Windows.Forms.TabPage();
            this.TrackBuffer = new System.Windows.Forms.CheckBox();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.thisAppTab = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tabControl1.SuspendLayout();
            this.IMUchartAcc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.thisAppTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.USBstorage);
            this.tabControl1.Controls.Add(this.IMUchartAcc);
            this.tabControl1.Controls.Add(this.thisAppTab);
            this.tabControl1.Location = new System.Drawing.Point(19, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(415, 285);
            this.tabControl1.TabIndex = 142;
            // 
            // USBstorage
            // 
            this.USBstorage.Location = new System.Drawing.Point(4, 22);
            this.USBstorage.Name = "USBstorage";
            this.USBstorage.Padding = new System.Windows.Forms.Padding(3);
            this.USBstorage.Size = new System.Drawing.Size(407, 259);
            this.USBstorage.TabIndex = 0;
            this.USBstorage.Text = "not used";
            this.USBstorage.UseVisualStyleBackColor = true;
            // 
            // IMUchartAcc
            // 
            this.IMUchartAcc.Controls.Add(this.TrackBuffer);
            this.IMUchartAcc.Controls.Add(this.chart1);
            this.IMUchartAcc.Location = new System.Drawing.Point(4, 22);
            this.IMUchartAcc.Name = "IMUchartAcc";
            this.IMUchartAcc.Padding = new System.Windows.Forms.Padding(3);
            this.IMUchartAcc.Size = new System.Drawing.Size(407, 259);
            this.IMUchartAcc.TabIndex = 1;
            this.IMUchartAcc.Text = "Internal Buffer";
            this.IMUchartAcc.UseVisualStyleBackColor = true;
            // 
            // TrackBuffer
            // 
            this.TrackBuffer.AutoSize = true;
            this.TrackBuffer.Location = new System.Drawing.Point(17, 13);
            this.TrackBuffer.Name = "TrackBuffer";
            this.TrackBuffer.Size = new System.Drawing.Size(90, 17);
            this.TrackBuffer.TabIndex = 1;
            this.TrackBuffer.Text = "Track Buffers";
            this.TrackBuffer.UseVisualStyleBackColor = true;
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new System.Drawing.Point(6, 45);
            this.chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chart1.Series.Add(series1);
            this.chart1.Size = new System.Drawing.Size(395, 208);
            this.chart1.TabIndex = 0;
            this.chart1.Text = "BufferChart";
            // 
            // thisAppTab
            // 
            this.thisAppTab.Controls.Add(this.CleanupComPortsButton);
            this.thisAppTab.Controls.Add(this.CleanupAllSiliconLabsButton);
            this.thisAppTab.Controls.Add(this.comPortCleanupHelp);
            this.thisAppTab.Controls.Add(this.ComPortCleanupStatus);
            this.thisAppTab.Location = new System.Drawing.Point(4, 22);
            this.thisAppTab.Name = "thisAppTab";
            this.thisAppTab.Padding = new System.Windows.Forms.Padding(3);
            this.thisAppTab.Size = new System.Drawing.Size(407, 259);
            this.thisAppTab.TabIndex = 2;
            this.thisAppTab.Text = "This App";
            this.thisAppTab.UseVisualStyleBackColor = true;
            // 
            // CleanupComPortsButton
            // 
            this.CleanupComPortsButton.Location = new System.Drawing.Point(16, 16);
            this.CleanupComPortsButton.Name = "CleanupComPortsButton";
            this.CleanupComPortsButton.Size = new System.Drawing.Size(206, 48);
            this.CleanupComPortsButton.TabIndex = 24;
            this.CleanupComPortsButton.Text = "Clean up COM ports ...";
            this.CleanupComPortsButton.UseVisualStyleBackColor = true;
            this.CleanupComPortsButton.Click += new System.EventHandler(this.CleanupComPortsClick);
            // 
            // CleanupAllSiliconLabsButton
            // 
            this.CleanupAllSiliconLabsButton.Location = new System.Drawing.Point(16, 70);
            this.CleanupAllSiliconLabsButton.Name = "CleanupAllSiliconLabsButton";
            this.CleanupAllSiliconLabsButton.Size = new System.Drawing.Size(206, 45);
            this.CleanupAllSiliconLabsButton.TabIndex = 25;
            this.CleanupAllSiliconLabsButton.Text = "Clean up all disconnected Silicon Labs ports ...";
            this.CleanupAllSiliconLabsButton.UseVisualStyleBackColor = true;
            this.CleanupAllSiliconLabsButton.Click += new System.EventHandler(this.CleanupAllSiliconLabsClick);
            // 
            // comPortCleanupHelp
            // 
            this.comPortCleanupHelp.Location = new System.Drawing.Point(16, 123);
            this.comPortCleanupHelp.Name = "comPortCleanupHelp";
            this.comPortCleanupHelp.Size = new System.Drawing.Size(375, 60);
            this.comPortCleanupHelp.TabIndex = 26;
            this.comPortCleanupHelp.Text = resources.GetString("comPortCleanupHelp.Text");
            // 
            // ComPortCleanupStatus
            // 
            this.ComPortCleanupStatus.Location = new System.Drawing.Point(16, 184);
            this.ComPortCleanupStatus.Name = "ComPortCleanupStatus";
            this.ComPortCleanupStatus.Size = new System.Drawing.Size(375, 60);
            this.ComPortCleanupStatus.TabIndex = 27;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(138, 20);
            this.label1.TabIndex = 143;
            this.label1.Text = "Device Resources";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // Panel_Resources
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tabControl1);
            this.Name = "Panel_Resources";
            this.Size = new System.Drawing.Size(450, 340);
            this.tabControl1.ResumeLayout(false);
            this.IMUchartAcc.ResumeLayout(false);
            this.IMUchartAcc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.thisAppTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TabPage USBstorage;
        private System.Windows.Forms.TabPage IMUchartAcc;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox TrackBuffer;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    }
}
