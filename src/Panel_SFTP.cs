using System;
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

        public event EventHandler TestUploadRequested;

        public Panel_SFTP()
        {
            this.InitializeComponent();
        }
        public bool IncludeDebugOutputEnabled
        {
            get => this.includedbg.Checked;
            set => this.includedbg.Checked = value;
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
