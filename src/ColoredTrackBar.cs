/*
 * Draws and drives an owner-painted horizontal slider. The Minimum, Maximum and Value setters keep
 * Minimum <= Value <= Maximum, and every visible change invalidates the control so OnPaint redraws
 * the track, ticks and thumb. Mouse and keyboard input both go through the Value setter, so
 * clamping and the ValueChanged event are handled in one place. ValueToX and SetValueFromMouse map
 * in opposite directions over the same rectangle from GetTrackBounds, and InvertScale flips both,
 * so painting and hit-testing always agree.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyteTo
{
    [DefaultEvent(nameof(ValueChanged))]
    [DefaultProperty(nameof(Value))]
    public class ColoredTrackBar : Control
    {
        private int _minimum;
        private int _value;
        /// <summary>
        /// Set only by a left-button press and cleared by a left-button release; while it is true
        /// and the control still holds mouse capture, every mouse move repositions the thumb.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// When true, Minimum sits at the right end of the track, because both coordinate mappings
        /// use 1 - normalized.
        /// </summary>
        private bool _invertScale;

        public event EventHandler ValueChanged;

        private int _maximum = 100;
        private int _tickFrequency = 10;
        private int _smallChange = 1;
        private int _largeChange = 10;
        private Color _thumbColor = SystemColors.ControlDark;
        private Color _trackColor = Color.FromArgb(150, 150, 150);
        private Color _tickColor = Color.FromArgb(120, 120, 120);

        public ColoredTrackBar()
        {
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer sends all drawing
            // through OnPaint into a back buffer, which avoids flicker. ResizeRedraw repaints on
            // every resize because the track width depends on Width.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            BackColor = Color.Transparent;
            // The control cannot be reached with Tab; it takes keyboard focus when clicked,
            // because OnMouseDown calls Focus.
            TabStop = false;
        }

        [DefaultValue(0)]
        public int Minimum
        {
            get => _minimum;
            set
            {
                if (_minimum == value)
                    return;

                _minimum = value;

                // Raising Minimum past Maximum pulls Maximum up with it, so the range never
                // inverts: Minimum 150 with Maximum 100 leaves both at 150.
                if (_maximum < _minimum)
                    _maximum = _minimum;

                // Assigning the current value again runs it through the clamping setter.
                // ValueChanged fires only if the new range moved it.
                Value = _value;
                Invalidate();
            }
        }

        [DefaultValue(100)]
        public int Maximum
        {
            get => _maximum;
            set
            {
                if (_maximum == value)
                    return;

                _maximum = value;

                // Lowering Maximum below Minimum pulls Minimum down to match.
                if (_minimum > _maximum)
                    _minimum = _maximum;

                Value = _value;
                Invalidate();
            }
        }

        [DefaultValue(0)]
        public int Value
        {
            get => _value;
            set
            {
                // Out-of-range values are clamped, not rejected: with a range of 0..100, setting
                // 130 stores 100.
                int clampedValue = Clamp(value, _minimum, _maximum);

                // The early return means ValueChanged fires only when the stored value actually
                // changes.
                if (_value == clampedValue)
                    return;

                _value = clampedValue;
                Invalidate();
                OnValueChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(10)]
        public int TickFrequency
        {
            get => _tickFrequency;
            set
            {
                // A zero or negative frequency becomes 1, so the tick loop in DrawTicks always
                // advances.
                int newValue = value <= 0 ? 1 : value;

                if (_tickFrequency == newValue)
                    return;

                _tickFrequency = newValue;
                Invalidate();
            }
        }

        [DefaultValue(1)]
        public int SmallChange
        {
            get => _smallChange;
            // A non-positive step becomes 1, so each key press moves the value by at least one
            // unit.
            set => _smallChange = value <= 0 ? 1 : value;
        }

        [DefaultValue(10)]
        public int LargeChange
        {
            get => _largeChange;
            set => _largeChange = value <= 0 ? 1 : value;
        }

        [DefaultValue(false)]
        public bool InvertScale
        {
            get => _invertScale;
            set
            {
                if (_invertScale == value)
                    return;

                _invertScale = value;
                Invalidate();
            }
        }

        public Color ThumbColor
        {
            get => _thumbColor;
            set
            {
                if (_thumbColor == value)
                    return;

                _thumbColor = value;
                Invalidate();
            }
        }

        public Color TrackColor
        {
            get => _trackColor;
            set
            {
                if (_trackColor == value)
                    return;

                _trackColor = value;
                Invalidate();
            }
        }

        public Color TickColor
        {
            get => _tickColor;
            set
            {
                if (_tickColor == value)
                    return;

                _tickColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The default width of 205 leaves a 183-pixel track after the 11-pixel margins that
        /// GetTrackBounds applies on each side.
        /// </summary>
        protected override Size DefaultSize => new Size(205, 45);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            PaintBackground(g);

            Rectangle trackBounds = GetTrackBounds();
            // This is the vertical centre of the 4-pixel track rectangle, which is Top + 2.
            int trackY = trackBounds.Top + trackBounds.Height / 2;

            using (Pen trackPen = new Pen(_trackColor, 4f))
            {
                trackPen.StartCap = LineCap.Round;
                trackPen.EndCap = LineCap.Round;
                g.DrawLine(trackPen, trackBounds.Left, trackY, trackBounds.Right, trackY);
            }

            DrawTicks(g, trackBounds, trackY);
            DrawThumb(g, trackBounds, trackY);

            if (Focused)
                ControlPaint.DrawFocusRectangle(g, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button != MouseButtons.Left)
                return;

            Focus();
            _dragging = true;
            // Capturing the mouse keeps MouseMove and MouseUp events arriving when the pointer
            // leaves the control during a drag.
            Capture = true;
            // A press moves the thumb straight to the clicked point instead of waiting for a drag.
            SetValueFromMouse(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_dragging && Capture)
                SetValueFromMouse(e.X);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button != MouseButtons.Left)
                return;

            _dragging = false;
            Capture = false;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down)
            {
                // On a normal scale Left and Down decrease the value. With InvertScale the minimum
                // is on the right, so the sign flips and Left still moves the thumb left.
                Value += _invertScale ? _smallChange : -_smallChange;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up)
            {
                Value += _invertScale ? -_smallChange : _smallChange;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                // PageDown and PageUp step by LargeChange in value units, and the setter clamps
                // the result to the range.
                Value -= _largeChange;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                Value += _largeChange;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Home)
            {
                Value = _minimum;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.End)
            {
                Value = _maximum;
                e.Handled = true;
            }
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        private void PaintBackground(Graphics g)
        {
            // Filling with the parent's BackColor makes the control blend in as if transparent;
            // without a parent it falls back to its own BackColor.
            using (SolidBrush backgroundBrush = new SolidBrush(Parent?.BackColor ?? BackColor))
                g.FillRectangle(backgroundBrush, ClientRectangle);
        }

        private void DrawTicks(Graphics g, Rectangle trackBounds, int trackCenterY)
        {
            // With an empty range every tick would fall at the left edge, so no ticks are drawn.
            if (_tickFrequency <= 0 || _maximum <= _minimum)
                return;

            using (Pen tickPen = new Pen(_tickColor, 1f))
            {
                // Ticks start at Minimum and step by TickFrequency: a range of 0..25 with
                // frequency 10 gets ticks at 0, 10 and 20.
                for (int tickValue = _minimum; tickValue <= _maximum; tickValue += _tickFrequency)
                {
                    int tickX = ValueToX(tickValue, trackBounds);
                    g.DrawLine(tickPen, tickX, trackCenterY + 8, tickX, trackCenterY + 14);
                }

                // When the range is not a multiple of the frequency, the loop stops short of
                // Maximum, so a closing tick is added. In the 0..25 example, 25 % 10 = 5, so a
                // tick is also drawn at 25.
                if ((_maximum - _minimum) % _tickFrequency != 0)
                {
                    int tickX = ValueToX(_maximum, trackBounds);
                    g.DrawLine(tickPen, tickX, trackCenterY + 8, tickX, trackCenterY + 14);
                }
            }
        }

        private void DrawThumb(Graphics g, Rectangle trackBounds, int trackCenterY)
        {
            // The thumb diameter is Height minus 18, held within 12..18 pixels. The default height
            // of 45 gives 27, which is capped to 18; a height of 28 gives 10, which is raised to
            // 12.
            int thumbSize = Math.Min(18, Math.Max(12, Height - 18));
            int thumbX = ValueToX(_value, trackBounds);

            Rectangle thumbRectangle = new Rectangle(
                thumbX - thumbSize / 2,
                trackCenterY - thumbSize / 2,
                thumbSize,
                thumbSize);

            using (SolidBrush thumbBrush = new SolidBrush(_thumbColor))
            using (Pen thumbBorderPen = new Pen(Color.FromArgb(95, 95, 95), 1f))
            {
                g.FillEllipse(thumbBrush, thumbRectangle);
                g.DrawEllipse(thumbBorderPen, thumbRectangle);
            }
        }

        private Rectangle GetTrackBounds()
        {
            // The track centre is at half the height, but never above y = 14. A 45-pixel-high
            // control puts it at y = 22, with the track spanning y = 20 to 24.
            int trackCenterY = Math.Max(14, Height / 2);
            // The 11-pixel margins leave room for half of the largest thumb at each end. Width
            // never drops below 1, so SetValueFromMouse never divides by zero.
            return new Rectangle(11, trackCenterY - 2, Math.Max(1, Width - 22), 4);
        }

        private void SetValueFromMouse(int x)
        {
            Rectangle trackBounds = GetTrackBounds();
            // Clicks beyond either end of the track resolve to Minimum or Maximum.
            int clampedX = Clamp(x, trackBounds.Left, trackBounds.Right);

            double normalized = trackBounds.Width <= 0
                ? 0.0
                : (double)(clampedX - trackBounds.Left) / trackBounds.Width;

            if (_invertScale)
                normalized = 1.0 - normalized;

            // On the default 183-pixel track starting at x = 11, a click at x = 102 gives (102 -
            // 11) / 183 ≈ 0.497; times a range of 100 this rounds to 50.
            Value = _minimum + (int)Math.Round((_maximum - _minimum) * normalized);
        }

        private int ValueToX(int value, Rectangle trackBounds)
        {
            // When Maximum equals Minimum, every value maps to the left edge, which also avoids
            // dividing by zero below.
            if (_maximum <= _minimum)
                return trackBounds.Left;

            int clampedValue = Clamp(value, _minimum, _maximum);
            double normalized = (double)(clampedValue - _minimum) / (_maximum - _minimum);

            if (_invertScale)
                normalized = 1.0 - normalized;

            // On the default track, value 25 of 0..100 maps to 11 + round(0.25 * 183) = 11 + 46 =
            // 57. With InvertScale it maps to 11 + round(137.25) = 148.
            return trackBounds.Left + (int)Math.Round(trackBounds.Width * normalized);
        }

        private static int Clamp(int value, int minimum, int maximum)
        {
            if (value < minimum)
                return minimum;

            if (value > maximum)
                return maximum;

            return value;
        }
    }
}
