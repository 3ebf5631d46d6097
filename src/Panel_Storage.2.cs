/*
 * A WinForms user control with tabs for file-storage settings, USB stick details, a speed
 * benchmark and a diagnostic read test. The owner pushes data in through the public setters, and
 * the control raises start and stop events when its buttons are clicked. Four volatile flags carry
 * the shared state: whether a benchmark or diagnostic is running, whether repeat is checked, and
 * whether a stop has been asked for. The stop-pending flag is set by the button during a repeating
 * run. It is cleared again when a new run starts or when the owner calls
 * SetBenchmarkRunning(false).
 */
namespace CyteTo
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class Panel_Storage : UserControl
    {
        private const string SpeedStartRunningText = ".. testing ..";
        private const string SpeedStartWaitingText = ".. waiting for results ..";

        /// <summary>
        /// Written only by SetBenchmarkRunning; SpeedStart_Click reads it to choose between start
        /// and stop handling.
        /// </summary>
        private volatile bool _isSpeedTestRunning;
        private volatile bool _isBenchmarkRepeatEnabled;
        /// <summary>
        /// Marked volatile, like the flags around it, so a read on another thread sees the latest
        /// write.
        /// </summary>
        private volatile bool _isBenchmarkStopPending;
        private volatile bool _isMscDiagnosticRunning;
        /// <summary>
        /// Snapshots of the designer look of SpeedStart, restored by SetBenchmarkRunning(false).
        /// </summary>
        private readonly string _speedStartDefaultText;
        private readonly Color _speedStartDefaultBackColor;
        private readonly bool _speedStartDefaultUseVisualStyleBackColor;

        public event EventHandler UsbSpeedTestStartRequested;
        public event EventHandler UsbSpeedTestStopRequested;
        public event EventHandler UsbMscDiagnosticStartRequested;

        public Panel_Storage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because SpeedStart does not exist before it.
            _speedStartDefaultText = SpeedStart.Text;
            _speedStartDefaultBackColor = SpeedStart.BackColor;
            _speedStartDefaultUseVisualStyleBackColor = SpeedStart.UseVisualStyleBackColor;
            InitializeMscResultTextBox();
        }

        /// <summary>
        /// Makes the diagnostic output read-only but still selectable and copyable, with a two-item
        /// context menu.
        /// </summary>
        private void InitializeMscResultTextBox()
        {
            ResultMSC.ReadOnly = true;
            ResultMSC.ShortcutsEnabled = true;
            ResultMSC.HideSelection = false;
            ResultMSC.BackColor = SystemColors.Window;

            var contextMenu = new ContextMenuStrip();
            var copyItem = new ToolStripMenuItem("Kopieren");
            copyItem.ShortcutKeys = Keys.Control | Keys.C;
            copyItem.Click += delegate { ResultMSC.Copy(); };

            var selectAllItem = new ToolStripMenuItem("Alles markieren");
            selectAllItem.ShortcutKeys = Keys.Control | Keys.A;
            selectAllItem.Click += delegate { ResultMSC.SelectAll(); };

            contextMenu.Items.Add(copyItem);
            contextMenu.Items.Add(selectAllItem);
            // Items are re-enabled each time the menu opens, so Copy needs a selection and Select
            // All needs some text.
            contextMenu.Opening += delegate
            {
                copyItem.Enabled = ResultMSC.SelectionLength > 0;
                selectAllItem.Enabled = ResultMSC.TextLength > 0;
            };

            ResultMSC.ContextMenuStrip = contextMenu;
            // Ctrl+A is handled by hand; SuppressKeyPress keeps the key from also reaching the
            // box.
            ResultMSC.KeyDown += delegate(object sender, KeyEventArgs args)
            {
                if (args.Control && args.KeyCode == Keys.A)
                {
                    ResultMSC.SelectAll();
                    args.SuppressKeyPress = true;
                }
            };
        }

        /// <summary>
        /// Compares page identity, not title text.
        /// </summary>
        public bool IsUsbMemoryTabActive()
        {
            return ReferenceEquals(this.tabControl1.SelectedTab, this.USBmemory);
        }

        public bool IsBenchmarkRepeatEnabled()
        {
            return _isBenchmarkRepeatEnabled;
        }

        public bool IsBenchmarkStopPending()
        {
            return _isBenchmarkStopPending;
        }

        public void SetUsbStickInfo(string text)
        {
            this.USBstickinfo.Text = text ?? string.Empty;
        }

        public void SetUsbMetadata(
            string manufacturer,
            string product,
            string serialNumber,
            string vendorId,
            string productId,
            string capacityMb)
        {
            this.USBmanufacturer.Text = manufacturer ?? string.Empty;
            this.USBproduct.Text = product ?? string.Empty;
            this.USBserial.Text = serialNumber ?? string.Empty;
            this.USBvendorid.Text = vendorId ?? string.Empty;
            this.USBproductid.Text = productId ?? string.Empty;
            this.USBsize.Text = capacityMb ?? string.Empty;
        }

        /// <summary>
        /// Blanks all six metadata boxes and the info box.
        /// </summary>
        public void ClearUsbMetadata()
        {
            SetUsbMetadata(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            SetUsbStickInfo(string.Empty);
        }

        /// <summary>
        /// The owner is expected to call this with false when a run ends; that also clears any
        /// pending stop.
        /// </summary>
        public void SetBenchmarkRunning(bool running)
        {
            _isSpeedTestRunning = running;
            if (running)
            {
                // If a stop was already requested, the button keeps showing the waiting text
                // instead of the running text.
                this.SpeedStart.Text = _isBenchmarkStopPending ? SpeedStartWaitingText : SpeedStartRunningText;
                // Turned off so that the yellow BackColor is actually drawn over the visual style.
                this.SpeedStart.UseVisualStyleBackColor = false;
                this.SpeedStart.BackColor = Color.Yellow;
                return;
            }

            _isBenchmarkStopPending = false;
            this.SpeedStart.Text = _speedStartDefaultText;
            this.SpeedStart.BackColor = _speedStartDefaultBackColor;
            this.SpeedStart.UseVisualStyleBackColor = _speedStartDefaultUseVisualStyleBackColor;
        }

        public void SetBenchmarkResultText(string text)
        {
            this.BenchResult.Text = text ?? string.Empty;
        }

        /// <summary>
        /// The button stays disabled while running; the text replaces the whole output box.
        /// </summary>
        public void SetMscDiagnosticState(bool running, string text)
        {
            _isMscDiagnosticRunning = running;
            this.StartMSC.Enabled = !running;
            this.ResultMSC.Text = text ?? string.Empty;
        }

        private void StartMSC_Click(object sender, EventArgs e)
        {
            // Repeated clicks are ignored until the owner calls SetMscDiagnosticState(false, ...).
            if (_isMscDiagnosticRunning)
            {
                return;
            }

            // The state is set before the event is raised, so the handler already sees the button
            // disabled.
            SetMscDiagnosticState(
                true,
                "USB-Owner-/VFS-Dateilesetest wird gestartet." + Environment.NewLine +
                "Die Datei /usb/bac/2026032823.txt wird ohne FTP vollständig in 4096-Byte-Blöcken über Mailbox und DAST gelesen." + Environment.NewLine +
                "Beim ersten Fehler wird der Test beendet; USB-Schreibzugriffe finden während des Tests nicht statt.");
            UsbMscDiagnosticStartRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts both bars back to zero, clamped, with a neutral grey thumb.
        /// </summary>
        public void ResetBenchmarkBars()
        {
            SetColoredTrackBarValue(this.BarDelay, 0);
            SetColoredTrackBarValue(this.BarSpeed, 0);
            this.BarDelay.ThumbColor = SystemColors.ControlDark;
            this.BarSpeed.ThumbColor = SystemColors.ControlDark;
        }

        public void SetBenchmarkDelayMs(int maxDelayMs)
        {
            // Example with min 0 and max 1000: 250 ms gives ratio 0.25 and a thumb of (64,135,0).
            // Higher delays turn redder.
            int clampedValue = ClampValue(maxDelayMs, this.BarDelay.Minimum, this.BarDelay.Maximum);
            SetColoredTrackBarValue(this.BarDelay, clampedValue);
            this.BarDelay.ThumbColor = GetGreenToRedColor(clampedValue, this.BarDelay.Minimum, this.BarDelay.Maximum);
        }

        public void SetBenchmarkSpeedBitsPerSecond(double speedBitsPerSecond)
        {
            // Rounds half away from zero before clamping: 2.5 becomes 3. With min 0 and max 4,
            // that gives ratio 0.75 and (64,135,0), greener as speed rises.
            int clampedValue = ClampValue((int)Math.Round(speedBitsPerSecond, MidpointRounding.AwayFromZero), this.BarSpeed.Minimum, this.BarSpeed.Maximum);
            SetColoredTrackBarValue(this.BarSpeed, clampedValue);
            this.BarSpeed.ThumbColor = GetRedToGreenColor(clampedValue, this.BarSpeed.Minimum, this.BarSpeed.Maximum);
        }

        /// <summary>
        /// A click during a run only counts in repeat mode, and only once. It shows the waiting
        /// text and raises the stop event. A click while idle resets bars and text, then raises the
        /// start event.
        /// </summary>
        private void SpeedStart_Click(object sender, EventArgs e)
        {
            if (_isSpeedTestRunning)
            {
                if (_isBenchmarkRepeatEnabled && !_isBenchmarkStopPending)
                {
                    _isBenchmarkStopPending = true;
                    this.SpeedStart.Text = SpeedStartWaitingText;
                    OnUsbSpeedTestStopRequested(EventArgs.Empty);
                }

                return;
            }

            _isBenchmarkStopPending = false;
            SetBenchmarkRunning(true);
            ResetBenchmarkBars();
            SetBenchmarkResultText("USB Speedtest gestartet." + Environment.NewLine + "Warte auf ESP32 Antwort...");
            OnUsbSpeedTestStartRequested(EventArgs.Empty);
        }

        private void OnUsbSpeedTestStartRequested(EventArgs e)
        {
            UsbSpeedTestStartRequested?.Invoke(this, e);
        }

        private void OnUsbSpeedTestStopRequested(EventArgs e)
        {
            UsbSpeedTestStopRequested?.Invoke(this, e);
        }

        private void RepeatTest_CheckedChanged(object sender, EventArgs e)
        {
            _isBenchmarkRepeatEnabled = this.RepeatTest.Checked;
        }

        /// <summary>
        /// Clamps again so that any caller stays inside the bar's range.
        /// </summary>
        private static void SetColoredTrackBarValue(ColoredTrackBar trackBar, int value)
        {
            trackBar.Value = ClampValue(value, trackBar.Minimum, trackBar.Maximum);
        }

        private static int ClampValue(int value, int minimum, int maximum)
        {
            if (value < minimum)
            {
                return minimum;
            }

            if (value > maximum)
            {
                return maximum;
            }

            return value;
        }

        private static Color GetGreenToRedColor(int value, int minimum, int maximum)
        {
            // Guards the division below against a zero or negative span.
            if (maximum <= minimum)
            {
                return Color.LimeGreen;
            }

            double ratio = (double)(value - minimum) / (maximum - minimum);
            // Keeps the ratio in 0..1 even when the value lies outside min..max. Green tops out at
            // 180, so the colours run from dark green to pure red.
            ratio = Math.Max(0.0, Math.Min(1.0, ratio));
            int red = (int)Math.Round(255.0 * ratio);
            int green = (int)Math.Round(180.0 * (1.0 - ratio));
            return Color.FromArgb(red, green, 0);
        }

        private static Color GetRedToGreenColor(int value, int minimum, int maximum)
        {
            // Mirror of GetGreenToRedColor: red at the minimum, green at the maximum.
            if (maximum <= minimum)
            {
                return Color.LimeGreen;
            }

            double ratio = (double)(value - minimum) / (maximum - minimum);
            ratio = Math.Max(0.0, Math.Min(1.0, ratio));
            int red = (int)Math.Round(255.0 * (1.0 - ratio));
            int green = (int)Math.Round(180.0 * ratio);
            return Color.FromArgb(red, green, 0);
        }

        /// <summary>
        /// Disposes the designer component container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: four tabs, with Benchmark added before Diagnostics. BarDelay has an
        /// inverted scale, the folder name is limited to 63 characters, and the bar limits are 1000
        /// and 4.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.file1_method = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.FileStorage = new System.Windows.Forms.TabPage();
            this.label9 = new System.Windows.Forms.Label();
            this.folder_name = new System.Windows.Forms.TextBox();
            this.usb_ringbuffer = new System.Windows.Forms.CheckBox();
            this.USBmemory = new System.Windows.Forms.TabPage();
            this.USBsize = new System.Windows.Forms.TextBox();
            this.USBsizeLabel = new System.Windows.Forms.Label();
            this.USBproductid = new System.Windows.Forms.TextBox();
            this.USBstickinfo = new System.Windows.Forms.RichTextBox();
            this.USBproductIdLabel = new System.Windows.Forms.Label();
            this.USBvendorid = new System.Windows.Forms.TextBox();
            this.USBvendorIdLabel = new System.Windows.Forms.Label();
            this.USBserial = new System.Windows.Forms.TextBox();
            this.USBserialLabel = new System.Windows.Forms.Label();
            this.USBproduct = new System.Windows.Forms.TextBox();
            this.USBproductLabel = new System.Windows.Forms.Label();
            this.USBmanufacturer = new System.Windows.Forms.TextBox();
            this.USBmanufacturerLabel = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label8 = new System.Windows.Forms.Label();
            this.ResultMSC = new System.Windows.Forms.RichTextBox();
            this.StartMSC = new System.Windows.Forms.Button();
            this.Benchmark = new System.Windows.Forms.TabPage();
            this.RepeatTest = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.BarDelay = new CyteTo.ColoredTrackBar();
            this.BarSpeed = new CyteTo.ColoredTrackBar();
            this.BenchResult = new System.Windows.Forms.RichTextBox();
            this.SpeedStart = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.FileStorage.SuspendLayout();
            this.USBmemory.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.Benchmark.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 20);
            this.label1.TabIndex = 46;
            this.label1.Text = "USB Storage";
            // 
            // file1_method
            // 
            this.file1_method.FormattingEnabled = true;
            this.file1_method.Items.AddRange(new object[] {
            "Off",
            "One file",
            "New file each start",
            "New file each day",
            "New file each hour",
            "R117/R186 format"});
            this.file1_method.Location = new System.Drawing.Point(99, 14);
            this.file1_method.Name = "file1_method";
            this.file1_method.Size = new System.Drawing.Size(145, 21);
            this.file1_method.TabIndex = 47;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 48;
            this.label4.Text = "File method";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.FileStorage);
            this.tabControl1.Controls.Add(this.USBmemory);
            this.tabControl1.Controls.Add(this.Benchmark);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(14, 33);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(415, 285);
            this.tabControl1.TabIndex = 51;
            // 
            // FileStorage
            // 
            this.FileStorage.Controls.Add(this.label9);
            this.FileStorage.Controls.Add(this.folder_name);
            this.FileStorage.Controls.Add(this.usb_ringbuffer);
            this.FileStorage.Controls.Add(this.file1_method);
            this.FileStorage.Controls.Add(this.label4);
            this.FileStorage.Location = new System.Drawing.Point(4, 22);
            this.FileStorage.Name = "FileStorage";
            this.FileStorage.Padding = new System.Windows.Forms.Padding(3);
            this.FileStorage.Size = new System.Drawing.Size(407, 259);
            this.FileStorage.TabIndex = 0;
            this.FileStorage.Text = "File storage";
            this.FileStorage.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 44);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 53;
            this.label9.Text = "Folder name";
            // 
            // folder_name
            // 
            this.folder_name.Location = new System.Drawing.Point(99, 41);
            this.folder_name.MaxLength = 63;
            this.folder_name.Name = "folder_name";
            this.folder_name.Size = new System.Drawing.Size(145, 20);
            this.folder_name.TabIndex = 52;
            this.folder_name.Text = "LorsatecAP";
            // 
            // usb_ringbuffer
            // 
            this.usb_ringbuffer.AutoSize = true;
            this.usb_ringbuffer.Location = new System.Drawing.Point(99, 81);
            this.usb_ringbuffer.Name = "usb_ringbuffer";
            this.usb_ringbuffer.Size = new System.Drawing.Size(267, 17);
            this.usb_ringbuffer.TabIndex = 51;
            this.usb_ringbuffer.Text = "Ring buffer (delete old files in case of low memeory)";
            this.usb_ringbuffer.UseVisualStyleBackColor = true;
            // 
            // USBmemory
            // 
            this.USBmemory.Controls.Add(this.USBsize);
            this.USBmemory.Controls.Add(this.USBsizeLabel);
            this.USBmemory.Controls.Add(this.USBproductid);
            this.USBmemory.Controls.Add(this.USBstickinfo);
            this.USBmemory.Controls.Add(this.USBproductIdLabel);
            this.USBmemory.Controls.Add(this.USBvendorid);
            this.USBmemory.Controls.Add(this.USBvendorIdLabel);
            this.USBmemory.Controls.Add(this.USBserial);
            this.USBmemory.Controls.Add(this.USBserialLabel);
            this.USBmemory.Controls.Add(this.USBproduct);
            this.USBmemory.Controls.Add(this.USBproductLabel);
            this.USBmemory.Controls.Add(this.USBmanufacturer);
            this.USBmemory.Controls.Add(this.USBmanufacturerLabel);
            this.USBmemory.Location = new System.Drawing.Point(4, 22);
            this.USBmemory.Name = "USBmemory";
            this.USBmemory.Padding = new System.Windows.Forms.Padding(3);
            this.USBmemory.Size = new System.Drawing.Size(407, 259);
            this.USBmemory.TabIndex = 1;
            this.USBmemory.Text = "USB Memory";
            this.USBmemory.UseVisualStyleBackColor = true;
            // 
            // USBsize
            // 
            this.USBsize.Location = new System.Drawing.Point(97, 146);
            this.USBsize.Name = "USBsize";
            this.USBsize.Size = new System.Drawing.Size(150, 20);
            this.USBsize.TabIndex = 71;
            // 
            // USBsizeLabel
            // 
            this.USBsizeLabel.AutoSize = true;
            this.USBsizeLabel.Location = new System.Drawing.Point(7, 149);
            this.USBsizeLabel.Name = "USBsizeLabel";
            this.USBsizeLabel.Size = new System.Drawing.Size(65, 13);
            this.USBsizeLabel.TabIndex = 72;
            this.USBsizeLabel.Text = "Storage size";
            // 
            // USBproductid
            // 
            this.USBproductid.Location = new System.Drawing.Point(97, 120);
            this.USBproductid.Name = "USBproductid";
            this.USBproductid.Size = new System.Drawing.Size(304, 20);
            this.USBproductid.TabIndex = 69;
            // 
            // USBstickinfo
            // 
            this.USBstickinfo.Location = new System.Drawing.Point(97, 172);
            this.USBstickinfo.Name = "USBstickinfo";
            this.USBstickinfo.Size = new System.Drawing.Size(304, 81);
            this.USBstickinfo.TabIndex = 60;
            this.USBstickinfo.Text = "";
            // 
            // USBproductIdLabel
            // 
            this.USBproductIdLabel.AutoSize = true;
            this.USBproductIdLabel.Location = new System.Drawing.Point(7, 123);
            this.USBproductIdLabel.Name = "USBproductIdLabel";
            this.USBproductIdLabel.Size = new System.Drawing.Size(58, 13);
            this.USBproductIdLabel.TabIndex = 70;
            this.USBproductIdLabel.Text = "Product ID";
            // 
            // USBvendorid
            // 
            this.USBvendorid.Location = new System.Drawing.Point(97, 94);
            this.USBvendorid.Name = "USBvendorid";
            this.USBvendorid.Size = new System.Drawing.Size(304, 20);
            this.USBvendorid.TabIndex = 67;
            // 
            // USBvendorIdLabel
            // 
            this.USBvendorIdLabel.AutoSize = true;
            this.USBvendorIdLabel.Location = new System.Drawing.Point(7, 97);
            this.USBvendorIdLabel.Name = "USBvendorIdLabel";
            this.USBvendorIdLabel.Size = new System.Drawing.Size(55, 13);
            this.USBvendorIdLabel.TabIndex = 68;
            this.USBvendorIdLabel.Text = "Vendor ID";
            // 
            // USBserial
            // 
            this.USBserial.Location = new System.Drawing.Point(97, 68);
            this.USBserial.Name = "USBserial";
            this.USBserial.Size = new System.Drawing.Size(304, 20);
            this.USBserial.TabIndex = 65;
            // 
            // USBserialLabel
            // 
            this.USBserialLabel.AutoSize = true;
            this.USBserialLabel.Location = new System.Drawing.Point(7, 71);
            this.USBserialLabel.Name = "USBserialLabel";
            this.USBserialLabel.Size = new System.Drawing.Size(53, 13);
            this.USBserialLabel.TabIndex = 66;
            this.USBserialLabel.Text = "Serial No.";
            // 
            // USBproduct
            // 
            this.USBproduct.Location = new System.Drawing.Point(97, 42);
            this.USBproduct.Name = "USBproduct";
            this.USBproduct.Size = new System.Drawing.Size(304, 20);
            this.USBproduct.TabIndex = 63;
            // 
            // USBproductLabel
            // 
            this.USBproductLabel.AutoSize = true;
            this.USBproductLabel.Location = new System.Drawing.Point(7, 45);
            this.USBproductLabel.Name = "USBproductLabel";
            this.USBproductLabel.Size = new System.Drawing.Size(44, 13);
            this.USBproductLabel.TabIndex = 64;
            this.USBproductLabel.Text = "Product";
            // 
            // USBmanufacturer
            // 
            this.USBmanufacturer.Location = new System.Drawing.Point(97, 16);
            this.USBmanufacturer.Name = "USBmanufacturer";
            this.USBmanufacturer.Size = new System.Drawing.Size(304, 20);
            this.USBmanufacturer.TabIndex = 61;
            // 
            // USBmanufacturerLabel
            // 
            this.USBmanufacturerLabel.AutoSize = true;
            this.USBmanufacturerLabel.Location = new System.Drawing.Point(7, 19);
            this.USBmanufacturerLabel.Name = "USBmanufacturerLabel";
            this.USBmanufacturerLabel.Size = new System.Drawing.Size(70, 13);
            this.USBmanufacturerLabel.TabIndex = 62;
            this.USBmanufacturerLabel.Text = "Manufacturer";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.ResultMSC);
            this.tabPage1.Controls.Add(this.StartMSC);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(407, 259);
            this.tabPage1.TabIndex = 3;
            this.tabPage1.Text = "Diagnostics";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label8.Location = new System.Drawing.Point(136, 11);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(200, 13);
            this.label8.TabIndex = 52;
            this.label8.Text = "Use when asked by Lorsatec support staff";
            // 
            // ResultMSC
            // 
            this.ResultMSC.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ResultMSC.Location = new System.Drawing.Point(6, 35);
            this.ResultMSC.Name = "ResultMSC";
            this.ResultMSC.ReadOnly = true;
            this.ResultMSC.Size = new System.Drawing.Size(382, 218);
            this.ResultMSC.TabIndex = 2;
            this.ResultMSC.Text = "";
            this.ResultMSC.WordWrap = false;
            // 
            // StartMSC
            // 
            this.StartMSC.Location = new System.Drawing.Point(6, 6);
            this.StartMSC.Name = "StartMSC";
            this.StartMSC.Size = new System.Drawing.Size(124, 23);
            this.StartMSC.TabIndex = 1;
            this.StartMSC.Text = "Start diagnostics";
            this.StartMSC.UseVisualStyleBackColor = true;
            this.StartMSC.Click += new System.EventHandler(this.StartMSC_Click);
            // 
            // Benchmark
            // 
            this.Benchmark.Controls.Add(this.RepeatTest);
            this.Benchmark.Controls.Add(this.label7);
            this.Benchmark.Controls.Add(this.label6);
            this.Benchmark.Controls.Add(this.label3);
            this.Benchmark.Controls.Add(this.label2);
            this.Benchmark.Controls.Add(this.BarDelay);
            this.Benchmark.Controls.Add(this.BarSpeed);
            this.Benchmark.Controls.Add(this.BenchResult);
            this.Benchmark.Controls.Add(this.SpeedStart);
            this.Benchmark.Location = new System.Drawing.Point(4, 22);
            this.Benchmark.Name = "Benchmark";
            this.Benchmark.Size = new System.Drawing.Size(407, 259);
            this.Benchmark.TabIndex = 2;
            this.Benchmark.Text = "Benchmark";
            this.Benchmark.UseVisualStyleBackColor = true;
            // 
            // RepeatTest
            // 
            this.RepeatTest.AutoSize = true;
            this.RepeatTest.Location = new System.Drawing.Point(10, 39);
            this.RepeatTest.Name = "RepeatTest";
            this.RepeatTest.Size = new System.Drawing.Size(113, 17);
            this.RepeatTest.TabIndex = 53;
            this.RepeatTest.Text = "Repeat (cumulate)";
            this.RepeatTest.UseVisualStyleBackColor = true;
            this.RepeatTest.CheckedChanged += new System.EventHandler(this.RepeatTest_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label7.Location = new System.Drawing.Point(341, 3);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(49, 13);
            this.label7.TabIndex = 52;
            this.label7.Text = "excellent";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label6.Location = new System.Drawing.Point(192, 3);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(28, 13);
            this.label6.TabIndex = 51;
            this.label6.Text = "poor";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(149, 77);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 50;
            this.label3.Text = "Speed";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(149, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 49;
            this.label2.Text = "Delay";
            // 
            // BarDelay
            // 
            this.BarDelay.BackColor = System.Drawing.Color.Transparent;
            this.BarDelay.InvertScale = true;
            this.BarDelay.Location = new System.Drawing.Point(187, 12);
            this.BarDelay.Maximum = 1000;
            this.BarDelay.Name = "BarDelay";
            this.BarDelay.Size = new System.Drawing.Size(205, 45);
            this.BarDelay.TabIndex = 3;
            this.BarDelay.TabStop = false;
            this.BarDelay.ThumbColor = System.Drawing.SystemColors.ControlDark;
            this.BarDelay.TickColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.BarDelay.TickFrequency = 100;
            this.BarDelay.TrackColor = System.Drawing.Color.FromArgb(150, 150, 150);
            // 
            // BarSpeed
            // 
            this.BarSpeed.BackColor = System.Drawing.Color.Transparent;
            this.BarSpeed.Location = new System.Drawing.Point(187, 65);
            this.BarSpeed.Maximum = 4;
            this.BarSpeed.Name = "BarSpeed";
            this.BarSpeed.Size = new System.Drawing.Size(205, 45);
            this.BarSpeed.TabIndex = 2;
            this.BarSpeed.TabStop = false;
            this.BarSpeed.ThumbColor = System.Drawing.SystemColors.ControlDark;
            this.BarSpeed.TickColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.BarSpeed.TickFrequency = 1;
            this.BarSpeed.TrackColor = System.Drawing.Color.FromArgb(150, 150, 150);
            // 
            // BenchResult
            // 
            this.BenchResult.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BenchResult.Location = new System.Drawing.Point(10, 127);
            this.BenchResult.Name = "BenchResult";
            this.BenchResult.Size = new System.Drawing.Size(382, 118);
            this.BenchResult.TabIndex = 1;
            this.BenchResult.Text = "";
            this.BenchResult.WordWrap = false;
            // 
            // SpeedStart
            // 
            this.SpeedStart.Location = new System.Drawing.Point(10, 10);
            this.SpeedStart.Name = "SpeedStart";
            this.SpeedStart.Size = new System.Drawing.Size(124, 23);
            this.SpeedStart.TabIndex = 0;
            this.SpeedStart.Text = "Start Speedtest";
            this.SpeedStart.UseVisualStyleBackColor = true;
            this.SpeedStart.Click += new System.EventHandler(this.SpeedStart_Click);
            // 
            // Panel_Storage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label1);
            this.Name = "Panel_Storage";
            this.Size = new System.Drawing.Size(450, 339);
            this.tabControl1.ResumeLayout(false);
            this.FileStorage.ResumeLayout(false);
            this.FileStorage.PerformLayout();
            this.USBmemory.ResumeLayout(false);
            this.USBmemory.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.Benchmark.ResumeLayout(false);
            this.Benchmark.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        public Label label1;
        public ComboBox file1_method;
        public Label label4;
        private TabControl tabControl1;
        private TabPage FileStorage;
        private TabPage USBmemory;
        /// <summary>
        /// The USB detail boxes are protected internal, so code in the same assembly can reach them
        /// directly as well as through SetUsbMetadata.
        /// </summary>
        protected internal TextBox USBsize;
        private Label USBsizeLabel;
        protected internal TextBox USBproductid;
        private RichTextBox USBstickinfo;
        private Label USBproductIdLabel;
        protected internal TextBox USBvendorid;
        private Label USBvendorIdLabel;
        protected internal TextBox USBserial;
        private Label USBserialLabel;
        protected internal TextBox USBproduct;
        private Label USBproductLabel;
        protected internal TextBox USBmanufacturer;
        private Label USBmanufacturerLabel;
        private TabPage Benchmark;
        private Button SpeedStart;
        private RichTextBox BenchResult;
        private ColoredTrackBar BarSpeed;
        private ColoredTrackBar BarDelay;
        public Label label3;
        public Label label2;
        public Label label7;
        public Label label6;
        private CheckBox RepeatTest;
        public CheckBox usb_ringbuffer;
        private TabPage tabPage1;
        private RichTextBox ResultMSC;
        private Button StartMSC;
        public Label label8;
        public Label label9;
        public TextBox folder_name;
    }
}
