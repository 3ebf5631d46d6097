using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_UI : UserControl
    {
        // The button_action token of each KeyAction entry, by index. Entry 0 is the default that
        // Form1 selects while disconnected; a token the device reports and this list lacks is
        // added, so it is written back unchanged.
        private readonly List<string> buttonActionTokens = new List<string> { "none" };

        public event EventHandler BuzzerTestRequested;

        public Panel_UI()
        {
            InitializeComponent();
            BuzzerAction.SelectedIndex = 0;
            KeyAction.SelectedIndex = 0;
        }

        /// <summary>The button_action token of the selected key action; never null.</summary>
        public string ButtonAction
        {
            get
            {
                int index = KeyAction.SelectedIndex;
                return index >= 0 && index < buttonActionTokens.Count ? buttonActionTokens[index] : buttonActionTokens[0];
            }
        }

        public void SetButtonAction(string action)
        {
            if (string.IsNullOrEmpty(action))
            {
                KeyAction.SelectedIndex = 0;
                return;
            }

            int index = buttonActionTokens.FindIndex(token => string.Equals(token, action, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                buttonActionTokens.Add(action);
                index = KeyAction.Items.Add(action);
            }
            KeyAction.SelectedIndex = index;
        }

        private void BuzzerTest_Click(object sender, EventArgs e)
        {
            BuzzerTestRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
