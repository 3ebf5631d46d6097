/*
 * A panel whose constructor only builds one heading label.
 */
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_Idle : UserControl
    {
        public Panel_Idle()
        {
            InitializeComponent();
            
        }
    }
}
