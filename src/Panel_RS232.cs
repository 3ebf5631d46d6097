/*
 * Builds a settings panel with one tab per serial port; each tab holds line parameters, a protocol
 * choice, a collect time, a storage format, and a GPS sample rate with a status box. Whenever a
 * protocol combo box changes, ApplyProtocolState recomputes both ports. The option table decides
 * whether each port's line settings are enabled, and a GPS/GNSS selection shows the status box and
 * sample-rate controls. Two volatile flags keep the last GPS/GNSS state per port, so other threads
 * can query it and the change event fires only on a flip. Status text from any thread is
 * marshalled onto the UI thread before it reaches a visible status box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_RS232 : UserControl
    {
        private const string GpsGnssProtocolName = "GPS/GNSS (NMEA)";
        /// <summary>
        /// Fills both protocol combo boxes and gives the UI mode for the selected or typed text.
        /// The first entry is also the fallback for unmatched text, so reordering the table changes
        /// what free-typed text does.
        /// </summary>
        private static readonly Rs232ProtocolOption[] ProtocolOptions =
        {
            new Rs232ProtocolOption("Raw UART", Rs232ProtocolUiMode.ShowAllEnabled),
            new Rs232ProtocolOption(GpsGnssProtocolName, Rs232ProtocolUiMode.ShowAllEnabled),
            new Rs232ProtocolOption("Predefined sensor", Rs232ProtocolUiMode.ShowAllDisabled)
        };

        /// <summary>
        /// Last GPS/GNSS state per port, written by ApplyProtocolState. The fields are volatile so
        /// that reads of IsGpsGnssProtocolSelected from other threads see the latest write.
        /// </summary>
        private volatile bool _port1GpsGnssActive;
        private volatile bool _port2GpsGnssActive;

        private IContainer components;
        private TabControl RS232_2_mode;
        private TabPage tabPage1;
        private Label label2;
        public ComboBox RS232_1_Baud;
        public Label Labelbroker;
        public Label label4;
        public Label label3;
        internal Label Label10;
        private TabPage tabPage2;
        public Label label1;
        public ComboBox RS232_1_Parity;
        public ComboBox RS232_1_Bits;
        public ComboBox RS232_1_stop;
        public ComboBox RS232_1_flow;
        public ComboBox RS232_2_stop;
        public ComboBox RS232_2_Parity;
        public ComboBox RS232_2_Bits;
        private Label label5;
        public ComboBox RS232_2_Baud;
        public Label label6;
        public Label label7;
        public Label label8;
        public ComboBox RS232_1_prot;
        internal Label label9;
        public ComboBox RS232_2_prot;
        internal Label label11;
        public ComboBox RS232_1_mode;
        internal Label label12;
        public ComboBox comboBox2;
        internal Label label13;
        public ComboBox RS232_2_flow;
        internal Label label14;
        internal Label ProtLabel1;
        private RichTextBox ProtInfo1;
        internal Label ProtLabel2;
        private RichTextBox ProtInfo2;
        public ComboBox GPSsamplerate1;
        public Label GPSrate1;
        public ComboBox GPSsamplerate2;
        public Label label15;
        public Label label16;
        protected internal TextBox collecttime1;
        protected internal TextBox collecttime2;
        public Label label17;
        public Label label19;
        public Label label18;
        public ComboBox RS232_1_format;
        internal Label label20;
        public ComboBox RS232_2_format;
        internal Label label21;

        /// <summary>
        /// Raised from ApplyProtocolState only when the GPS/GNSS state of at least one port flips,
        /// not on every protocol edit.
        /// </summary>
        public event EventHandler GpsGnssProtocolSelectionChanged;

        public Panel_RS232()
        {
            // Must run first: ConfigureProtocolBoxes uses the controls created here and replaces
            // the protocol items set here.
            InitializeComponent();
            ConfigureProtocolBoxes();
        }

        public bool IsGpsGnssProtocolSelected
        {
            // True when either port has GPS/GNSS selected; for example, Raw UART on port 1 and
            // GPS/GNSS on port 2 gives true.
            get { return _port1GpsGnssActive || _port2GpsGnssActive; }
        }

        public void ShowGpsGnssStatusSample(string text)
        {
            // Without a handle BeginInvoke cannot marshal, so samples that arrive before the
            // control has a handle, or after disposal, are dropped.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Re-enters this method on the UI thread without waiting. The flags are checked
                // again there, because the selection may change in between.
                BeginInvoke((Action)(() => ShowGpsGnssStatusSample(text)));
                return;
            }

            // When both ports are GPS/GNSS, both boxes get the same text; a port without it keeps
            // its box hidden and empty.
            if (_port1GpsGnssActive)
            {
                SetProtocolInfoText(ProtInfo1, text);
            }

            if (_port2GpsGnssActive)
            {
                SetProtocolInfoText(ProtInfo2, text);
            }
        }

        public void SetPortTabsVisible(bool port1Enabled, bool port2Enabled)
        {
            bool hasPort1 = RS232_2_mode.TabPages.Contains(tabPage1);
            bool hasPort2 = RS232_2_mode.TabPages.Contains(tabPage2);
            // Returns early when the tab set already matches, so the selection and layout are left
            // untouched.
            if (hasPort1 == port1Enabled && hasPort2 == port2Enabled)
            {
                return;
            }

            // Clearing the pages drops the selection, so the current tab is captured first and
            // restored if it is still present. Otherwise the first remaining tab is selected; with
            // both ports off, the control is left empty.
            TabPage previousTab = RS232_2_mode.SelectedTab;
            RS232_2_mode.SuspendLayout();
            try
            {
                RS232_2_mode.TabPages.Clear();
                if (port1Enabled)
                {
                    RS232_2_mode.TabPages.Add(tabPage1);
                }
                if (port2Enabled)
                {
                    RS232_2_mode.TabPages.Add(tabPage2);
                }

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
                // Sits in finally so layout resumes even if adding a page throws.
                RS232_2_mode.ResumeLayout();
            }
        }

        private void ConfigureProtocolBoxes()
        {
            ConfigureProtocolComboBox(RS232_1_prot);
            ConfigureProtocolComboBox(RS232_2_prot);
            ConfigureProtocolInfoBox(ProtInfo1);
            ConfigureProtocolInfoBox(ProtInfo2);

            // Both SelectedIndexChanged and TextChanged are handled because the boxes are
            // editable: typing a name changes Text without changing the index, and the lookup goes
            // by Text.
            RS232_1_prot.SelectedIndexChanged += ProtocolComboBox_SelectedIndexChanged;
            RS232_2_prot.SelectedIndexChanged += ProtocolComboBox_SelectedIndexChanged;
            RS232_1_prot.TextChanged += ProtocolComboBox_SelectedIndexChanged;
            RS232_2_prot.TextChanged += ProtocolComboBox_SelectedIndexChanged;
            label9.Visible = true;
            label11.Visible = true;

            // Sets the initial state. Both boxes start on Raw UART, so the flags stay false and no
            // event is raised.
            ApplyProtocolState();
        }

        private static void ConfigureProtocolComboBox(ComboBox comboBox)
        {
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            // Replaces the designer items, including Char terminated, with the three names from
            // ProtocolOptions, so only those can be picked from the list.
            comboBox.Items.AddRange(ProtocolOptions.Select(option => option.DisplayName).ToArray());
            // DropDown keeps the box editable, so its text may match no option at all.
            comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            comboBox.Visible = true;

            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }

            comboBox.EndUpdate();
        }

        private static void ConfigureProtocolInfoBox(RichTextBox infoBox)
        {
            // Read-only, without scroll bars or wrapping, and skipped by Tab; the monospaced font
            // keeps the columns of status lines aligned.
            infoBox.ReadOnly = true;
            infoBox.ScrollBars = RichTextBoxScrollBars.None;
            infoBox.WordWrap = false;
            infoBox.TabStop = false;
            infoBox.Font = new Font("Consolas", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
            infoBox.BackColor = SystemColors.Window;
        }

        private void ProtocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyProtocolState();
        }

        /// <summary>
        /// Also wired by the designer to port 2's box, alongside the shared handler, so a port 2
        /// index change runs ApplyProtocolState twice. The second run finds the flags unchanged and
        /// raises no event.
        /// </summary>
        private void RS232_2_prot_SelectedIndexChanged(object sender, EventArgs e)
        {
            ApplyProtocolState();
        }

        /// <summary>
        /// Recomputes both ports from their current text, whichever box changed. The mode and flow
        /// boxes are in the managed lists; sample rate, collect time and storage format are not.
        /// </summary>
        private void ApplyProtocolState()
        {
            ApplyProtocolState(CreatePortUiGroup(
                RS232_1_prot,
                RS232_1_Baud,
                RS232_1_Bits,
                RS232_1_Parity,
                RS232_1_stop,
                RS232_1_mode,
                RS232_1_flow));
            ApplyProtocolState(CreatePortUiGroup(
                RS232_2_prot,
                RS232_2_Baud,
                RS232_2_Bits,
                RS232_2_Parity,
                RS232_2_stop,
                comboBox2,
                RS232_2_flow));

            var port1GpsGnssActive = ApplyGpsGnssState(RS232_1_prot, ProtLabel1, ProtInfo1, GPSrate1, GPSsamplerate1);
            var port2GpsGnssActive = ApplyGpsGnssState(RS232_2_prot, ProtLabel2, ProtInfo2, label15, GPSsamplerate2);

            // Both flags are stored before the event is raised, so handlers reading
            // IsGpsGnssProtocolSelected see the new state.
            if (port1GpsGnssActive != _port1GpsGnssActive || port2GpsGnssActive != _port2GpsGnssActive)
            {
                _port1GpsGnssActive = port1GpsGnssActive;
                _port2GpsGnssActive = port2GpsGnssActive;
                GpsGnssProtocolSelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static Rs232PortUiGroup CreatePortUiGroup(
            ComboBox protocolComboBox,
            params Control[] managedControls)
        {
            return new Rs232PortUiGroup(protocolComboBox, managedControls);
        }

        /// <summary>
        /// Managed controls are always made visible; only Enabled depends on the option. Predefined
        /// sensor maps to ShowAllDisabled, so baud, bits, parity, stop, mode and flow stay visible
        /// but greyed.
        /// </summary>
        private static void ApplyProtocolState(Rs232PortUiGroup portUiGroup)
        {
            var isShowAllEnabled = FindProtocolOption(portUiGroup.ProtocolComboBox.Text).UiMode == Rs232ProtocolUiMode.ShowAllEnabled;

            foreach (var control in portUiGroup.ManagedControls)
            {
                control.Visible = true;
                control.Enabled = isShowAllEnabled;
            }
        }

        private static Rs232ProtocolOption FindProtocolOption(string displayName)
        {
            // Matches the display name exactly, ignoring case. Empty or unmatched text, such as
            // GPS/NMEA, falls back to the first option, Raw UART.
            return ProtocolOptions.FirstOrDefault(option => string.Equals(option.DisplayName, displayName, StringComparison.OrdinalIgnoreCase))
                ?? ProtocolOptions[0];
        }

        /// <summary>
        /// Returns whether the port is GPS/GNSS and shows or hides the status label, status box and
        /// sample-rate controls to match; the label texts are rewritten on each call.
        /// </summary>
        private static bool ApplyGpsGnssState(ComboBox protocolComboBox, Label protocolLabel, RichTextBox infoBox, Label sampleRateLabel, ComboBox sampleRateBox)
        {
            var isGpsGnss = IsGpsGnssProtocol(protocolComboBox.Text);

            protocolLabel.Text = "GPS/GNSS:";
            protocolLabel.Visible = isGpsGnss;
            infoBox.Visible = isGpsGnss;
            infoBox.ReadOnly = true;
            sampleRateLabel.Text = "Sample rate";
            sampleRateLabel.Visible = isGpsGnss;
            sampleRateBox.Visible = isGpsGnss;
            sampleRateBox.Enabled = isGpsGnss;
            if (!isGpsGnss)
            {
                // Clearing when GPS/GNSS is left means an old sample is not shown if the port
                // switches back before new text arrives.
                infoBox.Clear();
            }

            return isGpsGnss;
        }

        private static bool IsGpsGnssProtocol(string displayName)
        {
            // Also accepts GPS/NMEA, which is not in the list but can be typed into the editable
            // box. That text counts as GPS/GNSS here, while FindProtocolOption resolves it to Raw
            // UART, so the line settings stay enabled.
            return string.Equals(displayName, GpsGnssProtocolName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(displayName, "GPS/NMEA", StringComparison.OrdinalIgnoreCase);
        }

        private static void SetProtocolInfoText(RichTextBox infoBox, string text)
        {
            if (infoBox == null)
            {
                return;
            }

            // Null text clears the box. The caret moves to the start so the first characters stay
            // in view, since the box has no scroll bars.
            infoBox.Text = text ?? string.Empty;
            infoBox.SelectionStart = 0;
            infoBox.SelectionLength = 0;
        }

        private void RS232_2_Parity_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void label8_Click(object sender, EventArgs e)
        {

        }

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        private void ProtLabel1_Click(object sender, EventArgs e)
        {

        }

        private void GPSsamplerate1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void GPSrate1_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout code. The protocol box items set here are replaced by ConfigureProtocolBoxes, and
        /// label11 starts hidden but is made visible there.
        /// </summary>
        private void InitializeComponent()
        {
            this.RS232_2_mode = new TabControl();
            this.tabPage1 = new TabPage();
            this.RS232_1_format = new ComboBox();
            this.label20 = new Label();
            this.label19 = new Label();
            this.collecttime1 = new TextBox();
            this.label16 = new Label();
            this.GPSsamplerate1 = new ComboBox();
            this.GPSrate1 = new Label();
            this.ProtLabel1 = new Label();
            this.ProtInfo1 = new RichTextBox();
            this.RS232_1_mode = new ComboBox();
            this.label12 = new Label();
            this.RS232_1_prot = new ComboBox();
            this.label9 = new Label();
            this.RS232_1_flow = new ComboBox();
            this.RS232_1_stop = new ComboBox();
            this.RS232_1_Parity = new ComboBox();
            this.RS232_1_Bits = new ComboBox();
            this.label2 = new Label();
            this.RS232_1_Baud = new ComboBox();
            this.Labelbroker = new Label();
            this.label4 = new Label();
            this.label3 = new Label();
            this.Label10 = new Label();
            this.tabPage2 = new TabPage();
            this.RS232_2_format = new ComboBox();
            this.label21 = new Label();
            this.label18 = new Label();
            this.collecttime2 = new TextBox();
            this.label17 = new Label();
            this.GPSsamplerate2 = new ComboBox();
            this.label15 = new Label();
            this.ProtLabel2 = new Label();
            this.ProtInfo2 = new RichTextBox();
            this.RS232_2_flow = new ComboBox();
            this.label14 = new Label();
            this.comboBox2 = new ComboBox();
            this.label13 = new Label();
            this.RS232_2_prot = new ComboBox();
            this.label11 = new Label();
            this.RS232_2_stop = new ComboBox();
            this.RS232_2_Parity = new ComboBox();
            this.RS232_2_Bits = new ComboBox();
            this.label5 = new Label();
            this.RS232_2_Baud = new ComboBox();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label1 = new Label();
            this.RS232_2_mode.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            //
            // RS232_2_mode
            //
            this.RS232_2_mode.Controls.Add(this.tabPage1);
            this.RS232_2_mode.Controls.Add(this.tabPage2);
            this.RS232_2_mode.Location = new Point(15, 40);
            this.RS232_2_mode.Name = "RS232_2_mode";
            this.RS232_2_mode.SelectedIndex = 0;
            this.RS232_2_mode.Size = new Size(413, 290);
            this.RS232_2_mode.TabIndex = 140;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this.RS232_1_format);
            this.tabPage1.Controls.Add(this.label20);
            this.tabPage1.Controls.Add(this.label19);
            this.tabPage1.Controls.Add(this.collecttime1);
            this.tabPage1.Controls.Add(this.label16);
            this.tabPage1.Controls.Add(this.GPSsamplerate1);
            this.tabPage1.Controls.Add(this.GPSrate1);
            this.tabPage1.Controls.Add(this.ProtLabel1);
            this.tabPage1.Controls.Add(this.ProtInfo1);
            this.tabPage1.Controls.Add(this.RS232_1_mode);
            this.tabPage1.Controls.Add(this.label12);
            this.tabPage1.Controls.Add(this.RS232_1_prot);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.RS232_1_flow);
            this.tabPage1.Controls.Add(this.RS232_1_stop);
            this.tabPage1.Controls.Add(this.RS232_1_Parity);
            this.tabPage1.Controls.Add(this.RS232_1_Bits);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.RS232_1_Baud);
            this.tabPage1.Controls.Add(this.Labelbroker);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.Label10);
            this.tabPage1.Location = new Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(405, 264);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "RS232 - 1";
            this.tabPage1.UseVisualStyleBackColor = true;
            //
            // RS232_1_format
            //
            this.RS232_1_format.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.RS232_1_format.FormattingEnabled = true;
            this.RS232_1_format.Items.AddRange(new object[] { "OFF", "RAW", "Timestamp Ascii", "Timestamp Hex", "Count", "Lorsatec HEX" });
            this.RS232_1_format.Location = new Point(271, 125);
            this.RS232_1_format.Name = "RS232_1_format";
            this.RS232_1_format.Size = new Size(84, 21);
            this.RS232_1_format.TabIndex = 164;
            this.RS232_1_format.Text = "RAW";
            //
            // label20
            //
            this.label20.AutoSize = true;
            this.label20.ForeColor = SystemColors.ControlText;
            this.label20.Location = new Point(191, 128);
            this.label20.Name = "label20";
            this.label20.Size = new Size(79, 13);
            this.label20.TabIndex = 163;
            this.label20.Text = "Storage Format";
            //
            // label19
            //
            this.label19.AutoSize = true;
            this.label19.Location = new Point(161, 131);
            this.label19.Name = "label19";
            this.label19.Size = new Size(20, 13);
            this.label19.TabIndex = 162;
            this.label19.Text = "ms";
            //
            // collecttime1
            //
            this.collecttime1.Location = new Point(85, 128);
            this.collecttime1.Name = "collecttime1";
            this.collecttime1.Size = new Size(70, 20);
            this.collecttime1.TabIndex = 151;
            this.collecttime1.Text = "100";
            //
            // label16
            //
            this.label16.AutoSize = true;
            this.label16.Location = new Point(6, 131);
            this.label16.Name = "label16";
            this.label16.Size = new Size(61, 13);
            this.label16.TabIndex = 150;
            this.label16.Text = "Collect time";
            //
            // GPSsamplerate1
            //
            this.GPSsamplerate1.FormattingEnabled = true;
            this.GPSsamplerate1.Items.AddRange(new object[] { "1 Hz", "5 Hz", "10 Hz" });
            this.GPSsamplerate1.Location = new Point(85, 172);
            this.GPSsamplerate1.Name = "GPSsamplerate1";
            this.GPSsamplerate1.Size = new Size(70, 21);
            this.GPSsamplerate1.TabIndex = 149;
            this.GPSsamplerate1.Text = "1 Hz";
            this.GPSsamplerate1.SelectedIndexChanged += new EventHandler(this.GPSsamplerate1_SelectedIndexChanged);
            //
            // GPSrate1
            //
            this.GPSrate1.AutoSize = true;
            this.GPSrate1.Location = new Point(5, 175);
            this.GPSrate1.Name = "GPSrate1";
            this.GPSrate1.Size = new Size(63, 13);
            this.GPSrate1.TabIndex = 148;
            this.GPSrate1.Text = "Sample rate";
            this.GPSrate1.Click += new EventHandler(this.GPSrate1_Click);
            //
            // ProtLabel1
            //
            this.ProtLabel1.AutoSize = true;
            this.ProtLabel1.ForeColor = SystemColors.ControlText;
            this.ProtLabel1.Location = new Point(3, 200);
            this.ProtLabel1.Name = "ProtLabel1";
            this.ProtLabel1.Size = new Size(67, 13);
            this.ProtLabel1.TabIndex = 147;
            this.ProtLabel1.Text = "GPS/GNSS:";
            this.ProtLabel1.Visible = false;
            this.ProtLabel1.Click += new EventHandler(this.ProtLabel1_Click);
            //
            // ProtInfo1
            //
            this.ProtInfo1.Location = new Point(85, 199);
            this.ProtInfo1.Name = "ProtInfo1";
            this.ProtInfo1.Size = new Size(303, 58);
            this.ProtInfo1.TabIndex = 146;
            this.ProtInfo1.Text = "";
            //
            // RS232_1_mode
            //
            this.RS232_1_mode.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.RS232_1_mode.FormattingEnabled = true;
            this.RS232_1_mode.Items.AddRange(new object[] { "RS232", "RS485", "I/O Mode" });
            this.RS232_1_mode.Location = new Point(271, 38);
            this.RS232_1_mode.Name = "RS232_1_mode";
            this.RS232_1_mode.Size = new Size(84, 21);
            this.RS232_1_mode.TabIndex = 145;
            this.RS232_1_mode.Text = "RS232";
            //
            // label12
            //
            this.label12.AutoSize = true;
            this.label12.ForeColor = SystemColors.ControlText;
            this.label12.Location = new Point(191, 41);
            this.label12.Name = "label12";
            this.label12.Size = new Size(34, 13);
            this.label12.TabIndex = 144;
            this.label12.Text = "Mode";
            //
            // RS232_1_prot
            //
            this.RS232_1_prot.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.RS232_1_prot.FormattingEnabled = true;
            this.RS232_1_prot.Items.AddRange(new object[] { "Raw UART", GpsGnssProtocolName, "Char terminated", "Predefined sensor" });
            this.RS232_1_prot.Location = new Point(85, 9);
            this.RS232_1_prot.Name = "RS232_1_prot";
            this.RS232_1_prot.Size = new Size(140, 21);
            this.RS232_1_prot.TabIndex = 143;
            this.RS232_1_prot.Text = "Raw UART";
            //
            // label9
            //
            this.label9.AutoSize = true;
            this.label9.ForeColor = SystemColors.ControlText;
            this.label9.Location = new Point(5, 12);
            this.label9.Name = "label9";
            this.label9.Size = new Size(48, 13);
            this.label9.TabIndex = 142;
            this.label9.Text = "Protocoll";
            //
            // RS232_1_flow
            //
            this.RS232_1_flow.FormattingEnabled = true;
            this.RS232_1_flow.Items.AddRange(new object[] { "none", "RTC/CTS", "Xon/Xoff" });
            this.RS232_1_flow.Location = new Point(271, 95);
            this.RS232_1_flow.Name = "RS232_1_flow";
            this.RS232_1_flow.Size = new Size(70, 21);
            this.RS232_1_flow.TabIndex = 141;
            this.RS232_1_flow.Text = "none";
            //
            // RS232_1_stop
            //
            this.RS232_1_stop.FormattingEnabled = true;
            this.RS232_1_stop.Items.AddRange(new object[] { "1", "1.5", "2" });
            this.RS232_1_stop.Location = new Point(85, 99);
            this.RS232_1_stop.Name = "RS232_1_stop";
            this.RS232_1_stop.Size = new Size(70, 21);
            this.RS232_1_stop.TabIndex = 140;
            this.RS232_1_stop.Text = "1";
            //
            // RS232_1_Parity
            //
            this.RS232_1_Parity.FormattingEnabled = true;
            this.RS232_1_Parity.Items.AddRange(new object[] { "none", "odd", "even" });
            this.RS232_1_Parity.Location = new Point(271, 68);
            this.RS232_1_Parity.Name = "RS232_1_Parity";
            this.RS232_1_Parity.Size = new Size(70, 21);
            this.RS232_1_Parity.TabIndex = 139;
            this.RS232_1_Parity.Text = "none";
            //
            // RS232_1_Bits
            //
            this.RS232_1_Bits.FormattingEnabled = true;
            this.RS232_1_Bits.Items.AddRange(new object[] { "8", "7" });
            this.RS232_1_Bits.Location = new Point(85, 68);
            this.RS232_1_Bits.Name = "RS232_1_Bits";
            this.RS232_1_Bits.Size = new Size(70, 21);
            this.RS232_1_Bits.TabIndex = 138;
            this.RS232_1_Bits.Text = "8";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(5, 43);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 13);
            this.label2.TabIndex = 54;
            this.label2.Text = "Baud rate";
            //
            // RS232_1_Baud
            //
            this.RS232_1_Baud.FormattingEnabled = true;
            this.RS232_1_Baud.Items.AddRange(new object[] { "1.000.000", "921.600", "460.800", "230.400", "115.200", "57.600", "38.400", "19.200", "9.600", "4.800", "2.400", "1.200", "600", "300" });
            this.RS232_1_Baud.Location = new Point(85, 38);
            this.RS232_1_Baud.Name = "RS232_1_Baud";
            this.RS232_1_Baud.Size = new Size(70, 21);
            this.RS232_1_Baud.TabIndex = 53;
            this.RS232_1_Baud.Text = "9.600";
            //
            // Labelbroker
            //
            this.Labelbroker.AutoSize = true;
            this.Labelbroker.Location = new Point(5, 71);
            this.Labelbroker.Name = "Labelbroker";
            this.Labelbroker.Size = new Size(49, 13);
            this.Labelbroker.TabIndex = 60;
            this.Labelbroker.Text = "Data bits";
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new Point(5, 102);
            this.label4.Name = "label4";
            this.label4.Size = new Size(48, 13);
            this.label4.TabIndex = 135;
            this.label4.Text = "Stop bits";
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new Point(191, 71);
            this.label3.Name = "label3";
            this.label3.Size = new Size(58, 13);
            this.label3.TabIndex = 62;
            this.label3.Text = "Data parity";
            //
            // Label10
            //
            this.Label10.AutoSize = true;
            this.Label10.ForeColor = SystemColors.ControlText;
            this.Label10.Location = new Point(191, 98);
            this.Label10.Name = "Label10";
            this.Label10.Size = new Size(64, 13);
            this.Label10.TabIndex = 131;
            this.Label10.Text = "Flow control";
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add(this.RS232_2_format);
            this.tabPage2.Controls.Add(this.label21);
            this.tabPage2.Controls.Add(this.label18);
            this.tabPage2.Controls.Add(this.collecttime2);
            this.tabPage2.Controls.Add(this.label17);
            this.tabPage2.Controls.Add(this.GPSsamplerate2);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.ProtLabel2);
            this.tabPage2.Controls.Add(this.ProtInfo2);
            this.tabPage2.Controls.Add(this.RS232_2_flow);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.comboBox2);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.RS232_2_prot);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.RS232_2_stop);
            this.tabPage2.Controls.Add(this.RS232_2_Parity);
            this.tabPage2.Controls.Add(this.RS232_2_Bits);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.RS232_2_Baud);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Location = new Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(405, 264);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "RS232 - 2";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Click += new EventHandler(this.tabPage2_Click);
            //
            // RS232_2_format
            //
            this.RS232_2_format.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.RS232_2_format.FormattingEnabled = true;
            this.RS232_2_format.Items.AddRange(new object[] { "OFF", "RAW", "Timestamp Ascii", "Timestamp Hex", "Count", "Lorsatec HEX" });
            this.RS232_2_format.Location = new Point(276, 128);
            this.RS232_2_format.Name = "RS232_2_format";
            this.RS232_2_format.Size = new Size(84, 21);
            this.RS232_2_format.TabIndex = 166;
            this.RS232_2_format.Text = "RAW";
            //
            // label21
            //
            this.label21.AutoSize = true;
            this.label21.ForeColor = SystemColors.ControlText;
            this.label21.Location = new Point(196, 131);
            this.label21.Name = "label21";
            this.label21.Size = new Size(79, 13);
            this.label21.TabIndex = 165;
            this.label21.Text = "Storage Format";
            //
            // label18
            //
            this.label18.AutoSize = true;
            this.label18.Location = new Point(161, 131);
            this.label18.Name = "label18";
            this.label18.Size = new Size(20, 13);
            this.label18.TabIndex = 161;
            this.label18.Text = "ms";
            //
            // collecttime2
            //
            this.collecttime2.Location = new Point(85, 128);
            this.collecttime2.Name = "collecttime2";
            this.collecttime2.Size = new Size(70, 20);
            this.collecttime2.TabIndex = 160;
            this.collecttime2.Text = "100";
            //
            // label17
            //
            this.label17.AutoSize = true;
            this.label17.Location = new Point(6, 131);
            this.label17.Name = "label17";
            this.label17.Size = new Size(61, 13);
            this.label17.TabIndex = 159;
            this.label17.Text = "Collect time";
            //
            // GPSsamplerate2
            //
            this.GPSsamplerate2.FormattingEnabled = true;
            this.GPSsamplerate2.Items.AddRange(new object[] { "1 Hz", "5 Hz", "10 Hz" });
            this.GPSsamplerate2.Location = new Point(86, 163);
            this.GPSsamplerate2.Name = "GPSsamplerate2";
            this.GPSsamplerate2.Size = new Size(70, 21);
            this.GPSsamplerate2.TabIndex = 158;
            this.GPSsamplerate2.Text = "1 Hz";
            //
            // label15
            //
            this.label15.AutoSize = true;
            this.label15.Location = new Point(6, 166);
            this.label15.Name = "label15";
            this.label15.Size = new Size(63, 13);
            this.label15.TabIndex = 157;
            this.label15.Text = "Sample rate";
            //
            // ProtLabel2
            //
            this.ProtLabel2.AutoSize = true;
            this.ProtLabel2.ForeColor = SystemColors.ControlText;
            this.ProtLabel2.Location = new Point(3, 196);
            this.ProtLabel2.Name = "ProtLabel2";
            this.ProtLabel2.Size = new Size(67, 13);
            this.ProtLabel2.TabIndex = 156;
            this.ProtLabel2.Text = "GPS/GNSS:";
            this.ProtLabel2.Visible = false;
            //
            // ProtInfo2
            //
            this.ProtInfo2.Location = new Point(85, 196);
            this.ProtInfo2.Name = "ProtInfo2";
            this.ProtInfo2.Size = new Size(303, 64);
            this.ProtInfo2.TabIndex = 155;
            this.ProtInfo2.Text = "";
            //
            // RS232_2_flow
            //
            this.RS232_2_flow.FormattingEnabled = true;
            this.RS232_2_flow.Items.AddRange(new object[] { "none", "RTC/CTS", "Xon/Xoff" });
            this.RS232_2_flow.Location = new Point(276, 96);
            this.RS232_2_flow.Name = "RS232_2_flow";
            this.RS232_2_flow.Size = new Size(70, 21);
            this.RS232_2_flow.TabIndex = 154;
            this.RS232_2_flow.Text = "none";
            //
            // label14
            //
            this.label14.AutoSize = true;
            this.label14.ForeColor = SystemColors.ControlText;
            this.label14.Location = new Point(196, 99);
            this.label14.Name = "label14";
            this.label14.Size = new Size(64, 13);
            this.label14.TabIndex = 153;
            this.label14.Text = "Flow control";
            //
            // comboBox2
            //
            this.comboBox2.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] { "RS232", "RS485", "I/O Mode" });
            this.comboBox2.Location = new Point(276, 38);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new Size(84, 21);
            this.comboBox2.TabIndex = 152;
            this.comboBox2.Text = "RS232";
            //
            // label13
            //
            this.label13.AutoSize = true;
            this.label13.ForeColor = SystemColors.ControlText;
            this.label13.Location = new Point(196, 41);
            this.label13.Name = "label13";
            this.label13.Size = new Size(34, 13);
            this.label13.TabIndex = 151;
            this.label13.Text = "Mode";
            //
            // RS232_2_prot
            //
            this.RS232_2_prot.AutoCompleteCustomSource.AddRange(new string[] { "Raw UART", "GPS/NMEA" });
            this.RS232_2_prot.FormattingEnabled = true;
            this.RS232_2_prot.Items.AddRange(new object[] { "Raw UART", GpsGnssProtocolName, "Char terminated", "Predefined sensor" });
            this.RS232_2_prot.Location = new Point(85, 8);
            this.RS232_2_prot.Name = "RS232_2_prot";
            this.RS232_2_prot.Size = new Size(130, 21);
            this.RS232_2_prot.TabIndex = 150;
            this.RS232_2_prot.Text = "Raw UART";
            this.RS232_2_prot.SelectedIndexChanged += new EventHandler(this.RS232_2_prot_SelectedIndexChanged);
            //
            // label11
            //
            this.label11.AutoSize = true;
            this.label11.ForeColor = SystemColors.ControlText;
            this.label11.Location = new Point(5, 11);
            this.label11.Name = "label11";
            this.label11.Size = new Size(48, 13);
            this.label11.TabIndex = 149;
            this.label11.Text = "Protocoll";
            this.label11.Visible = false;
            //
            // RS232_2_stop
            //
            this.RS232_2_stop.FormattingEnabled = true;
            this.RS232_2_stop.Items.AddRange(new object[] { "1", "1.5", "2" });
            this.RS232_2_stop.Location = new Point(86, 93);
            this.RS232_2_stop.Name = "RS232_2_stop";
            this.RS232_2_stop.Size = new Size(70, 21);
            this.RS232_2_stop.TabIndex = 148;
            this.RS232_2_stop.Text = "1";
            //
            // RS232_2_Parity
            //
            this.RS232_2_Parity.FormattingEnabled = true;
            this.RS232_2_Parity.Items.AddRange(new object[] { "none", "odd", "even" });
            this.RS232_2_Parity.Location = new Point(276, 66);
            this.RS232_2_Parity.Name = "RS232_2_Parity";
            this.RS232_2_Parity.Size = new Size(70, 21);
            this.RS232_2_Parity.TabIndex = 147;
            this.RS232_2_Parity.Text = "none";
            this.RS232_2_Parity.SelectedIndexChanged += new EventHandler(this.RS232_2_Parity_SelectedIndexChanged);
            //
            // RS232_2_Bits
            //
            this.RS232_2_Bits.FormattingEnabled = true;
            this.RS232_2_Bits.Items.AddRange(new object[] { "8", "7" });
            this.RS232_2_Bits.Location = new Point(85, 66);
            this.RS232_2_Bits.Name = "RS232_2_Bits";
            this.RS232_2_Bits.Size = new Size(70, 21);
            this.RS232_2_Bits.TabIndex = 146;
            this.RS232_2_Bits.Text = "8";
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.ForeColor = SystemColors.ControlText;
            this.label5.Location = new Point(5, 41);
            this.label5.Name = "label5";
            this.label5.Size = new Size(53, 13);
            this.label5.TabIndex = 142;
            this.label5.Text = "Baud rate";
            //
            // RS232_2_Baud
            //
            this.RS232_2_Baud.FormattingEnabled = true;
            this.RS232_2_Baud.Items.AddRange(new object[] { "1.000.000", "921.600", "460.800", "230.400", "115.200", "57.600", "38.400", "19.200", "9.600", "4.800", "2.400", "1.200", "600", "300" });
            this.RS232_2_Baud.Location = new Point(85, 36);
            this.RS232_2_Baud.Name = "RS232_2_Baud";
            this.RS232_2_Baud.Size = new Size(70, 21);
            this.RS232_2_Baud.TabIndex = 141;
            this.RS232_2_Baud.Text = "9.600";
            //
            // label6
            //
            this.label6.AutoSize = true;
            this.label6.Location = new Point(5, 69);
            this.label6.Name = "label6";
            this.label6.Size = new Size(49, 13);
            this.label6.TabIndex = 143;
            this.label6.Text = "Data bits";
            //
            // label7
            //
            this.label7.AutoSize = true;
            this.label7.Location = new Point(6, 96);
            this.label7.Name = "label7";
            this.label7.Size = new Size(48, 13);
            this.label7.TabIndex = 145;
            this.label7.Text = "Stop bits";
            //
            // label8
            //
            this.label8.AutoSize = true;
            this.label8.Location = new Point(196, 69);
            this.label8.Name = "label8";
            this.label8.Size = new Size(58, 13);
            this.label8.TabIndex = 144;
            this.label8.Text = "Data parity";
            this.label8.Click += new EventHandler(this.label8_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(173, 20);
            this.label1.TabIndex = 139;
            this.label1.Text = "RS232/RS485 settings";
            //
            // Panel_RS232
            //
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.RS232_2_mode);
            this.Controls.Add(this.label1);
            this.Name = "Panel_RS232";
            this.Size = new Size(450, 340);
            this.RS232_2_mode.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Pairs a protocol display name with the UI mode it applies to the port's line settings;
        /// both values are fixed at construction.
        /// </summary>
        private sealed class Rs232ProtocolOption
        {
            public Rs232ProtocolOption(string displayName, Rs232ProtocolUiMode uiMode)
            {
                DisplayName = displayName;
                UiMode = uiMode;
            }

            public string DisplayName { get; }

            public Rs232ProtocolUiMode UiMode { get; }
        }

        /// <summary>
        /// Groups a port's protocol combo box with the controls whose Enabled state follows it; the
        /// controls array is stored as passed.
        /// </summary>
        private sealed class Rs232PortUiGroup
        {
            public Rs232PortUiGroup(ComboBox protocolComboBox, params Control[] managedControls)
            {
                ProtocolComboBox = protocolComboBox;
                ManagedControls = managedControls;
            }

            public ComboBox ProtocolComboBox { get; }

            public IReadOnlyList<Control> ManagedControls { get; }
        }

        /// <summary>
        /// Both modes keep the managed controls visible; they differ only in whether those controls
        /// are enabled.
        /// </summary>
        private enum Rs232ProtocolUiMode
        {
            ShowAllEnabled = 0,
            ShowAllDisabled = 1
        }
    }
}
