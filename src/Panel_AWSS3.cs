/*
 * User control whose only content is the designer-built "AWS S3-Buckets" heading label.
 */
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Panel_AWSS3 : UserControl
    {
        public Panel_AWSS3()
        {
            // Creates label1 and adds it to Controls, so label1 is null before this call.
            InitializeComponent();
        }
    }
}
