/*
 * The program's image resources. The two logos Panel_CORA shows are not part of the sources, so
 * each is a blank placeholder image of the size the panel shows it at.
 */
using System.Drawing;

namespace CyteTo.Properties
{
    internal static class Resources
    {
        internal static Bitmap conti_field_intelligence => new Bitmap(92, 84);

        internal static Bitmap _202px_Continental_AG_logo => new Bitmap(92, 33);
    }
}
