/*
 * Every event override lets the base class position its children first, then calls ArrangeEditor
 * so its own bounds win. ArrangeEditor and OnTextBoxResize share one flag so that resizes raised
 * by SetBounds are not handled again while the arranging is running.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyteTo
{
    /// <summary>
    /// NumericUpDown whose embedded edit textbox fills the full client area.
    ///
    /// The edit textbox is rearranged from OnLayout, Resize, Font changed,
    /// Visible changed and Handle creation, and every other child control
    /// (the up/down buttons) is hidden.
    /// </summary>
    [ToolboxItem(true)]
    public class CalibrationNumberBox : NumericUpDown
    {
        /// <summary>
        /// True only while ArrangeEditor runs. Both methods return early when it is set.
        /// </summary>
        private bool _arranging;

        private void ArrangeEditor()
        {
            if (_arranging)
            {
                return;
            }
            // The finally block clears the flag even if SetBounds throws, so later calls are not
            // skipped for good.
            _arranging = true;
            try
            {
                foreach (Control c in Controls)
                {
                    if (c is TextBox tb)
                    {
                        // Turning AutoSize off lets the textbox take the full height instead of a
                        // height set by the font.
                        tb.AutoSize = false;
                        // With a border, a 100x24 client gives a 96x20 textbox at (2,2). Math.Max
                        // stops sizes going negative.
                        int inset = BorderStyle == BorderStyle.None ? 0 : 2;
                        tb.SetBounds(inset, inset,
                            Math.Max(0, ClientSize.Width - 2 * inset),
                            Math.Max(0, ClientSize.Height - 2 * inset));
                    }
                    else
                    {
                        c.Visible = false;
                    }
                }
            }
            finally
            {
                _arranging = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            ArrangeEditor();
        }

        protected override void OnTextBoxResize(object source, EventArgs e)
        {
            // Skipping the base call here stops it from moving the textbox back during our own
            // SetBounds.
            if (_arranging)
            {
                return;
            }
            base.OnTextBoxResize(source, e);
            ArrangeEditor();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeEditor();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ArrangeEditor();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            ArrangeEditor();
            if (Visible)
            {
                Invalidate(true);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ArrangeEditor();
        }
    }
}
