/*
 * User control that fills its parent. Changing the article selection rewrites the detail text box,
 * which the designer hides. "generic" and "C51014" get fixed detail text, and every other choice
 * leaves the box empty.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_Device : UserControl
    {

        public Panel_Device()
        {
            InitializeComponent();
			this.Dock = DockStyle.Fill;
        }

        private void globalfct_SelectedIndexChanged(object sender, EventArgs e)
        {
            rTBproduct.Text = "";
            if (String.Equals(globalfct.Text, "generic", StringComparison.OrdinalIgnoreCase))
            {
                rTBproduct.Text = "Details:" + Environment.NewLine + "Configure all parameter manually";
            }
            if (String.Equals(globalfct.Text, "C51014", StringComparison.OrdinalIgnoreCase))
            {
                rTBproduct.Text = "Details:" + Environment.NewLine + "\"5.0 Sky\" (1xRS232)";
            }
            
        }
    }
}
