using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    partial class Panel_IMU
    {
        private System.ComponentModel.IContainer components = null;
        public Label label1;
        private TabControl tabControl1;
        private TabPage IMUmanual;
        private CalibrationNumberBox ManualOffsetX;
        private CalibrationNumberBox ManualOffsetY;
        private CalibrationNumberBox ManualOffsetZ;
        private CalibrationNumberBox ManualGainX;
        private CalibrationNumberBox ManualGainY;
        private CalibrationNumberBox ManualGainZ;
        private Button _manualRead;
        private Button _manualSave;
        private Button _manualZero;
        private Label _manualStatus;
        private Label ManualAxisHeader;
        private Label ManualOffsetHeader;
        private Label ManualGainHeader;
        private Label ManualAxisX;
        private Label ManualAxisY;
        private Label ManualAxisZ;
        private Label ManualHint;
        private TabPage IMUsettings;
        private TabPage IMUchartAcc;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        public Label label3;
        private Label label4;
        public ComboBox ImuLowPassFilter;
        public ComboBox ImuSampleRateHz;
        public ComboBox ImuAccelerationRangeG;
        public Label label2;
        private TabPage IMUcal;
        private Button StartCal;
        private Button button1;
        public Label label5;
        public Label label6;
        public Label label8;
        public Label label7;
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
        private Panel panel1;
        public ComboBox NoMotionSleep;
        private Label label10;
        private Button ClearValues;
        public Label label16;
        public Label IMUstatus;
        private RadioButton chartRawValues;
        private Label chartValueModeLabel;
        private RadioButton chartCorrectedValues;
        public ComboBox IMU_store_format;
        internal Label label11;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.IMUsettings = new System.Windows.Forms.TabPage();
            this.IMU_store_format = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.NoMotionSleep = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.ImuAccelerationRangeG = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ImuSampleRateHz = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ImuLowPassFilter = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.IMUchartAcc = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label22 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.IMUstatus = new System.Windows.Forms.Label();
            this.chartRawValues = new System.Windows.Forms.RadioButton();
            this.chartValueModeLabel = new System.Windows.Forms.Label();
            this.chartCorrectedValues = new System.Windows.Forms.RadioButton();
            this.XXnow = new System.Windows.Forms.Label();
            this.TempNow = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.ZZnow = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.YYnow = new System.Windows.Forms.Label();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.IMUcal = new System.Windows.Forms.TabPage();
            this.ClearValues = new System.Windows.Forms.Button();
            this.Zgain = new System.Windows.Forms.Label();
            this.Ygain = new System.Windows.Forms.Label();
            this.Xgain = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.Zoffset = new System.Windows.Forms.Label();
            this.Yoffset = new System.Windows.Forms.Label();
            this.Xoffset = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.znow = new System.Windows.Forms.Label();
            this.ynow = new System.Windows.Forms.Label();
            this.xnow = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.StoreCal = new System.Windows.Forms.Button();
            this.IMUorient = new System.Windows.Forms.Label();
            this.Zdown = new System.Windows.Forms.Label();
            this.Zup = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.Yup = new System.Windows.Forms.Label();
            this.Xdown = new System.Windows.Forms.Label();
            this.Xup = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.StartCal = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.IMUmanual = new System.Windows.Forms.TabPage();
            this._manualRead = new System.Windows.Forms.Button();
            this._manualSave = new System.Windows.Forms.Button();
            this._manualZero = new System.Windows.Forms.Button();
            this._manualStatus = new System.Windows.Forms.Label();
            this.ManualAxisHeader = new System.Windows.Forms.Label();
            this.ManualOffsetHeader = new System.Windows.Forms.Label();
            this.ManualGainHeader = new System.Windows.Forms.Label();
            this.ManualAxisX = new System.Windows.Forms.Label();
            this.ManualAxisY = new System.Windows.Forms.Label();
            this.ManualAxisZ = new System.Windows.Forms.Label();
            this.ManualHint = new System.Windows.Forms.Label();
            this.ManualOffsetX = new CalibrationNumberBox();
            this.ManualOffsetY = new CalibrationNumberBox();
            this.ManualOffsetZ = new CalibrationNumberBox();
            this.ManualGainX = new CalibrationNumberBox();
            this.ManualGainY = new CalibrationNumberBox();
            this.ManualGainZ = new CalibrationNumberBox();
            this.tabControl1.SuspendLayout();
            this.IMUsettings.SuspendLayout();
            this.IMUchartAcc.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
            this.IMUcal.SuspendLayout();
            this.IMUmanual.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainZ)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 20);
            this.label1.TabIndex = 140;
            this.label1.Text = "IMU Sensor";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.IMUsettings);
            this.tabControl1.Controls.Add(this.IMUchartAcc);
            this.tabControl1.Controls.Add(this.IMUcal);
            this.tabControl1.Controls.Add(this.IMUmanual);
            this.tabControl1.Location = new System.Drawing.Point(19, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(415, 285);
            this.tabControl1.TabIndex = 141;
            // 
            // IMUsettings
            // 
            this.IMUsettings.Controls.Add(this.IMU_store_format);
            this.IMUsettings.Controls.Add(this.label11);
            this.IMUsettings.Controls.Add(this.NoMotionSleep);
            this.IMUsettings.Controls.Add(this.label10);
            this.IMUsettings.Controls.Add(this.ImuAccelerationRangeG);
            this.IMUsettings.Controls.Add(this.label2);
            this.IMUsettings.Controls.Add(this.ImuSampleRateHz);
            this.IMUsettings.Controls.Add(this.label4);
            this.IMUsettings.Controls.Add(this.ImuLowPassFilter);
            this.IMUsettings.Controls.Add(this.label3);
            this.IMUsettings.Location = new System.Drawing.Point(4, 22);
            this.IMUsettings.Name = "IMUsettings";
            this.IMUsettings.Padding = new System.Windows.Forms.Padding(3);
            this.IMUsettings.Size = new System.Drawing.Size(407, 259);
            this.IMUsettings.TabIndex = 0;
            this.IMUsettings.Text = "Settings";
            this.IMUsettings.UseVisualStyleBackColor = true;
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
            this.IMU_store_format.Location = new System.Drawing.Point(97, 159);
            this.IMU_store_format.Name = "IMU_store_format";
            this.IMU_store_format.Size = new System.Drawing.Size(84, 21);
            this.IMU_store_format.TabIndex = 166;
            this.IMU_store_format.Text = "RAW";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label11.Location = new System.Drawing.Point(12, 162);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 165;
            this.label11.Text = "Storage Format";
            // 
            // NoMotionSleep
            // 
            this.NoMotionSleep.FormattingEnabled = true;
            this.NoMotionSleep.Items.AddRange(new object[] {
            "OFF",
            "Parcial",
            "Full"});
            this.NoMotionSleep.Location = new System.Drawing.Point(97, 120);
            this.NoMotionSleep.Name = "NoMotionSleep";
            this.NoMotionSleep.Size = new System.Drawing.Size(70, 21);
            this.NoMotionSleep.TabIndex = 62;
            this.NoMotionSleep.Text = "OFF";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(8, 123);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(83, 13);
            this.label10.TabIndex = 61;
            this.label10.Text = "No-motion sleep";
            // 
            // ImuAccelerationRangeG
            // 
            this.ImuAccelerationRangeG.FormattingEnabled = true;
            this.ImuAccelerationRangeG.Items.AddRange(new object[] {
            "2",
            "4",
            "8",
            "16",
            "30"});
            this.ImuAccelerationRangeG.Location = new System.Drawing.Point(97, 22);
            this.ImuAccelerationRangeG.Name = "ImuAccelerationRangeG";
            this.ImuAccelerationRangeG.Size = new System.Drawing.Size(70, 21);
            this.ImuAccelerationRangeG.TabIndex = 59;
            this.ImuAccelerationRangeG.Text = "2";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Sensitivity";
            // 
            // ImuSampleRateHz
            // 
            this.ImuSampleRateHz.FormattingEnabled = true;
            this.ImuSampleRateHz.Items.AddRange(new object[] {
            "1",
            "4",
            "5",
            "10",
            "50",
            "100",
            "200",
            "500"});
            this.ImuSampleRateHz.Location = new System.Drawing.Point(97, 49);
            this.ImuSampleRateHz.Name = "ImuSampleRateHz";
            this.ImuSampleRateHz.Size = new System.Drawing.Size(70, 21);
            this.ImuSampleRateHz.TabIndex = 57;
            this.ImuSampleRateHz.Text = "5";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 81);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(78, 13);
            this.label4.TabIndex = 56;
            this.label4.Text = "Low Pass Filter";
            // 
            // ImuLowPassFilter
            // 
            this.ImuLowPassFilter.FormattingEnabled = true;
            this.ImuLowPassFilter.Items.AddRange(new object[] {
            "5",
            "10",
            "20",
            "42",
            "98",
            "188"});
            this.ImuLowPassFilter.Location = new System.Drawing.Point(97, 76);
            this.ImuLowPassFilter.Name = "ImuLowPassFilter";
            this.ImuLowPassFilter.Size = new System.Drawing.Size(70, 21);
            this.ImuLowPassFilter.TabIndex = 55;
            this.ImuLowPassFilter.Text = "5";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(76, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Sampling Rate";
            // 
            // IMUchartAcc
            // 
            this.IMUchartAcc.Controls.Add(this.panel1);
            this.IMUchartAcc.Controls.Add(this.chart1);
            this.IMUchartAcc.Location = new System.Drawing.Point(4, 22);
            this.IMUchartAcc.Name = "IMUchartAcc";
            this.IMUchartAcc.Padding = new System.Windows.Forms.Padding(3);
            this.IMUchartAcc.Size = new System.Drawing.Size(407, 259);
            this.IMUchartAcc.TabIndex = 1;
            this.IMUchartAcc.Text = "Chart Acc";
            this.IMUchartAcc.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label22);
            this.panel1.Controls.Add(this.label16);
            this.panel1.Controls.Add(this.IMUstatus);
            this.panel1.Controls.Add(this.chartRawValues);
            this.panel1.Controls.Add(this.chartValueModeLabel);
            this.panel1.Controls.Add(this.chartCorrectedValues);
            this.panel1.Controls.Add(this.XXnow);
            this.panel1.Controls.Add(this.TempNow);
            this.panel1.Controls.Add(this.label21);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Controls.Add(this.label18);
            this.panel1.Controls.Add(this.ZZnow);
            this.panel1.Controls.Add(this.label17);
            this.panel1.Controls.Add(this.YYnow);
            this.panel1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panel1.Location = new System.Drawing.Point(7, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(79, 247);
            this.panel1.TabIndex = 98;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(3, 109);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(30, 16);
            this.label16.TabIndex = 99;
            this.label16.Text = "Stat";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // IMUstatus
            // 
            this.IMUstatus.Location = new System.Drawing.Point(24, 109);
            this.IMUstatus.Name = "IMUstatus";
            this.IMUstatus.Size = new System.Drawing.Size(52, 16);
            this.IMUstatus.TabIndex = 98;
            this.IMUstatus.Text = "Sleep";
            this.IMUstatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chartRawValues
            // 
            this.chartRawValues.Location = new System.Drawing.Point(3, 164);
            this.chartRawValues.Name = "chartRawValues";
            this.chartRawValues.Size = new System.Drawing.Size(73, 20);
            this.chartRawValues.TabIndex = 100;
            this.chartRawValues.Text = "Raw";
            this.chartRawValues.UseVisualStyleBackColor = true;
            // 
            // chartValueModeLabel
            // 
            this.chartValueModeLabel.Location = new System.Drawing.Point(1, 144);
            this.chartValueModeLabel.Name = "chartValueModeLabel";
            this.chartValueModeLabel.Size = new System.Drawing.Size(73, 16);
            this.chartValueModeLabel.TabIndex = 101;
            this.chartValueModeLabel.Text = "Show ..";
            // 
            // chartCorrectedValues
            // 
            this.chartCorrectedValues.Checked = true;
            this.chartCorrectedValues.Location = new System.Drawing.Point(3, 189);
            this.chartCorrectedValues.Name = "chartCorrectedValues";
            this.chartCorrectedValues.Size = new System.Drawing.Size(73, 20);
            this.chartCorrectedValues.TabIndex = 101;
            this.chartCorrectedValues.TabStop = true;
            this.chartCorrectedValues.Text = "Corrected";
            this.chartCorrectedValues.UseVisualStyleBackColor = true;
            // 
            // XXnow
            // 
            this.XXnow.Location = new System.Drawing.Point(21, 8);
            this.XXnow.Name = "XXnow";
            this.XXnow.Size = new System.Drawing.Size(55, 16);
            this.XXnow.TabIndex = 93;
            this.XXnow.Text = "-000 mg";
            this.XXnow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TempNow
            // 
            this.TempNow.Location = new System.Drawing.Point(21, 83);
            this.TempNow.Name = "TempNow";
            this.TempNow.Size = new System.Drawing.Size(55, 16);
            this.TempNow.TabIndex = 97;
            this.TempNow.Text = "-0 °C";
            this.TempNow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(3, 8);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(20, 16);
            this.label21.TabIndex = 90;
            this.label21.Text = "X";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(3, 83);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(20, 16);
            this.label24.TabIndex = 96;
            this.label24.Text = "°C";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(3, 32);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(20, 16);
            this.label18.TabIndex = 91;
            this.label18.Text = "Y";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ZZnow
            // 
            this.ZZnow.Location = new System.Drawing.Point(21, 56);
            this.ZZnow.Name = "ZZnow";
            this.ZZnow.Size = new System.Drawing.Size(55, 16);
            this.ZZnow.TabIndex = 95;
            this.ZZnow.Text = "-000 mg";
            this.ZZnow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(3, 56);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(20, 16);
            this.label17.TabIndex = 92;
            this.label17.Text = "Z";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // YYnow
            // 
            this.YYnow.Location = new System.Drawing.Point(21, 32);
            this.YYnow.Name = "YYnow";
            this.YYnow.Size = new System.Drawing.Size(55, 16);
            this.YYnow.TabIndex = 94;
            this.YYnow.Text = "-000 mg";
            this.YYnow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chart1
            // 
            chartArea1.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this.chart1.Legends.Add(legend1);
            this.chart1.Location = new System.Drawing.Point(91, 6);
            this.chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chart1.Series.Add(series1);
            this.chart1.Size = new System.Drawing.Size(310, 247);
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
            this.IMUcal.Location = new System.Drawing.Point(4, 22);
            this.IMUcal.Name = "IMUcal";
            this.IMUcal.Padding = new System.Windows.Forms.Padding(3);
            this.IMUcal.Size = new System.Drawing.Size(407, 259);
            this.IMUcal.TabIndex = 2;
            this.IMUcal.Text = "Zero Calibration";
            this.IMUcal.UseVisualStyleBackColor = true;
            // 
            // ClearValues
            // 
            this.ClearValues.Location = new System.Drawing.Point(320, 230);
            this.ClearValues.Name = "ClearValues";
            this.ClearValues.Size = new System.Drawing.Size(75, 23);
            this.ClearValues.TabIndex = 88;
            this.ClearValues.Text = "Clear values";
            this.ClearValues.UseVisualStyleBackColor = true;
            // 
            // Zgain
            // 
            this.Zgain.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Zgain.Location = new System.Drawing.Point(340, 175);
            this.Zgain.Name = "Zgain";
            this.Zgain.Size = new System.Drawing.Size(57, 16);
            this.Zgain.TabIndex = 87;
            this.Zgain.Text = "-0.000";
            this.Zgain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Ygain
            // 
            this.Ygain.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Ygain.Location = new System.Drawing.Point(340, 151);
            this.Ygain.Name = "Ygain";
            this.Ygain.Size = new System.Drawing.Size(57, 16);
            this.Ygain.TabIndex = 86;
            this.Ygain.Text = "-0.000";
            this.Ygain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Xgain
            // 
            this.Xgain.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Xgain.Location = new System.Drawing.Point(340, 127);
            this.Xgain.Name = "Xgain";
            this.Xgain.Size = new System.Drawing.Size(57, 16);
            this.Xgain.TabIndex = 85;
            this.Xgain.Text = "-0.000";
            this.Xgain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label20
            // 
            this.label20.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label20.Location = new System.Drawing.Point(340, 105);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(57, 16);
            this.label20.TabIndex = 84;
            this.label20.Text = "Gain";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Zoffset
            // 
            this.Zoffset.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Zoffset.Location = new System.Drawing.Point(270, 175);
            this.Zoffset.Name = "Zoffset";
            this.Zoffset.Size = new System.Drawing.Size(65, 16);
            this.Zoffset.TabIndex = 83;
            this.Zoffset.Text = "-000 mg";
            this.Zoffset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Yoffset
            // 
            this.Yoffset.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Yoffset.Location = new System.Drawing.Point(270, 151);
            this.Yoffset.Name = "Yoffset";
            this.Yoffset.Size = new System.Drawing.Size(65, 16);
            this.Yoffset.TabIndex = 82;
            this.Yoffset.Text = "-000 mg";
            this.Yoffset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Xoffset
            // 
            this.Xoffset.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Xoffset.Location = new System.Drawing.Point(270, 127);
            this.Xoffset.Name = "Xoffset";
            this.Xoffset.Size = new System.Drawing.Size(65, 16);
            this.Xoffset.TabIndex = 81;
            this.Xoffset.Text = "-000 mg";
            this.Xoffset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label19
            // 
            this.label19.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label19.Location = new System.Drawing.Point(270, 105);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(65, 16);
            this.label19.TabIndex = 80;
            this.label19.Text = "Offset";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // znow
            // 
            this.znow.Location = new System.Drawing.Point(60, 175);
            this.znow.Name = "znow";
            this.znow.Size = new System.Drawing.Size(65, 16);
            this.znow.TabIndex = 79;
            this.znow.Text = "-000 mg";
            this.znow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ynow
            // 
            this.ynow.Location = new System.Drawing.Point(60, 151);
            this.ynow.Name = "ynow";
            this.ynow.Size = new System.Drawing.Size(65, 16);
            this.ynow.TabIndex = 78;
            this.ynow.Text = "-000 mg";
            this.ynow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // xnow
            // 
            this.xnow.Location = new System.Drawing.Point(60, 127);
            this.xnow.Name = "xnow";
            this.xnow.Size = new System.Drawing.Size(65, 16);
            this.xnow.TabIndex = 77;
            this.xnow.Text = "-000 mg";
            this.xnow.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 175);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(50, 16);
            this.label13.TabIndex = 76;
            this.label13.Text = "Z-Axis";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 151);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(50, 16);
            this.label14.TabIndex = 75;
            this.label14.Text = "Y-Axis";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(8, 127);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(50, 16);
            this.label15.TabIndex = 74;
            this.label15.Text = "X-Axis";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label9.Location = new System.Drawing.Point(60, 105);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 16);
            this.label9.TabIndex = 63;
            this.label9.Text = "Now";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // StoreCal
            // 
            this.StoreCal.Enabled = false;
            this.StoreCal.Location = new System.Drawing.Point(11, 230);
            this.StoreCal.Name = "StoreCal";
            this.StoreCal.Size = new System.Drawing.Size(75, 23);
            this.StoreCal.TabIndex = 73;
            this.StoreCal.Text = "Store Cal";
            this.StoreCal.UseVisualStyleBackColor = true;
            // 
            // IMUorient
            // 
            this.IMUorient.AutoSize = true;
            this.IMUorient.Location = new System.Drawing.Point(92, 72);
            this.IMUorient.Name = "IMUorient";
            this.IMUorient.Size = new System.Drawing.Size(64, 13);
            this.IMUorient.TabIndex = 72;
            this.IMUorient.Text = "Orientation: ";
            // 
            // Zdown
            // 
            this.Zdown.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Zdown.Location = new System.Drawing.Point(200, 175);
            this.Zdown.Name = "Zdown";
            this.Zdown.Size = new System.Drawing.Size(65, 16);
            this.Zdown.TabIndex = 71;
            this.Zdown.Text = "-000 mg";
            this.Zdown.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Zup
            // 
            this.Zup.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Zup.Location = new System.Drawing.Point(130, 175);
            this.Zup.Name = "Zup";
            this.Zup.Size = new System.Drawing.Size(65, 16);
            this.Zup.TabIndex = 70;
            this.Zup.Text = "-000 mg";
            this.Zup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label12
            // 
            this.label12.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label12.Location = new System.Drawing.Point(200, 151);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 16);
            this.label12.TabIndex = 69;
            this.label12.Text = "-000 mg";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Yup
            // 
            this.Yup.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Yup.Location = new System.Drawing.Point(130, 151);
            this.Yup.Name = "Yup";
            this.Yup.Size = new System.Drawing.Size(65, 16);
            this.Yup.TabIndex = 68;
            this.Yup.Text = "-000 mg";
            this.Yup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Xdown
            // 
            this.Xdown.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Xdown.Location = new System.Drawing.Point(200, 127);
            this.Xdown.Name = "Xdown";
            this.Xdown.Size = new System.Drawing.Size(65, 16);
            this.Xdown.TabIndex = 67;
            this.Xdown.Text = "-000 mg";
            this.Xdown.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Xup
            // 
            this.Xup.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Xup.Location = new System.Drawing.Point(130, 127);
            this.Xup.Name = "Xup";
            this.Xup.Size = new System.Drawing.Size(65, 16);
            this.Xup.TabIndex = 66;
            this.Xup.Text = "-000 mg";
            this.Xup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label8.Location = new System.Drawing.Point(200, 105);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 16);
            this.label8.TabIndex = 62;
            this.label8.Text = "Down";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label7.Location = new System.Drawing.Point(130, 105);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 16);
            this.label7.TabIndex = 61;
            this.label7.Text = "Up";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 33);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(283, 13);
            this.label6.TabIndex = 60;
            this.label6.Text = "2) This tool detects orientation - hit \"Start Cal\" when active";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(171, 13);
            this.label5.TabIndex = 59;
            this.label5.Text = "1) Place device on a level  surface";
            // 
            // StartCal
            // 
            this.StartCal.Enabled = false;
            this.StartCal.Location = new System.Drawing.Point(11, 67);
            this.StartCal.Name = "StartCal";
            this.StartCal.Size = new System.Drawing.Size(75, 23);
            this.StartCal.TabIndex = 1;
            this.StartCal.Text = "Start Cal";
            this.StartCal.UseVisualStyleBackColor = true;

            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(92, 230);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Start Over";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // IMUmanual
            // 
            this.IMUmanual.Controls.Add(this.ManualOffsetX);
            this.IMUmanual.Controls.Add(this.ManualOffsetY);
            this.IMUmanual.Controls.Add(this.ManualOffsetZ);
            this.IMUmanual.Controls.Add(this.ManualGainX);
            this.IMUmanual.Controls.Add(this.ManualGainY);
            this.IMUmanual.Controls.Add(this.ManualGainZ);
            this.IMUmanual.Controls.Add(this._manualRead);
            this.IMUmanual.Controls.Add(this._manualSave);
            this.IMUmanual.Controls.Add(this._manualZero);
            this.IMUmanual.Controls.Add(this._manualStatus);
            this.IMUmanual.Controls.Add(this.ManualAxisHeader);
            this.IMUmanual.Controls.Add(this.ManualOffsetHeader);
            this.IMUmanual.Controls.Add(this.ManualGainHeader);
            this.IMUmanual.Controls.Add(this.ManualAxisX);
            this.IMUmanual.Controls.Add(this.ManualAxisY);
            this.IMUmanual.Controls.Add(this.ManualAxisZ);
            this.IMUmanual.Controls.Add(this.ManualHint);
            this.IMUmanual.Location = new System.Drawing.Point(4, 22);
            this.IMUmanual.Name = "IMUmanual";
            this.IMUmanual.Padding = new System.Windows.Forms.Padding(10);
            this.IMUmanual.Size = new System.Drawing.Size(407, 259);
            this.IMUmanual.TabIndex = 3;
            this.IMUmanual.Text = "Manual Calibration";
            this.IMUmanual.UseVisualStyleBackColor = true;
            // 
            // _manualRead
            // 
            this._manualRead.Location = new System.Drawing.Point(12, 146);
            this._manualRead.Name = "_manualRead";
            this._manualRead.Size = new System.Drawing.Size(160, 25);
            this._manualRead.TabIndex = 6;
            this._manualRead.Text = "Read from logger";
            this._manualRead.UseVisualStyleBackColor = true;
            this._manualRead.Click += new System.EventHandler(this.ManualRead_Click);
            // 
            // _manualSave
            // 
            this._manualSave.Enabled = false;
            this._manualSave.Location = new System.Drawing.Point(190, 146);
            this._manualSave.Name = "_manualSave";
            this._manualSave.Size = new System.Drawing.Size(172, 25);
            this._manualSave.TabIndex = 7;
            this._manualSave.Text = "Save values";
            this._manualSave.UseVisualStyleBackColor = true;
            this._manualSave.Click += new System.EventHandler(this.ManualSave_Click);
            // 
            // _manualZero
            // 
            this._manualZero.Enabled = false;
            this._manualZero.Location = new System.Drawing.Point(12, 179);
            this._manualZero.Name = "_manualZero";
            this._manualZero.Size = new System.Drawing.Size(350, 25);
            this._manualZero.TabIndex = 8;
            this._manualZero.Text = "Zero X/Y (keep level and still)";
            this._manualZero.UseVisualStyleBackColor = true;
            this._manualZero.Click += new System.EventHandler(this.ManualZero_Click);
            // 
            // _manualStatus
            // 
            this._manualStatus.Location = new System.Drawing.Point(12, 211);
            this._manualStatus.Name = "_manualStatus";
            this._manualStatus.Size = new System.Drawing.Size(378, 36);
            this._manualStatus.TabIndex = 6;
            this._manualStatus.Text = "Read calibration from logger before editing.";
            // 
            // ManualAxisHeader
            // 
            this.ManualAxisHeader.Location = new System.Drawing.Point(12, 12);
            this.ManualAxisHeader.Name = "ManualAxisHeader";
            this.ManualAxisHeader.Size = new System.Drawing.Size(45, 18);
            this.ManualAxisHeader.TabIndex = 10;
            this.ManualAxisHeader.Text = "Axis";
            // 
            // ManualOffsetHeader
            // 
            this.ManualOffsetHeader.Location = new System.Drawing.Point(64, 12);
            this.ManualOffsetHeader.Name = "ManualOffsetHeader";
            this.ManualOffsetHeader.Size = new System.Drawing.Size(140, 18);
            this.ManualOffsetHeader.TabIndex = 10;
            this.ManualOffsetHeader.Text = "Offset [RAW]";
            // 
            // ManualGainHeader
            // 
            this.ManualGainHeader.Location = new System.Drawing.Point(222, 12);
            this.ManualGainHeader.Name = "ManualGainHeader";
            this.ManualGainHeader.Size = new System.Drawing.Size(130, 18);
            this.ManualGainHeader.TabIndex = 10;
            this.ManualGainHeader.Text = "Gain";
            // 
            // ManualAxisX
            // 
            this.ManualAxisX.Location = new System.Drawing.Point(12, 40);
            this.ManualAxisX.Name = "ManualAxisX";
            this.ManualAxisX.Size = new System.Drawing.Size(40, 18);
            this.ManualAxisX.TabIndex = 10;
            this.ManualAxisX.Text = "X";
            // 
            // ManualAxisY
            // 
            this.ManualAxisY.Location = new System.Drawing.Point(12, 68);
            this.ManualAxisY.Name = "ManualAxisY";
            this.ManualAxisY.Size = new System.Drawing.Size(40, 18);
            this.ManualAxisY.TabIndex = 10;
            this.ManualAxisY.Text = "Y";
            // 
            // ManualAxisZ
            // 
            this.ManualAxisZ.Location = new System.Drawing.Point(12, 96);
            this.ManualAxisZ.Name = "ManualAxisZ";
            this.ManualAxisZ.Size = new System.Drawing.Size(40, 18);
            this.ManualAxisZ.TabIndex = 10;
            this.ManualAxisZ.Text = "Z";
            // 
            // ManualHint
            // 
            this.ManualHint.Location = new System.Drawing.Point(12, 122);
            this.ManualHint.Name = "ManualHint";
            this.ManualHint.Size = new System.Drawing.Size(375, 18);
            this.ManualHint.TabIndex = 10;
            this.ManualHint.Text = "Offset: sensor counts. Gain: multiplier.";
            // 
            // ManualOffsetX
            // 
            this.ManualOffsetX.Enabled = false;
            this.ManualOffsetX.Location = new System.Drawing.Point(64, 36);
            this.ManualOffsetX.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.ManualOffsetX.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.ManualOffsetX.Name = "ManualOffsetX";
            this.ManualOffsetX.Size = new System.Drawing.Size(140, 20);
            this.ManualOffsetX.TabIndex = 0;
            this.ManualOffsetX.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // ManualOffsetY
            // 
            this.ManualOffsetY.Enabled = false;
            this.ManualOffsetY.Location = new System.Drawing.Point(64, 64);
            this.ManualOffsetY.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.ManualOffsetY.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.ManualOffsetY.Name = "ManualOffsetY";
            this.ManualOffsetY.Size = new System.Drawing.Size(140, 20);
            this.ManualOffsetY.TabIndex = 2;
            this.ManualOffsetY.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // ManualOffsetZ
            // 
            this.ManualOffsetZ.Enabled = false;
            this.ManualOffsetZ.Location = new System.Drawing.Point(64, 92);
            this.ManualOffsetZ.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.ManualOffsetZ.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.ManualOffsetZ.Name = "ManualOffsetZ";
            this.ManualOffsetZ.Size = new System.Drawing.Size(140, 20);
            this.ManualOffsetZ.TabIndex = 4;
            this.ManualOffsetZ.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // ManualGainX
            // 
            this.ManualGainX.DecimalPlaces = 6;
            this.ManualGainX.Enabled = false;
            this.ManualGainX.Increment = new decimal(new int[] {
            1,
            0,
            0,
            393216});
            this.ManualGainX.Location = new System.Drawing.Point(222, 36);
            this.ManualGainX.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.ManualGainX.Name = "ManualGainX";
            this.ManualGainX.Size = new System.Drawing.Size(140, 20);
            this.ManualGainX.TabIndex = 1;
            this.ManualGainX.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ManualGainX.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // ManualGainY
            // 
            this.ManualGainY.DecimalPlaces = 6;
            this.ManualGainY.Enabled = false;
            this.ManualGainY.Increment = new decimal(new int[] {
            1,
            0,
            0,
            393216});
            this.ManualGainY.Location = new System.Drawing.Point(222, 64);
            this.ManualGainY.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.ManualGainY.Name = "ManualGainY";
            this.ManualGainY.Size = new System.Drawing.Size(140, 20);
            this.ManualGainY.TabIndex = 3;
            this.ManualGainY.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ManualGainY.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // ManualGainZ
            // 
            this.ManualGainZ.DecimalPlaces = 6;
            this.ManualGainZ.Enabled = false;
            this.ManualGainZ.Increment = new decimal(new int[] {
            1,
            0,
            0,
            393216});
            this.ManualGainZ.Location = new System.Drawing.Point(222, 92);
            this.ManualGainZ.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.ManualGainZ.Name = "ManualGainZ";
            this.ManualGainZ.Size = new System.Drawing.Size(140, 20);
            this.ManualGainZ.TabIndex = 5;
            this.ManualGainZ.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.ManualGainZ.ValueChanged += new System.EventHandler(this.ManualCalibrationEdited);
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(1, 212);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(73, 16);
            this.label22.TabIndex = 102;
            this.label22.Text = ".. values";
            this.label22.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Panel_IMU
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Name = "Panel_IMU";
            this.Size = new System.Drawing.Size(450, 340);
            this.tabControl1.ResumeLayout(false);
            this.IMUsettings.ResumeLayout(false);
            this.IMUsettings.PerformLayout();
            this.IMUchartAcc.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
            this.IMUcal.ResumeLayout(false);
            this.IMUcal.PerformLayout();
            this.IMUmanual.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualOffsetZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ManualGainZ)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label22;
    }
}
