/*
 * A WinForms control that edits settings for two CAN buses, each on its own page of one
 * TabControl. The constructor fills in default hex ID ranges and wires up the combo boxes. Text
 * and selection changes show or hide the filter-range fields. Edits made by the user also raise
 * public events for the hosting code. A volatile flag records whether the first bus page is both
 * shown and selected, and it is refreshed on visibility changes, tab selection and tab-set
 * rebuilds. Loss-counter boxes are built in code after the designer layout, and their values are
 * written through SetCan1LossCounters.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace CyteTo
{
    public class Panel_CAN : UserControl
    {
        /// <summary>
        /// Order matters: TryGetCan2Speed returns a position in this array, so inserting or
        /// reordering entries shifts the index produced for every later rate.
        /// </summary>
        public static readonly int[] Can2Bitrates = { 5000, 10000, 20000, 31250, 33333, 40000, 50000, 80000, 83333, 95000, 100000, 125000, 200000, 250000, 500000, 1000000 };

        private TextBox can1RxMissedValue;
        private TextBox can1RxOverrunValue;
        private TextBox can1BufferUnavailableValue;
        private TextBox can1ProcessingQueueFullValue;
        /// <summary>
        /// Volatile, so a read on another thread sees the latest write. Readers then do not need to
        /// query the controls themselves.
        /// </summary>
        private volatile bool isCan1TabActive;

        /// <summary>
        /// These fire only from SelectionChangeCommitted and TextUpdate, which WinForms raises for
        /// user edits. Setting Text or SelectedIndex from code raises none of them.
        /// </summary>
        public event EventHandler Can1FilterEdited;
        public event EventHandler Can1StorageFormatEdited;
        public event EventHandler Can1TerminationEdited;

        public Panel_CAN()
        {
            InitializeComponent();
            // The default span 0 to 1FFFFFFF covers every 29-bit extended CAN identifier.
            CAN2_RangeStart.Text = "00000000";
            CAN2_RangeEnd.Text = "1FFFFFFF";
            CAN2_Filter.TextChanged += (sender, args) => UpdateCan2RangeVisibility();
            // The handler is attached after InitializeComponent set the text to "Off", so this
            // call applies the initial hidden state.
            UpdateCan2RangeVisibility();
            CAN1_RangeStart.Text = "00000000";
            CAN1_RangeEnd.Text = "1FFFFFFF";
            // Both events are hooked because typing into the combo changes Text without changing
            // SelectedIndex.
            CAN1_Filter.SelectedIndexChanged += CAN1_Filter_SelectionChanged;
            CAN1_Filter.TextChanged += CAN1_Filter_SelectionChanged;
            CAN1_Filter.SelectionChangeCommitted += CAN1_Filter_UserEdited;
            CAN1_Filter.TextUpdate += CAN1_Filter_UserEdited;
            CAN_1_format.SelectionChangeCommitted += CAN1_StorageFormat_UserEdited;
            CAN_1_format.TextUpdate += CAN1_StorageFormat_UserEdited;
            CAN_1_Termination.SelectionChangeCommitted += CAN1_Termination_UserEdited;
            CAN_1_Termination.TextUpdate += CAN1_Termination_UserEdited;
            // The active flag depends on both the selected tab and this control's visibility, so
            // either change refreshes it.
            RS232_2_mode.SelectedIndexChanged += CAN1_ActiveStateChanged;
            VisibleChanged += CAN1_ActiveStateChanged;
            // Must run after InitializeComponent: it reads CAN_1_prot.Right and adds controls to
            // tabPage1.
            InitializeCan1LossCounterControls();
            UpdateCan1RangeVisibility();
            UpdateCan1ActiveState();
        }

        public int Can2Protocol
        {
            get { return CAN_2_prot.SelectedIndex; }
            set { CAN_2_prot.SelectedIndex = value; }
        }

        /// <summary>
        /// Thousands separators are stripped first, so "250.000" parses to 250000, which is index
        /// 13. An unlisted rate such as 25000, or unparsable text, returns false with speed -1. The
        /// text must be non-null, since Replace is called on it.
        /// </summary>
        public static bool TryGetCan2Speed(string text, out int speed)
        {
            speed = -1;
            if (!int.TryParse(text.Replace(".", "").Replace(",", ""), out int value))
            {
                return false;
            }

            speed = Array.IndexOf(Can2Bitrates, value);
            return speed >= 0;
        }

        private void UpdateCan2RangeVisibility()
        {
            // The comparison ignores case, so a typed "range" also shows the three labels and both
            // range boxes.
            bool isRange = string.Equals(CAN2_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            label5.Visible = label6.Visible = label7.Visible = isRange;
            CAN2_RangeStart.Visible = CAN2_RangeEnd.Visible = isRange;
        }

        public bool IsCan1TabActive => isCan1TabActive;

        private void CAN1_ActiveStateChanged(object sender, EventArgs e)
        {
            UpdateCan1ActiveState();
        }

        private void UpdateCan1ActiveState()
        {
            // False whenever tabPage1 has been removed by SetBusTabsVisible, because it can then
            // never be the selected tab.
            isCan1TabActive = Visible && RS232_2_mode.SelectedTab == tabPage1;
        }

        /// <summary>
        /// Writes to TextBox controls, so it must be called on the UI thread like any control
        /// access.
        /// </summary>
        public void SetCan1LossCounters(
            ulong rxMissed,
            ulong rxOverrun,
            ulong bufferUnavailable,
            ulong processingQueueFull)
        {
            can1RxMissedValue.Text = rxMissed.ToString();
            can1RxOverrunValue.Text = rxOverrun.ToString();
            can1BufferUnavailableValue.Text = bufferUnavailable.ToString();
            can1ProcessingQueueFullValue.Text = processingQueueFull.ToString();
        }

        private void InitializeCan1LossCounterControls()
        {
            var counterGroup = new GroupBox
            {
                // Beside the left column as InitializeComponent scaled it to the font.
                Location = new System.Drawing.Point(CAN_1_prot.Right + 7, 5),
                Name = "CAN1_LossCounters",
                Size = new System.Drawing.Size(166, 154),
                TabStop = false,
                Text = "Loss counters"
            };
            // Rows are 28 px apart from 22 down. The last box ends at 126, inside the 154-px
            // group.
            can1RxMissedValue = AddLossCounterRow(counterGroup, "TWAI RX missed", 22);
            can1RxOverrunValue = AddLossCounterRow(counterGroup, "TWAI overrun", 50);
            can1BufferUnavailableValue = AddLossCounterRow(counterGroup, "No AviBuffer", 78);
            can1ProcessingQueueFullValue = AddLossCounterRow(counterGroup, "Queue full", 106);
            tabPage1.Controls.Add(counterGroup);
            // Places the group above designer controls it overlaps, such as the hidden listen-only
            // and no-ack boxes at x 285.
            counterGroup.BringToFront();
        }

        /// <summary>
        /// The label sits 4 px below the row top to line up with the 20-px box. The read-only box
        /// is returned so callers can update it later.
        /// </summary>
        private static TextBox AddLossCounterRow(Control parent, string caption, int top)
        {
            var label = new Label
            {
                AutoSize = true,
                Location = new System.Drawing.Point(7, top + 4),
                Text = caption
            };
            var value = new TextBox
            {
                Location = new System.Drawing.Point(101, top),
                ReadOnly = true,
                Size = new System.Drawing.Size(58, 20),
                Text = "0",
                TextAlign = HorizontalAlignment.Right,
                TabStop = false
            };
            parent.Controls.Add(label);
            parent.Controls.Add(value);
            return value;
        }

        private void CAN1_Filter_UserEdited(object sender, EventArgs e)
        {
            Can1FilterEdited?.Invoke(this, EventArgs.Empty);
        }

        private void CAN1_StorageFormat_UserEdited(object sender, EventArgs e)
        {
            Can1StorageFormatEdited?.Invoke(this, EventArgs.Empty);
        }

        private void CAN1_Termination_UserEdited(object sender, EventArgs e)
        {
            Can1TerminationEdited?.Invoke(this, EventArgs.Empty);
        }

        private void CAN1_Filter_SelectionChanged(object sender, EventArgs e)
        {
            UpdateCan1RangeVisibility();
        }

        private void UpdateCan1RangeVisibility()
        {
            // Unlike bus 2, bus 1 has a third filter item, which leaves the five range controls
            // hidden like "Off".
            bool isRange = string.Equals(CAN1_Filter.Text, "Range", StringComparison.OrdinalIgnoreCase);
            label4.Visible = isRange;
            CAN1_RangeStart.Visible = isRange;
            label10.Visible = isRange;
            CAN1_RangeEnd.Visible = isRange;
            label12.Visible = isRange;
        }

        /// <summary>
        /// Rebuilds the tab set only when it differs from the requested one, so the page order is
        /// always bus 1 then bus 2.
        /// </summary>
        public void SetBusTabsVisible(bool can1Enabled, bool can2Enabled)
        {
            bool hasCan1 = RS232_2_mode.TabPages.Contains(tabPage1);
            bool hasCan2 = RS232_2_mode.TabPages.Contains(tabPage2);
            // Nothing to change: returning here avoids clearing the tabs, which would lose the
            // current selection, but the active flag is still refreshed.
            if (hasCan1 == can1Enabled && hasCan2 == can2Enabled)
            {
                UpdateCan1ActiveState();
                return;
            }

            TabPage previousTab = RS232_2_mode.SelectedTab;
            RS232_2_mode.SuspendLayout();
            try
            {
                RS232_2_mode.TabPages.Clear();
                if (can1Enabled)
                {
                    RS232_2_mode.TabPages.Add(tabPage1);
                }
                if (can2Enabled)
                {
                    RS232_2_mode.TabPages.Add(tabPage2);
                }

                // Keeps the user on the same page if it survived the rebuild, otherwise selects
                // the first page. With both buses off no page is selected and the active flag
                // becomes false.
                if (previousTab != null && RS232_2_mode.TabPages.Contains(previousTab))
                {
                    RS232_2_mode.SelectedTab = previousTab;
                }
                else if (RS232_2_mode.TabPages.Count > 0)
                {
                    RS232_2_mode.SelectedIndex = 0;
                }
            }
            finally
            {
                RS232_2_mode.ResumeLayout();
            }

            UpdateCan1ActiveState();
        }

        /// <summary>
        /// A page removed from TabPages is no longer a child of the TabControl, so base disposal
        /// would not reach it. Such pages are disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            if (disposing)
            {
                if (!RS232_2_mode.TabPages.Contains(tabPage1)) tabPage1.Dispose();
                if (!RS232_2_mode.TabPages.Contains(tabPage2)) tabPage2.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private IContainer components = null;
        public Label label1;
        private TabControl RS232_2_mode;
        private TabPage tabPage1;
        private Label label2;
        internal Label label9;
        internal Label label3;
        internal Label label20;
        public Label label4;
        public Label label10;
        public Label label12;
        private TabPage tabPage2;
        public Label label7;
        public Label label6;
        public Label label5;
        internal Label label8;
        internal Label label11;
        internal Label label13;
        private Label label14;
        public Label label15;
        public ComboBox CAN_1_format;
        public ComboBox CAN_1_prot;
        public ComboBox CAN_1_Termination;
        public ComboBox CAN_1_Baud;
        public Label Labelbroker;
        public CheckBox CAN1_ListenOnly;
        public CheckBox CAN1_NoAck;
        public ComboBox CAN1_Filter;
        protected internal TextBox CAN1_RangeEnd;
        protected internal TextBox CAN1_RangeStart;
        protected internal TextBox CAN2_RangeEnd;
        protected internal TextBox CAN2_RangeStart;
        private Label CAN2_ModeHint;
        private Label CAN2_TerminationHint;
        public ComboBox CAN2_Filter;
        public CheckBox CAN2_NoAck;
        public CheckBox CAN2_ListenOnly;
        public ComboBox CAN_2_format;
        public ComboBox CAN_2_prot;
        public ComboBox CAN_2_Termination;
        public ComboBox CAN_2_Baud;

        /// <summary>
        /// Static layout only. Bus 1 offers 25.000 baud, which is absent from both the bus 2 list
        /// and Can2Bitrates.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.RS232_2_mode = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.CAN1_RangeEnd = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.CAN1_RangeStart = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CAN1_Filter = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CAN1_NoAck = new System.Windows.Forms.CheckBox();
            this.CAN1_ListenOnly = new System.Windows.Forms.CheckBox();
            this.CAN_1_format = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.CAN_1_prot = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.CAN_1_Termination = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.CAN_1_Baud = new System.Windows.Forms.ComboBox();
            this.Labelbroker = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.CAN2_RangeEnd = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.CAN2_RangeStart = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.CAN2_Filter = new System.Windows.Forms.ComboBox();
            this.CAN2_ModeHint = new System.Windows.Forms.Label();
            this.CAN2_TerminationHint = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.CAN2_NoAck = new System.Windows.Forms.CheckBox();
            this.CAN2_ListenOnly = new System.Windows.Forms.CheckBox();
            this.CAN_2_format = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.CAN_2_prot = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.CAN_2_Termination = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.CAN_2_Baud = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.RS232_2_mode.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(135, 20);
            this.label1.TabIndex = 140;
            this.label1.Text = "CAN-Bus settings";
            // 
            // RS232_2_mode
            // 
            this.RS232_2_mode.Controls.Add(this.tabPage1);
            this.RS232_2_mode.Controls.Add(this.tabPage2);
            this.RS232_2_mode.Location = new System.Drawing.Point(15, 40);
            this.RS232_2_mode.Name = "RS232_2_mode";
            this.RS232_2_mode.SelectedIndex = 0;
            this.RS232_2_mode.Size = new System.Drawing.Size(413, 290);
            this.RS232_2_mode.TabIndex = 141;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label12);
            this.tabPage1.Controls.Add(this.CAN1_RangeEnd);
            this.tabPage1.Controls.Add(this.label10);
            this.tabPage1.Controls.Add(this.CAN1_RangeStart);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.CAN1_Filter);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.CAN1_NoAck);
            this.tabPage1.Controls.Add(this.CAN1_ListenOnly);
            this.tabPage1.Controls.Add(this.CAN_1_format);
            this.tabPage1.Controls.Add(this.label20);
            this.tabPage1.Controls.Add(this.CAN_1_prot);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.CAN_1_Termination);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.CAN_1_Baud);
            this.tabPage1.Controls.Add(this.Labelbroker);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(405, 264);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "CAN-Bus (1)";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(290, 179);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(94, 13);
            this.label12.TabIndex = 173;
            this.label12.Text = "(Enter Hex values)";
            // 
            // CAN1_RangeEnd
            // 
            this.CAN1_RangeEnd.Location = new System.Drawing.Point(207, 176);
            this.CAN1_RangeEnd.Name = "CAN1_RangeEnd";
            this.CAN1_RangeEnd.Size = new System.Drawing.Size(77, 20);
            this.CAN1_RangeEnd.TabIndex = 172;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(168, 179);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(34, 13);
            this.label10.TabIndex = 171;
            this.label10.Text = ".. to ..";
            // 
            // CAN1_RangeStart
            // 
            this.CAN1_RangeStart.Location = new System.Drawing.Point(85, 176);
            this.CAN1_RangeStart.Name = "CAN1_RangeStart";
            this.CAN1_RangeStart.Size = new System.Drawing.Size(77, 20);
            this.CAN1_RangeStart.TabIndex = 169;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 179);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 170;
            this.label4.Text = "Filter: Allow ID";
            // 
            // CAN1_Filter
            // 
            this.CAN1_Filter.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.CAN1_Filter.FormattingEnabled = true;
            this.CAN1_Filter.Items.AddRange(new object[] { "Off", "Range", "ID to File (HUG)" });
            this.CAN1_Filter.Location = new System.Drawing.Point(85, 95);
            this.CAN1_Filter.Name = "CAN1_Filter";
            this.CAN1_Filter.Size = new System.Drawing.Size(140, 21);
            this.CAN1_Filter.TabIndex = 168;
            this.CAN1_Filter.Text = "Off";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(5, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 167;
            this.label3.Text = "CAN Filter";
            // 
            // CAN1_NoAck
            // 
            this.CAN1_NoAck.AutoSize = true;
            this.CAN1_NoAck.Location = new System.Drawing.Point(285, 34);
            this.CAN1_NoAck.Name = "CAN1_NoAck";
            this.CAN1_NoAck.Size = new System.Drawing.Size(62, 17);
            this.CAN1_NoAck.TabIndex = 166;
            this.CAN1_NoAck.Text = "No Ack";
            this.CAN1_NoAck.UseVisualStyleBackColor = true;
            this.CAN1_NoAck.Visible = false;
            // 
            // CAN1_ListenOnly
            // 
            this.CAN1_ListenOnly.AutoSize = true;
            this.CAN1_ListenOnly.Location = new System.Drawing.Point(285, 11);
            this.CAN1_ListenOnly.Name = "CAN1_ListenOnly";
            this.CAN1_ListenOnly.Size = new System.Drawing.Size(76, 17);
            this.CAN1_ListenOnly.TabIndex = 165;
            this.CAN1_ListenOnly.Text = "Listen only";
            this.CAN1_ListenOnly.UseVisualStyleBackColor = true;
            this.CAN1_ListenOnly.Visible = false;
            // 
            // CAN_1_format
            // 
            this.CAN_1_format.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.CAN_1_format.FormattingEnabled = true;
            this.CAN_1_format.Items.AddRange(new object[] { "OFF", "CSV (Text)", "CSV (Text)(HUG)", "Vector (ASC)", "Lorsatec (HEX)", "NMEA0183" });
            this.CAN_1_format.Location = new System.Drawing.Point(85, 125);
            this.CAN_1_format.Name = "CAN_1_format";
            this.CAN_1_format.Size = new System.Drawing.Size(140, 21);
            this.CAN_1_format.TabIndex = 164;
            this.CAN_1_format.Text = "OFF";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label20.Location = new System.Drawing.Point(5, 128);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(79, 13);
            this.label20.TabIndex = 163;
            this.label20.Text = "Storage Format";
            // 
            // CAN_1_prot
            // 
            this.CAN_1_prot.AutoCompleteCustomSource.AddRange(new string[] { "Raw CAN" });
            this.CAN_1_prot.FormattingEnabled = true;
            this.CAN_1_prot.Items.AddRange(new object[] { "Raw CAN 2.0 (A&B)" });
            this.CAN_1_prot.Location = new System.Drawing.Point(85, 9);
            this.CAN_1_prot.Name = "CAN_1_prot";
            this.CAN_1_prot.Size = new System.Drawing.Size(140, 21);
            this.CAN_1_prot.TabIndex = 143;
            this.CAN_1_prot.Text = "Raw CAN 2.0 (A&B)";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label9.Location = new System.Drawing.Point(5, 12);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 13);
            this.label9.TabIndex = 142;
            this.label9.Text = "Protocoll";
            // 
            // CAN_1_Termination
            // 
            this.CAN_1_Termination.FormattingEnabled = true;
            this.CAN_1_Termination.Items.AddRange(new object[] { "Off", "120 Ohm" });
            this.CAN_1_Termination.Location = new System.Drawing.Point(85, 68);
            this.CAN_1_Termination.Name = "CAN_1_Termination";
            this.CAN_1_Termination.Size = new System.Drawing.Size(70, 21);
            this.CAN_1_Termination.TabIndex = 138;
            this.CAN_1_Termination.Text = "Off";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 54;
            this.label2.Text = "Baud rate";
            // 
            // CAN_1_Baud
            // 
            this.CAN_1_Baud.FormattingEnabled = true;
            this.CAN_1_Baud.Items.AddRange(new object[] { "1.000.000", "500.000", "250.000", "125.000", "100.000", "50.000", "25.000" });
            this.CAN_1_Baud.Location = new System.Drawing.Point(85, 38);
            this.CAN_1_Baud.Name = "CAN_1_Baud";
            this.CAN_1_Baud.Size = new System.Drawing.Size(70, 21);
            this.CAN_1_Baud.TabIndex = 53;
            this.CAN_1_Baud.Text = "250.000";
            // 
            // Labelbroker
            // 
            this.Labelbroker.AutoSize = true;
            this.Labelbroker.Location = new System.Drawing.Point(5, 71);
            this.Labelbroker.Name = "Labelbroker";
            this.Labelbroker.Size = new System.Drawing.Size(62, 13);
            this.Labelbroker.TabIndex = 60;
            this.Labelbroker.Text = "Termination";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.CAN2_RangeEnd);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.CAN2_RangeStart);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.CAN2_Filter);
            this.tabPage2.Controls.Add(this.CAN2_ModeHint);
            this.tabPage2.Controls.Add(this.CAN2_TerminationHint);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.CAN2_NoAck);
            this.tabPage2.Controls.Add(this.CAN2_ListenOnly);
            this.tabPage2.Controls.Add(this.CAN_2_format);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.CAN_2_prot);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.CAN_2_Termination);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.CAN_2_Baud);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(405, 264);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "CAN-Bus (2)";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(290, 179);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 190;
            this.label5.Text = "(Enter Hex values)";
            // 
            // CAN2_RangeEnd
            // 
            this.CAN2_RangeEnd.Location = new System.Drawing.Point(207, 176);
            this.CAN2_RangeEnd.Name = "CAN2_RangeEnd";
            this.CAN2_RangeEnd.Size = new System.Drawing.Size(77, 20);
            this.CAN2_RangeEnd.TabIndex = 189;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(168, 179);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(34, 13);
            this.label6.TabIndex = 188;
            this.label6.Text = ".. to ..";
            // 
            // CAN2_RangeStart
            // 
            this.CAN2_RangeStart.Location = new System.Drawing.Point(85, 176);
            this.CAN2_RangeStart.Name = "CAN2_RangeStart";
            this.CAN2_RangeStart.Size = new System.Drawing.Size(77, 20);
            this.CAN2_RangeStart.TabIndex = 186;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(5, 179);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(74, 13);
            this.label7.TabIndex = 187;
            this.label7.Text = "Filter: Allow ID";
            // 
            // CAN2_Filter
            // 
            this.CAN2_Filter.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.CAN2_Filter.FormattingEnabled = true;
            this.CAN2_Filter.Items.AddRange(new object[] { "Off", "Range" });
            this.CAN2_Filter.Location = new System.Drawing.Point(85, 95);
            this.CAN2_Filter.Name = "CAN2_Filter";
            this.CAN2_Filter.Size = new System.Drawing.Size(140, 21);
            this.CAN2_Filter.TabIndex = 185;
            this.CAN2_Filter.Text = "Off";
            // 
            // CAN2_ModeHint
            // 
            this.CAN2_ModeHint.Location = new System.Drawing.Point(240, 65);
            this.CAN2_ModeHint.Name = "CAN2_ModeHint";
            this.CAN2_ModeHint.Size = new System.Drawing.Size(165, 42);
            this.CAN2_ModeHint.TabIndex = 191;
            this.CAN2_ModeHint.Text = "No Ack uses Listen-only mode (no transmission).";
            // 
            // CAN2_TerminationHint
            // 
            this.CAN2_TerminationHint.Location = new System.Drawing.Point(5, 238);
            this.CAN2_TerminationHint.Name = "CAN2_TerminationHint";
            this.CAN2_TerminationHint.Size = new System.Drawing.Size(390, 30);
            this.CAN2_TerminationHint.TabIndex = 192;
            this.CAN2_TerminationHint.Text = "Termination: setting is stored; hardware output is not assigned yet.";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label8.Location = new System.Drawing.Point(5, 98);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(54, 13);
            this.label8.TabIndex = 184;
            this.label8.Text = "CAN Filter";
            // 
            // CAN2_NoAck
            // 
            this.CAN2_NoAck.AutoSize = true;
            this.CAN2_NoAck.Location = new System.Drawing.Point(285, 34);
            this.CAN2_NoAck.Name = "CAN2_NoAck";
            this.CAN2_NoAck.Size = new System.Drawing.Size(62, 17);
            this.CAN2_NoAck.TabIndex = 183;
            this.CAN2_NoAck.Text = "No Ack";
            this.CAN2_NoAck.UseVisualStyleBackColor = true;
            // 
            // CAN2_ListenOnly
            // 
            this.CAN2_ListenOnly.AutoSize = true;
            this.CAN2_ListenOnly.Location = new System.Drawing.Point(285, 11);
            this.CAN2_ListenOnly.Name = "CAN2_ListenOnly";
            this.CAN2_ListenOnly.Size = new System.Drawing.Size(76, 17);
            this.CAN2_ListenOnly.TabIndex = 182;
            this.CAN2_ListenOnly.Text = "Listen only";
            this.CAN2_ListenOnly.UseVisualStyleBackColor = true;
            // 
            // CAN_2_format
            // 
            this.CAN_2_format.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.CAN_2_format.FormattingEnabled = true;
            this.CAN_2_format.Items.AddRange(new object[] { "OFF", "CSV (Text)", "CSV (Text)(HUG)", "Vector (ASC)", "Lorsatec (HEX)", "NMEA0183" });
            this.CAN_2_format.Location = new System.Drawing.Point(85, 125);
            this.CAN_2_format.Name = "CAN_2_format";
            this.CAN_2_format.Size = new System.Drawing.Size(140, 21);
            this.CAN_2_format.TabIndex = 181;
            this.CAN_2_format.Text = "OFF";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label11.Location = new System.Drawing.Point(5, 128);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 180;
            this.label11.Text = "Storage Format";
            // 
            // CAN_2_prot
            // 
            this.CAN_2_prot.AutoCompleteCustomSource.AddRange(new string[] { "Raw CAN" });
            this.CAN_2_prot.FormattingEnabled = true;
            this.CAN_2_prot.Items.AddRange(new object[] { "Raw CAN 2.0 (A&B)", "R117 Display" });
            this.CAN_2_prot.Location = new System.Drawing.Point(85, 9);
            this.CAN_2_prot.Name = "CAN_2_prot";
            this.CAN_2_prot.Size = new System.Drawing.Size(140, 21);
            this.CAN_2_prot.TabIndex = 179;
            this.CAN_2_prot.Text = "Raw CAN 2.0 (A&B)";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label13.Location = new System.Drawing.Point(5, 12);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(48, 13);
            this.label13.TabIndex = 178;
            this.label13.Text = "Protocoll";
            // 
            // CAN_2_Termination
            // 
            this.CAN_2_Termination.FormattingEnabled = true;
            this.CAN_2_Termination.Items.AddRange(new object[] { "Off", "120 Ohm" });
            this.CAN_2_Termination.Location = new System.Drawing.Point(85, 68);
            this.CAN_2_Termination.Name = "CAN_2_Termination";
            this.CAN_2_Termination.Size = new System.Drawing.Size(70, 21);
            this.CAN_2_Termination.TabIndex = 177;
            this.CAN_2_Termination.Text = "Off";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(5, 43);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(53, 13);
            this.label14.TabIndex = 175;
            this.label14.Text = "Baud rate";
            // 
            // CAN_2_Baud
            // 
            this.CAN_2_Baud.FormattingEnabled = true;
            this.CAN_2_Baud.Items.AddRange(new object[] { "1.000.000", "500.000", "250.000", "125.000", "100.000", "50.000" });
            this.CAN_2_Baud.Location = new System.Drawing.Point(85, 38);
            this.CAN_2_Baud.Name = "CAN_2_Baud";
            this.CAN_2_Baud.Size = new System.Drawing.Size(70, 21);
            this.CAN_2_Baud.TabIndex = 174;
            this.CAN_2_Baud.Text = "250.000";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(5, 71);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(62, 13);
            this.label15.TabIndex = 176;
            this.label15.Text = "Termination";
            // 
            // AutoScaleDimensions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RS232_2_mode);
            this.Controls.Add(this.label1);
            this.Name = "Panel_CAN";
            this.Size = new System.Drawing.Size(450, 340);
            this.RS232_2_mode.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
