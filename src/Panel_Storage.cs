/*
 * A user control that holds the storage settings, a read-only view of the USB stick's identity and
 * capacity, a speed benchmark and a read-back diagnostic. Users start work with the buttons, which
 * raise events; the code that handles those events pushes results back through the public setters.
 * The benchmark keeps its state in three volatile flags: running, repeat and stop-pending. Those
 * flags decide what a click on the start button does and which caption it shows. The diagnostic
 * uses its own running flag and turns its button off until the host reports that the run has
 * ended.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_Storage : UserControl
    {
        private const string SpeedStartRunningText = ".. testing ..";
        private const string SpeedStartWaitingText = ".. waiting for results ..";

        /// <summary>
        /// These flags are volatile so that any thread calling the Is* queries sees the latest
        /// value written on the UI thread.
        /// </summary>
        private volatile bool _isSpeedTestRunning;
        private volatile bool _isBenchmarkRepeatEnabled;
        private volatile bool _isBenchmarkStopPending;
        private volatile bool _isMscDiagnosticRunning;
        /// <summary>
        /// These hold the start button's designer caption and colors. They are captured once after
        /// the controls are built, so that SetBenchmarkRunning(false) can restore the exact
        /// original look after the yellow "running" style.
        /// </summary>
        private readonly string _speedStartDefaultText;
        private readonly Color _speedStartDefaultBackColor;
        private readonly bool _speedStartDefaultUseVisualStyleBackColor;

        private IContainer components;
        public Label label1;
        public ComboBox file1_method;
        public Label label4;
        private TabControl tabControl1;
        private TabPage FileStorage;
        private TabPage USBmemory;
        protected internal TextBox USBsize;
        private Label USBsizeLabel;
        private TextBox USBsectorSize;
        private Label USBsectorSizeLabel;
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
        public CheckBox fastmount;
        private CheckBox flushcache;

        public event EventHandler UsbSpeedTestStartRequested;
        public event EventHandler UsbSpeedTestStopRequested;
        public event EventHandler UsbMscDiagnosticStartRequested;

        public Panel_Storage()
        {
            InitializeComponent();
            // These reads must come after InitializeComponent, because SpeedStart does not exist
            // until then.
            _speedStartDefaultText = SpeedStart.Text;
            _speedStartDefaultBackColor = SpeedStart.BackColor;
            _speedStartDefaultUseVisualStyleBackColor = SpeedStart.UseVisualStyleBackColor;
            InitializeMscResultTextBox();
        }

        /// <summary>
        /// Makes the diagnostic output read-only but still selectable and copyable. It adds a
        /// context menu whose items enable themselves only when there is something to copy or
        /// select.
        /// </summary>
        private void InitializeMscResultTextBox()
        {
            ResultMSC.ReadOnly = true;
            ResultMSC.ShortcutsEnabled = true;
            ResultMSC.HideSelection = false;
            ResultMSC.BackColor = System.Drawing.SystemColors.Window;

            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem copyItem = new ToolStripMenuItem("Kopieren");
            copyItem.ShortcutKeys = Keys.Control | Keys.C;
            copyItem.Click += (sender, args) => ResultMSC.Copy();

            ToolStripMenuItem selectAllItem = new ToolStripMenuItem("Alles markieren");
            selectAllItem.ShortcutKeys = Keys.Control | Keys.A;
            selectAllItem.Click += (sender, args) => ResultMSC.SelectAll();

            menu.Items.Add(copyItem);
            menu.Items.Add(selectAllItem);
            // Item states are checked each time the menu opens. With no selection, copy is greyed
            // out; with an empty box, select-all is greyed out.
            menu.Opening += (sender, args) =>
            {
                copyItem.Enabled = ResultMSC.SelectionLength > 0;
                selectAllItem.Enabled = ResultMSC.TextLength > 0;
            };

            ResultMSC.ContextMenuStrip = menu;
            ResultMSC.KeyDown += (sender, args) =>
            {
                // Handles Ctrl+A by hand and suppresses the keypress, so the key is not processed
                // any further after the selection.
                if (args.Control && args.KeyCode == Keys.A)
                {
                    ResultMSC.SelectAll();
                    args.SuppressKeyPress = true;
                }
            };
        }

        public bool IsUsbMemoryTabActive()
        {
            // Compares references, so this is true only while that exact page object is the
            // selected tab.
            return ReferenceEquals(tabControl1.SelectedTab, USBmemory);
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
            USBstickinfo.Text = text ?? String.Empty;
        }

        /// <summary>
        /// Null values become empty fields. Capacity and sector size get a unit suffix only when
        /// they are non-empty. For example, "7680" becomes "7680 MB", while null or "" leaves the
        /// box blank instead of showing " MB".
        /// </summary>
        public void SetUsbMetadata(
            String manufacturer,
            String product,
            String serialNumber,
            String vendorId,
            String productId,
            String capacityMb,
            String sectorSize)
        {
            USBmanufacturer.Text = manufacturer ?? String.Empty;
            USBproduct.Text = product ?? String.Empty;
            USBserial.Text = serialNumber ?? String.Empty;
            USBvendorid.Text = vendorId ?? String.Empty;
            USBproductid.Text = productId ?? String.Empty;
            USBsize.Text = String.IsNullOrEmpty(capacityMb) ? String.Empty : capacityMb + " MB";
            USBsectorSize.Text = String.IsNullOrEmpty(sectorSize) ? String.Empty : sectorSize + " Byte";
        }

        /// <summary>
        /// The checkbox has AutoCheck turned off, so this call is the only way its tick changes;
        /// the user cannot toggle it.
        /// </summary>
        public void SetFlushCacheSupport(bool supported)
        {
            flushcache.Checked = supported;
        }

        /// <summary>
        /// Clears the fields through the same setters, so the unit suffixes are dropped and the
        /// flush tick is removed.
        /// </summary>
        public void ClearUsbMetadata()
        {
            SetUsbMetadata(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty);
            SetFlushCacheSupport(false);
            SetUsbStickInfo(String.Empty);
        }

        /// <summary>
        /// Running shows the waiting caption if a stop is already pending, otherwise the testing
        /// caption, on a yellow background. Stopping clears the pending stop and restores the saved
        /// caption and colors.
        /// </summary>
        public void SetBenchmarkRunning(bool running)
        {
            _isSpeedTestRunning = running;

            if (running)
            {
                SpeedStart.Text = _isBenchmarkStopPending ? SpeedStartWaitingText : SpeedStartRunningText;
                SpeedStart.UseVisualStyleBackColor = false;
                SpeedStart.BackColor = Color.Yellow;
                return;
            }

            _isBenchmarkStopPending = false;
            SpeedStart.Text = _speedStartDefaultText;
            SpeedStart.BackColor = _speedStartDefaultBackColor;
            SpeedStart.UseVisualStyleBackColor = _speedStartDefaultUseVisualStyleBackColor;
        }

        public void SetBenchmarkResultText(string text)
        {
            BenchResult.Text = text ?? String.Empty;
        }

        /// <summary>
        /// While running, the start button stays disabled. It comes back only when the host calls
        /// this with running set to false.
        /// </summary>
        public void SetMscDiagnosticState(bool running, string text)
        {
            _isMscDiagnosticRunning = running;
            StartMSC.Enabled = !running;
            ResultMSC.Text = text ?? String.Empty;
        }

        private void StartMSC_Click(object sender, EventArgs e)
        {
            // A second click while a run is active is ignored, so the start event is raised at
            // most once per run.
            if (_isMscDiagnosticRunning)
                return;

            SetMscDiagnosticState(
                true,
                "USB-Owner-/VFS-Dateilesetest wird gestartet." + Environment.NewLine +
                "Die Datei /usb/bac/2026032823.txt wird ohne FTP vollständig in 4096-Byte-Blöcken über Mailbox und DAST gelesen." + Environment.NewLine +
                "Beim ersten Fehler wird der Test beendet; USB-Schreibzugriffe finden während des Tests nicht statt.");

            UsbMscDiagnosticStartRequested?.Invoke(this, EventArgs.Empty);
        }

        public void ResetBenchmarkBars()
        {
            SetColoredTrackBarValue(BarDelay, 0);
            SetColoredTrackBarValue(BarSpeed, 0);
            BarDelay.ThumbColor = SystemColors.ControlDark;
            BarSpeed.ThumbColor = SystemColors.ControlDark;
        }

        /// <summary>
        /// The delay is clamped to the bar's range (0 to 1000 as configured) before it is shown.
        /// The thumb colour goes from green at 0 to red at the maximum.
        /// </summary>
        public void SetBenchmarkDelayMs(int maxDelayMs)
        {
            int clampedValue = ClampValue(maxDelayMs, BarDelay.Minimum, BarDelay.Maximum);
            SetColoredTrackBarValue(BarDelay, clampedValue);
            BarDelay.ThumbColor = GetGreenToRedColor(clampedValue, BarDelay.Minimum, BarDelay.Maximum);
        }

        public void SetBenchmarkSpeedBitsPerSecond(double speedBitsPerSecond)
        {
            // Rounds half away from zero, so 2.5 becomes 3, then clamps to the bar's 0 to 4 range.
            // Higher values colour the thumb greener.
            int clampedValue = ClampValue((int)Math.Round(speedBitsPerSecond, MidpointRounding.AwayFromZero), BarSpeed.Minimum, BarSpeed.Maximum);
            SetColoredTrackBarValue(BarSpeed, clampedValue);
            BarSpeed.ThumbColor = GetRedToGreenColor(clampedValue, BarSpeed.Minimum, BarSpeed.Maximum);
        }

        private void SpeedStart_Click(object sender, EventArgs e)
        {
            // While a run is active, a click only asks for a stop, and only in repeat mode with no
            // stop yet pending. Any other click during a run does nothing.
            if (_isSpeedTestRunning)
            {
                if (_isBenchmarkRepeatEnabled && !_isBenchmarkStopPending)
                {
                    _isBenchmarkStopPending = true;
                    SpeedStart.Text = SpeedStartWaitingText;
                    OnUsbSpeedTestStopRequested(EventArgs.Empty);
                }
                return;
            }

            // The pending flag is cleared before SetBenchmarkRunning(true), so the button shows
            // the testing caption rather than the waiting one.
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
            // Kept in a volatile field so hosts can read the repeat choice through
            // IsBenchmarkRepeatEnabled without touching the checkbox.
            _isBenchmarkRepeatEnabled = RepeatTest.Checked;
        }

        private static void SetColoredTrackBarValue(ColoredTrackBar trackBar, int value)
        {
            trackBar.Value = ClampValue(value, trackBar.Minimum, trackBar.Maximum);
        }

        private static int ClampValue(int value, int minimum, int maximum)
        {
            if (value < minimum)
                return minimum;
            if (value > maximum)
                return maximum;
            return value;
        }

        /// <summary>
        /// Maps the value's position in the range to a colour. Red rises to 255 and green falls
        /// from 180. For example, 500 in 0 to 1000 gives a normalized value of 0.5, so red = 128
        /// and green = 90. An empty or inverted range falls back to LimeGreen.
        /// </summary>
        private static Color GetGreenToRedColor(int value, int minimum, int maximum)
        {
            if (maximum <= minimum)
                return Color.LimeGreen;

            double normalized = (double)(value - minimum) / (double)(maximum - minimum);
            normalized = Math.Max(0d, Math.Min(1d, normalized));

            int red = (int)Math.Round(255d * normalized);
            int green = (int)Math.Round(180d * (1d - normalized));
            return Color.FromArgb(red, green, 0);
        }

        /// <summary>
        /// This is the mirror of the green-to-red mapping. For example, 3 in 0 to 4 gives 0.75, so
        /// red = round(63.75) = 64 and green = 135.
        /// </summary>
        private static Color GetRedToGreenColor(int value, int minimum, int maximum)
        {
            if (maximum <= minimum)
                return Color.LimeGreen;

            double normalized = (double)(value - minimum) / (double)(maximum - minimum);
            normalized = Math.Max(0d, Math.Min(1d, normalized));

            int red = (int)Math.Round(255d * (1d - normalized));
            int green = (int)Math.Round(180d * normalized);
            return Color.FromArgb(red, green, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every child control and sets the bar ranges that the clamps read: 1000 for delay
        /// and 4 for speed. It also wires the two button click handlers. Layout stays suspended
        /// until all the properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            file1_method = new ComboBox();
            label4 = new Label();
            tabControl1 = new TabControl();
            FileStorage = new TabPage();
            fastmount = new CheckBox();
            label9 = new Label();
            folder_name = new TextBox();
            usb_ringbuffer = new CheckBox();
            USBmemory = new TabPage();
            flushcache = new CheckBox();
            USBsize = new TextBox();
            USBsizeLabel = new Label();
            USBsectorSize = new TextBox();
            USBsectorSizeLabel = new Label();
            USBproductid = new TextBox();
            USBstickinfo = new RichTextBox();
            USBproductIdLabel = new Label();
            USBvendorid = new TextBox();
            USBvendorIdLabel = new Label();
            USBserial = new TextBox();
            USBserialLabel = new Label();
            USBproduct = new TextBox();
            USBproductLabel = new Label();
            USBmanufacturer = new TextBox();
            USBmanufacturerLabel = new Label();
            tabPage1 = new TabPage();
            label8 = new Label();
            ResultMSC = new RichTextBox();
            StartMSC = new Button();
            Benchmark = new TabPage();
            RepeatTest = new CheckBox();
            label7 = new Label();
            label6 = new Label();
            label3 = new Label();
            label2 = new Label();
            BarDelay = new ColoredTrackBar();
            BarSpeed = new ColoredTrackBar();
            BenchResult = new RichTextBox();
            SpeedStart = new Button();
            tabControl1.SuspendLayout();
            FileStorage.SuspendLayout();
            USBmemory.SuspendLayout();
            tabPage1.SuspendLayout();
            Benchmark.SuspendLayout();
            SuspendLayout();

            // label1
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(10, 0);
            label1.Name = "label1";
            label1.Size = new Size(104, 20);
            label1.TabIndex = 46;
            label1.Text = "USB Storage";

            // file1_method
            file1_method.FormattingEnabled = true;
            file1_method.Items.AddRange(new object[]
            {
                "OFF",
                "One file",
                "New file each start",
                "New file each day",
                "New file each hour",
                "R117/R186 format",
                "Defined by CAN"
            });
            file1_method.Location = new Point(99, 14);
            file1_method.Name = "file1_method";
            file1_method.Size = new Size(145, 21);
            file1_method.TabIndex = 47;

            // label4
            label4.AutoSize = true;
            label4.Location = new Point(9, 17);
            label4.Name = "label4";
            label4.Size = new Size(61, 13);
            label4.TabIndex = 48;
            label4.Text = "File method";

            // tabControl1
            tabControl1.Controls.Add(FileStorage);
            tabControl1.Controls.Add(USBmemory);
            tabControl1.Controls.Add(Benchmark);
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Location = new Point(14, 33);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(415, 285);
            tabControl1.TabIndex = 51;

            // FileStorage
            FileStorage.Controls.Add(fastmount);
            FileStorage.Controls.Add(label9);
            FileStorage.Controls.Add(folder_name);
            FileStorage.Controls.Add(usb_ringbuffer);
            FileStorage.Controls.Add(file1_method);
            FileStorage.Controls.Add(label4);
            FileStorage.Location = new Point(4, 22);
            FileStorage.Name = "FileStorage";
            FileStorage.Padding = new Padding(3);
            FileStorage.Size = new Size(407, 259);
            FileStorage.TabIndex = 0;
            FileStorage.Text = "File storage";
            FileStorage.UseVisualStyleBackColor = true;

            // fastmount
            fastmount.AutoSize = true;
            fastmount.Location = new Point(99, 104);
            fastmount.Name = "fastmount";
            fastmount.Size = new Size(78, 17);
            fastmount.TabIndex = 54;
            fastmount.Text = "Fast mount";
            fastmount.UseVisualStyleBackColor = true;

            // label9
            label9.AutoSize = true;
            label9.Location = new Point(10, 44);
            label9.Name = "label9";
            label9.Size = new Size(65, 13);
            label9.TabIndex = 53;
            label9.Text = "Folder name";

            // folder_name
            folder_name.Location = new Point(99, 41);
            folder_name.MaxLength = 63;
            folder_name.Name = "folder_name";
            folder_name.Size = new Size(145, 20);
            folder_name.TabIndex = 52;
            folder_name.Text = "LorsatecAP";

            // usb_ringbuffer
            usb_ringbuffer.AutoSize = true;
            usb_ringbuffer.Location = new Point(99, 81);
            usb_ringbuffer.Name = "usb_ringbuffer";
            usb_ringbuffer.Size = new Size(267, 17);
            usb_ringbuffer.TabIndex = 51;
            usb_ringbuffer.Text = "Ring buffer (delete old files in case of low memeory)";
            usb_ringbuffer.UseVisualStyleBackColor = true;

            // USBmemory
            USBmemory.Controls.Add(flushcache);
            USBmemory.Controls.Add(USBsize);
            USBmemory.Controls.Add(USBsizeLabel);
            USBmemory.Controls.Add(USBsectorSize);
            USBmemory.Controls.Add(USBsectorSizeLabel);
            USBmemory.Controls.Add(USBproductid);
            USBmemory.Controls.Add(USBstickinfo);
            USBmemory.Controls.Add(USBproductIdLabel);
            USBmemory.Controls.Add(USBvendorid);
            USBmemory.Controls.Add(USBvendorIdLabel);
            USBmemory.Controls.Add(USBserial);
            USBmemory.Controls.Add(USBserialLabel);
            USBmemory.Controls.Add(USBproduct);
            USBmemory.Controls.Add(USBproductLabel);
            USBmemory.Controls.Add(USBmanufacturer);
            USBmemory.Controls.Add(USBmanufacturerLabel);
            USBmemory.Location = new Point(4, 22);
            USBmemory.Name = "USBmemory";
            USBmemory.Padding = new Padding(3);
            USBmemory.Size = new Size(407, 259);
            USBmemory.TabIndex = 1;
            USBmemory.Text = "USB Memory";
            USBmemory.UseVisualStyleBackColor = true;

            // flushcache
            flushcache.AutoCheck = false;
            flushcache.CheckAlign = ContentAlignment.MiddleRight;
            flushcache.Location = new Point(278, 148);
            flushcache.Name = "flushcache";
            flushcache.Size = new Size(123, 17);
            flushcache.TabIndex = 74;
            flushcache.TabStop = false;
            flushcache.Text = "Flush Cache support";
            flushcache.UseVisualStyleBackColor = true;

            // USBsize
            USBsize.Location = new Point(97, 146);
            USBsize.Name = "USBsize";
            USBsize.Size = new Size(118, 20);
            USBsize.TabIndex = 71;

            // USBsizeLabel
            USBsizeLabel.AutoSize = true;
            USBsizeLabel.Location = new Point(7, 149);
            USBsizeLabel.Name = "USBsizeLabel";
            USBsizeLabel.Size = new Size(65, 13);
            USBsizeLabel.TabIndex = 72;
            USBsizeLabel.Text = "Storage size";

            // USBsectorSize
            USBsectorSize.Location = new Point(97, 172);
            USBsectorSize.Name = "USBsectorSize";
            USBsectorSize.ReadOnly = true;
            USBsectorSize.Size = new Size(118, 20);
            USBsectorSize.TabIndex = 75;

            // USBsectorSizeLabel
            USBsectorSizeLabel.AutoSize = true;
            USBsectorSizeLabel.Location = new Point(7, 175);
            USBsectorSizeLabel.Name = "USBsectorSizeLabel";
            USBsectorSizeLabel.Size = new Size(59, 13);
            USBsectorSizeLabel.TabIndex = 76;
            USBsectorSizeLabel.Text = "Sector size";

            // USBproductid
            USBproductid.Location = new Point(97, 120);
            USBproductid.Name = "USBproductid";
            USBproductid.Size = new Size(304, 20);
            USBproductid.TabIndex = 69;

            // USBstickinfo
            USBstickinfo.Location = new Point(97, 198);
            USBstickinfo.Name = "USBstickinfo";
            USBstickinfo.Size = new Size(304, 55);
            USBstickinfo.TabIndex = 60;
            USBstickinfo.Text = "";

            // USBproductIdLabel
            USBproductIdLabel.AutoSize = true;
            USBproductIdLabel.Location = new Point(7, 123);
            USBproductIdLabel.Name = "USBproductIdLabel";
            USBproductIdLabel.Size = new Size(58, 13);
            USBproductIdLabel.TabIndex = 70;
            USBproductIdLabel.Text = "Product ID";

            // USBvendorid
            USBvendorid.Location = new Point(97, 94);
            USBvendorid.Name = "USBvendorid";
            USBvendorid.Size = new Size(304, 20);
            USBvendorid.TabIndex = 67;

            // USBvendorIdLabel
            USBvendorIdLabel.AutoSize = true;
            USBvendorIdLabel.Location = new Point(7, 97);
            USBvendorIdLabel.Name = "USBvendorIdLabel";
            USBvendorIdLabel.Size = new Size(55, 13);
            USBvendorIdLabel.TabIndex = 68;
            USBvendorIdLabel.Text = "Vendor ID";

            // USBserial
            USBserial.Location = new Point(97, 68);
            USBserial.Name = "USBserial";
            USBserial.Size = new Size(304, 20);
            USBserial.TabIndex = 65;

            // USBserialLabel
            USBserialLabel.AutoSize = true;
            USBserialLabel.Location = new Point(7, 71);
            USBserialLabel.Name = "USBserialLabel";
            USBserialLabel.Size = new Size(53, 13);
            USBserialLabel.TabIndex = 66;
            USBserialLabel.Text = "Serial No.";

            // USBproduct
            USBproduct.Location = new Point(97, 42);
            USBproduct.Name = "USBproduct";
            USBproduct.Size = new Size(304, 20);
            USBproduct.TabIndex = 63;

            // USBproductLabel
            USBproductLabel.AutoSize = true;
            USBproductLabel.Location = new Point(7, 45);
            USBproductLabel.Name = "USBproductLabel";
            USBproductLabel.Size = new Size(44, 13);
            USBproductLabel.TabIndex = 64;
            USBproductLabel.Text = "Product";

            // USBmanufacturer
            USBmanufacturer.Location = new Point(97, 16);
            USBmanufacturer.Name = "USBmanufacturer";
            USBmanufacturer.Size = new Size(304, 20);
            USBmanufacturer.TabIndex = 61;

            // USBmanufacturerLabel
            USBmanufacturerLabel.AutoSize = true;
            USBmanufacturerLabel.Location = new Point(7, 19);
            USBmanufacturerLabel.Name = "USBmanufacturerLabel";
            USBmanufacturerLabel.Size = new Size(70, 13);
            USBmanufacturerLabel.TabIndex = 62;
            USBmanufacturerLabel.Text = "Manufacturer";

            // tabPage1
            tabPage1.Controls.Add(label8);
            tabPage1.Controls.Add(ResultMSC);
            tabPage1.Controls.Add(StartMSC);
            tabPage1.Location = new Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(407, 259);
            tabPage1.TabIndex = 3;
            tabPage1.Text = "Diagnostics";
            tabPage1.UseVisualStyleBackColor = true;

            // label8
            label8.AutoSize = true;
            label8.ForeColor = SystemColors.ControlDark;
            label8.Location = new Point(136, 11);
            label8.Name = "label8";
            label8.Size = new Size(200, 13);
            label8.TabIndex = 52;
            label8.Text = "Use when asked by Lorsatec support staff";

            // ResultMSC
            ResultMSC.Font = new Font("Consolas", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ResultMSC.Location = new Point(6, 35);
            ResultMSC.Name = "ResultMSC";
            ResultMSC.ReadOnly = true;
            ResultMSC.Size = new Size(382, 218);
            ResultMSC.TabIndex = 2;
            ResultMSC.Text = "";
            ResultMSC.WordWrap = false;

            // StartMSC
            StartMSC.Location = new Point(6, 6);
            StartMSC.Name = "StartMSC";
            StartMSC.Size = new Size(124, 23);
            StartMSC.TabIndex = 1;
            StartMSC.Text = "Start diagnostics";
            StartMSC.UseVisualStyleBackColor = true;
            StartMSC.Click += StartMSC_Click;

            // Benchmark
            Benchmark.Controls.Add(RepeatTest);
            Benchmark.Controls.Add(label7);
            Benchmark.Controls.Add(label6);
            Benchmark.Controls.Add(label3);
            Benchmark.Controls.Add(label2);
            Benchmark.Controls.Add(BarDelay);
            Benchmark.Controls.Add(BarSpeed);
            Benchmark.Controls.Add(BenchResult);
            Benchmark.Controls.Add(SpeedStart);
            Benchmark.Location = new Point(4, 22);
            Benchmark.Name = "Benchmark";
            Benchmark.Size = new Size(407, 259);
            Benchmark.TabIndex = 2;
            Benchmark.Text = "Benchmark";
            Benchmark.UseVisualStyleBackColor = true;

            // RepeatTest
            RepeatTest.AutoSize = true;
            RepeatTest.Location = new Point(10, 39);
            RepeatTest.Name = "RepeatTest";
            RepeatTest.Size = new Size(113, 17);
            RepeatTest.TabIndex = 53;
            RepeatTest.Text = "Repeat (cumulate)";
            RepeatTest.UseVisualStyleBackColor = true;
            RepeatTest.CheckedChanged += RepeatTest_CheckedChanged;

            // label7
            label7.AutoSize = true;
            label7.ForeColor = SystemColors.ControlDark;
            label7.Location = new Point(341, 3);
            label7.Name = "label7";
            label7.Size = new Size(49, 13);
            label7.TabIndex = 52;
            label7.Text = "excellent";

            // label6
            label6.AutoSize = true;
            label6.ForeColor = SystemColors.ControlDark;
            label6.Location = new Point(192, 3);
            label6.Name = "label6";
            label6.Size = new Size(28, 13);
            label6.TabIndex = 51;
            label6.Text = "poor";

            // label3
            label3.AutoSize = true;
            label3.Location = new Point(149, 77);
            label3.Name = "label3";
            label3.Size = new Size(38, 13);
            label3.TabIndex = 50;
            label3.Text = "Speed";

            // label2
            label2.AutoSize = true;
            label2.Location = new Point(149, 24);
            label2.Name = "label2";
            label2.Size = new Size(34, 13);
            label2.TabIndex = 49;
            label2.Text = "Delay";

            // BarDelay
            BarDelay.BackColor = Color.Transparent;
            BarDelay.InvertScale = true;
            BarDelay.Location = new Point(187, 12);
            BarDelay.Maximum = 1000;
            BarDelay.Name = "BarDelay";
            BarDelay.Size = new Size(205, 45);
            BarDelay.TabIndex = 3;
            BarDelay.TabStop = false;
            BarDelay.ThumbColor = SystemColors.ControlDark;
            BarDelay.TickColor = Color.FromArgb(120, 120, 120);
            BarDelay.TickFrequency = 100;
            BarDelay.TrackColor = Color.FromArgb(150, 150, 150);

            // BarSpeed
            BarSpeed.BackColor = Color.Transparent;
            BarSpeed.Location = new Point(187, 65);
            BarSpeed.Maximum = 4;
            BarSpeed.Name = "BarSpeed";
            BarSpeed.Size = new Size(205, 45);
            BarSpeed.TabIndex = 2;
            BarSpeed.TabStop = false;
            BarSpeed.ThumbColor = SystemColors.ControlDark;
            BarSpeed.TickColor = Color.FromArgb(120, 120, 120);
            BarSpeed.TickFrequency = 1;
            BarSpeed.TrackColor = Color.FromArgb(150, 150, 150);

            // BenchResult
            BenchResult.Font = new Font("Consolas", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            BenchResult.Location = new Point(10, 127);
            BenchResult.Name = "BenchResult";
            BenchResult.Size = new Size(382, 118);
            BenchResult.TabIndex = 1;
            BenchResult.Text = "";
            BenchResult.WordWrap = false;

            // SpeedStart
            SpeedStart.Location = new Point(10, 10);
            SpeedStart.Name = "SpeedStart";
            SpeedStart.Size = new Size(124, 23);
            SpeedStart.TabIndex = 0;
            SpeedStart.Text = "Start Speedtest";
            SpeedStart.UseVisualStyleBackColor = true;
            SpeedStart.Click += SpeedStart_Click;

            // Panel_Storage
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl1);
            Controls.Add(label1);
            Name = "Panel_Storage";
            Size = new Size(450, 339);
            tabControl1.ResumeLayout(false);
            FileStorage.ResumeLayout(false);
            FileStorage.PerformLayout();
            USBmemory.ResumeLayout(false);
            USBmemory.PerformLayout();
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            Benchmark.ResumeLayout(false);
            Benchmark.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
