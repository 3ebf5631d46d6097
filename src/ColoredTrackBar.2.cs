/*
 * Draws and drives a horizontal slider whose value is kept between Minimum and Maximum. Every
 * change, whether from the range setters, a mouse drag or a key, goes through the Value setter,
 * which clamps, repaints and raises ValueChanged only when the stored number really changes.
 * Painting and mouse input share GetTrackBounds and the same value-to-position ratio, so the thumb
 * lands where a click was made. InvertScale flips that ratio both ways. The Minimum and Maximum
 * setters keep the pair ordered and then re-clamp the current value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyteTo
{
    [DefaultEvent(nameof(ValueChanged)), DefaultProperty(nameof(Value))]
    public class ColoredTrackBar : Control
    {
        public event EventHandler ValueChanged;

        private int _minimum;
        private int _maximum = 100;
        private int _value;
        private int _tickFrequency = 10;
        private int _smallChange = 1;
        private int _largeChange = 10;
        /// <summary>
        /// True only between a left-button press and its release or loss of capture; while set, mouse moves keep
        /// updating Value.
        /// </summary>
        private bool _dragging;
        private bool _invertScale;
        private Color _thumbColor = SystemColors.ControlDark;
        private Color _trackColor = Color.FromArgb(150, 150, 150);
        private Color _tickColor = Color.FromArgb(120, 120, 120);

        public ColoredTrackBar()
        {
            // UserPaint with double buffering means OnPaint draws everything itself without
            // flicker, and ResizeRedraw repaints whenever the track length changes with Width.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);
            // The transparent colour is only the starting value; PaintBackground fills with the
            // parent's colour when there is a parent.
            BackColor = Color.Transparent;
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
                // Raising Minimum above Maximum drags Maximum up with it, so a range of 50..50
                // results from setting Minimum to 50 while Maximum is 20.
                if (_maximum < _minimum)
                    _maximum = _minimum;
                // Assigning the stored value back through the setter re-clamps it into the new
                // range and fires ValueChanged only if clamping moved it.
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
                // Mirrors Minimum: lowering Maximum below Minimum pulls Minimum down to match
                // before the value is re-clamped.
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
                // The equality check compares against the clamped number, so setting 150 when
                // Maximum is 100 and Value is already 100 raises no event.
                var clampedValue = Clamp(value, _minimum, _maximum);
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
                // Zero or negative frequencies become 1, so the tick loop in DrawTicks always
                // advances.
                var effectiveValue = value <= 0 ? 1 : value;
                if (_tickFrequency == effectiveValue)
                    return;

                _tickFrequency = effectiveValue;
                Invalidate();
            }
        }

        [DefaultValue(1)]
        public int SmallChange
        {
            get => _smallChange;
            // Non-positive steps become 1, so arrow keys always move the value.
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

        protected override Size DefaultSize => new Size(205, 45);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // The background is filled first because later steps draw on top of it: track line,
            // ticks, thumb, then the focus rectangle.
            PaintBackground(graphics);

            var trackBounds = GetTrackBounds();
            // With the default 205x45 size the track starts at y 20 and is 4 high, so its centre
            // line is y 22.
            var trackCenterY = trackBounds.Top + trackBounds.Height / 2;
            using (var trackPen = new Pen(_trackColor, 4) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                graphics.DrawLine(trackPen, trackBounds.Left, trackCenterY, trackBounds.Right, trackCenterY);
            }

            DrawTicks(graphics, trackBounds, trackCenterY);
            DrawThumb(graphics, trackBounds, trackCenterY);

            if (Focused)
                ControlPaint.DrawFocusRectangle(graphics, ClientRectangle);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;

            Focus();
            _dragging = true;
            // Capturing the mouse keeps move and up events arriving when the pointer leaves the
            // control mid-drag, so _dragging is cleared on release.
            Capture = true;
            SetValueFromMouse(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging)
                SetValueFromMouse(e.X);
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (!Capture)
                _dragging = false;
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

            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Down:
                    // Arrow keys follow the visual direction: with InvertScale on, Left and Down
                    // raise the value because the minimum sits at the right edge.
                    Value += _invertScale ? _smallChange : -_smallChange;
                    e.Handled = true;
                    break;
                case Keys.Right:
                case Keys.Up:
                    Value += _invertScale ? -_smallChange : _smallChange;
                    e.Handled = true;
                    break;
                // Page keys change the number itself whatever InvertScale says; the Value setter
                // clamps any overshoot.
                case Keys.PageDown:
                    Value -= _largeChange;
                    e.Handled = true;
                    break;
                case Keys.PageUp:
                    Value += _largeChange;
                    e.Handled = true;
                    break;
                case Keys.Home:
                    Value = _minimum;
                    e.Handled = true;
                    break;
                case Keys.End:
                    Value = _maximum;
                    e.Handled = true;
                    break;
            }
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        private void PaintBackground(Graphics graphics)
        {
            // Falls back to the control's own BackColor when there is no parent.
            using (var backgroundBrush = new SolidBrush(Parent?.BackColor ?? BackColor))
            {
                graphics.FillRectangle(backgroundBrush, ClientRectangle);
            }
        }

        private void DrawTicks(Graphics graphics, Rectangle trackBounds, int trackCenterY)
        {
            // An empty or single-point range has no spacing to divide, so no ticks are drawn.
            if (_tickFrequency <= 0 || _maximum <= _minimum)
                return;

            using (var tickPen = new Pen(_tickColor, 1))
            {
                for (var tickValue = _minimum; tickValue <= _maximum; tickValue += _tickFrequency)
                {
                    var x = ValueToX(tickValue, trackBounds);
                    graphics.DrawLine(tickPen, x, trackCenterY + 8, x, trackCenterY + 14);
                }

                // Adds a closing tick when the step does not land on Maximum: range 0..25 with
                // frequency 10 ticks 0, 10, 20 in the loop, and this draws 25.
                if ((_maximum - _minimum) % _tickFrequency != 0)
                {
                    var x = ValueToX(_maximum, trackBounds);
                    graphics.DrawLine(tickPen, x, trackCenterY + 8, x, trackCenterY + 14);
                }
            }
        }

        private void DrawThumb(Graphics graphics, Rectangle trackBounds, int trackCenterY)
        {
            // The diameter follows Height but stays within 12..18: height 45 gives 27, capped to
            // 18; height 25 gives 7, raised to 12.
            var thumbDiameter = Math.Min(18, Math.Max(12, Height - 18));
            var thumbX = ValueToX(_value, trackBounds);
            var thumbBounds = new Rectangle(thumbX - thumbDiameter / 2,
                trackCenterY - thumbDiameter / 2, thumbDiameter, thumbDiameter);

            using (var thumbBrush = new SolidBrush(_thumbColor))
            using (var thumbPen = new Pen(Color.FromArgb(95, 95, 95), 1))
            {
                graphics.FillEllipse(thumbBrush, thumbBounds);
                graphics.DrawEllipse(thumbPen, thumbBounds);
            }
        }

        private Rectangle GetTrackBounds()
        {
            // Leaves an 11-pixel margin on each side so the thumb fits at either end; width 205
            // gives a track from x 11 to 194, 183 wide.
            var outerRadius = Math.Max(14, Height / 2);
            return new Rectangle(11, outerRadius - 2, Math.Max(1, Width - 22), 4);
        }

        private void SetValueFromMouse(int x)
        {
            var trackBounds = GetTrackBounds();
            // Clicks outside the track snap to its nearest end, keeping the ratio within 0..1.
            var clampedX = Clamp(x, trackBounds.Left, trackBounds.Right);
            var ratio = trackBounds.Width <= 0 ? 0 : (double)(clampedX - trackBounds.Left) / trackBounds.Width;
            if (_invertScale)
                ratio = 1 - ratio;

            // With range 0..100 and a 183-wide track, a click at x 57 gives ratio 46/183, about
            // 0.251, so Value becomes 25.
            Value = _minimum + (int)Math.Round((_maximum - _minimum) * ratio);
        }

        private int ValueToX(int value, Rectangle trackBounds)
        {
            // An empty range puts every value at the left end, avoiding a division by zero below.
            if (_maximum <= _minimum)
                return trackBounds.Left;

            var ratio = (double)(Clamp(value, _minimum, _maximum) - _minimum) / (_maximum - _minimum);
            if (_invertScale)
                ratio = 1 - ratio;

            // Value 25 in 0..100 gives 11 + round(45.75) = 57; with InvertScale it gives 11 +
            // round(137.25) = 148.
            return trackBounds.Left + (int)Math.Round(trackBounds.Width * ratio);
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
