using System;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_UserRawInput : UserControl
    {
        /// <summary>Raised with the typed text, unchanged, on the Send button or Enter.</summary>
        public event EventHandler<string> RawTextSendRequested;

        public Panel_UserRawInput()
        {
            InitializeComponent();
        }

        private void SendRawText()
        {
            // The input is a ComboBox, not a TextBox, so typing is not counted as a configuration
            // edit; sent texts are kept in its list for resending.
            string text = RawInput.Text;
            if (text.Length > 0 && !RawInput.Items.Contains(text))
            {
                RawInput.Items.Insert(0, text);
            }
            RawTextSendRequested?.Invoke(this, text);
        }

        private void SendRaw_Click(object sender, EventArgs e)
        {
            SendRawText();
        }

        private void RawInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                SendRawText();
            }
        }
    }
}
