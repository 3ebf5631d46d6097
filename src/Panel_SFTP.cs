using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_SFTP : UserControl
    {
        private System.ComponentModel.IContainer components;
        public Label label1;
        private Label label2;
        public ComboBox FtpUploadMode;
        protected internal TextBox FtpPort;
        public Label label3;
        protected internal TextBox FtpServer;
        public Label Labelbroker;
        internal CheckBox CheckBox1;
        internal MaskedTextBox FtpPass;
        internal Label Label10;
        protected internal TextBox FtpUser;
        public Label label4;
        private Label label5;
        public ComboBox FtpProtocol;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Label label6;
        private Button FTPtestup;
        private CheckBox includedbg;
        private CheckBox FtpServerEnable;
        private TextBox FtpServerPort;
        private TextBox FtpServerUser;
        private TextBox FtpServerPass;
        private Label label7;
        private Label label8;
        private Label label9;

        public event EventHandler TestUploadRequested;
        public event EventHandler ServerEnabledChanged;

        public Panel_SFTP()
        {
            this.InitializeComponent();
        }
        public bool IncludeDebugOutputEnabled
        {
            get => this.includedbg.Checked;
            set => this.includedbg.Checked = value;
        }

        public bool ServerEnabled
        {
            get => this.FtpServerEnable.Checked;
            set => this.FtpServerEnable.Checked = value;
        }

        public bool ServerToggleEnabled
        {
            get => this.FtpServerEnable.Enabled;
            set => this.FtpServerEnable.Enabled = value;
        }

        /// <summary>The server port; 0 while the text is not a number.</summary>
        public int ServerPort
        {
            get => int.TryParse(this.FtpServerPort.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int port) ? port : 0;
            set => this.FtpServerPort.Text = value.ToString(CultureInfo.InvariantCulture);
        }

        public string ServerUser
        {
            get => this.FtpServerUser.Text;
            set => this.FtpServerUser.Text = value ?? string.Empty;
        }

        public string ServerPassword
        {
            get => this.FtpServerPass.Text;
            set => this.FtpServerPass.Text = value ?? string.Empty;
        }

        /// <summary>
        /// The port must be 1 to 65535. While the server is enabled, user and password must be
        /// non-empty and at most 63 UTF-8 bytes each. The first failing field gets the focus.
        /// </summary>
        public bool ValidateServerSettings()
        {
            if (this.ServerPort < 1 || this.ServerPort > 65535)
            {
                return this.FailOn(this.FtpServerPort);
            }
            if (!this.ServerEnabled)
            {
                return true;
            }
            if (!IsValidCredential(this.ServerUser))
            {
                return this.FailOn(this.FtpServerUser);
            }
            if (!IsValidCredential(this.ServerPassword))
            {
                return this.FailOn(this.FtpServerPass);
            }
            return true;
        }

        private static bool IsValidCredential(string text)
        {
            return text.Length > 0 && Encoding.UTF8.GetByteCount(text) <= 63;
        }

        private bool FailOn(Control control)
        {
            if (this.tabControl1.TabPages.Contains(this.tabPage2))
            {
                this.tabControl1.SelectedTab = this.tabPage2;
            }
            control.Focus();
            return false;
        }

        /// <summary>Shows the client tab for sFTP/FTP upload and the server tab for the FTP server.</summary>
        public void SetProtocolTabVisibility(bool clientVisible, bool serverVisible)
        {
            bool hasClient = this.tabControl1.TabPages.Contains(this.tabPage1);
            bool hasServer = this.tabControl1.TabPages.Contains(this.tabPage2);
            if (hasClient == clientVisible && hasServer == serverVisible)
            {
                return;
            }

            TabPage previousTab = this.tabControl1.SelectedTab;
            this.tabControl1.SuspendLayout();
            try
            {
                this.tabControl1.TabPages.Clear();
                if (clientVisible)
                {
                    this.tabControl1.TabPages.Add(this.tabPage1);
                }
                if (serverVisible)
                {
                    this.tabControl1.TabPages.Add(this.tabPage2);
                }

                if (previousTab != null && this.tabControl1.TabPages.Contains(previousTab))
                {
                    this.tabControl1.SelectedTab = previousTab;
                }
                else if (this.tabControl1.TabPages.Count > 0)
                {
                    this.tabControl1.SelectedIndex = 0;
                }
            }
            finally
            {
                this.tabControl1.ResumeLayout();
            }
        }

        private void FtpServerEnable_CheckedChanged(object sender, EventArgs e)
        {
            this.ServerEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.CheckBox1.Checked)
            {
                this.FtpPass.PasswordChar = '\0';
                return;
            }
            this.FtpPass.PasswordChar = '*';
        }

        private void FTPtestup_Click(object sender, EventArgs e)
        {
            this.TestUploadRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
