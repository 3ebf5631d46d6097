using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_NotAvailable : UserControl
    {
        public Panel_NotAvailable()
        {
            InitializeComponent();
        }
    }
}
