// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization), because
// Mono's is not implemented. It keeps the areas, series and legends it is given and draws them
// plainly in OnPaint: axes with their range, grid, labels and titles, each enabled series as a
// line in its colour, and the legend texts. It is not a chart library.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color DefaultSeriesColor = Color.SteelBlue;

        public Chart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        public ChartNamedElementCollection<ChartArea> ChartAreas { get; } = new ChartNamedElementCollection<ChartArea>();
        public ChartNamedElementCollection<Series> Series { get; } = new ChartNamedElementCollection<Series>();
        public ChartNamedElementCollection<Legend> Legends { get; } = new ChartNamedElementCollection<Legend>();

        /// <summary>No border is drawn while the colour is empty.</summary>
        public Color BorderlineColor { get; set; } = Color.Empty;
        public ChartDashStyle BorderlineDashStyle { get; set; }
        public int BorderlineWidth { get; set; } = 1;
        public bool SuppressExceptions { get; set; }
        public AntiAliasingStyles AntiAliasing { get; set; }
        public TextAntiAliasingQuality TextAntiAliasingQuality { get; set; }

        /// <summary>Automatic ranges are worked out on each paint, so there is nothing to reset.</summary>
        public void ResetAutoValues() { }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle bounds = Rectangle.Inflate(ClientRectangle, -4, -4);

            // Legends outside the areas take a row at the top of the chart.
            foreach (Legend legend in Legends.Where(l => !l.IsDockedInsideChartArea && l.Position.Auto))
            {
                Size size = MeasureLegend(g, legend, false);
                if (size.IsEmpty) continue;
                DrawLegend(g, legend, new Point(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y), false);
                bounds.Y += size.Height + 2;
                bounds.Height -= size.Height + 2;
            }

            // Areas share the remaining height, one below the other.
            for (int i = 0; i < ChartAreas.Count; i++)
            {
                int top = bounds.Y + bounds.Height * i / ChartAreas.Count;
                int bottom = bounds.Y + bounds.Height * (i + 1) / ChartAreas.Count;
                DrawArea(g, ChartAreas[i], new Rectangle(bounds.X, top, bounds.Width, bottom - top));
            }

            // Legends with a manual position are placed in percent of the chart.
            foreach (Legend legend in Legends.Where(l => !l.Position.Auto))
            {
                var at = new Point((int)(Width * legend.Position.X / 100), (int)(Height * legend.Position.Y / 100));
                DrawLegend(g, legend, at, true);
            }

            if (!BorderlineColor.IsEmpty && BorderlineWidth > 0)
                using (Pen pen = CreatePen(BorderlineColor, BorderlineWidth, BorderlineDashStyle))
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            base.OnPaint(e);
        }

        private void DrawArea(Graphics g, ChartArea area, Rectangle bounds)
        {
            Series[] series = Series.Where(s => s.Enabled && AreaOf(s) == area).ToArray();
            double xMin, xMax, yMin, yMax;
            GetRange(area.AxisX, series.SelectMany(s => s.Points), p => p.XValue, out xMin, out xMax);
            GetRange(area.AxisY, series.SelectMany(s => s.Points).Where(p => p.XValue >= xMin && p.XValue <= xMax),
                p => p.YValue, out yMin, out yMax);
            double xStep = GridStep(area.AxisX, xMin, xMax);
            double yStep = GridStep(area.AxisY, yMin, yMax);

            // The plot leaves room for the Y labels and title on the left and the X ones below.
            int fontHeight = Font.Height;
            int left = string.IsNullOrEmpty(area.AxisY.Title) ? 0 : fontHeight + 2;
            if (area.AxisY.LabelStyle.Enabled)
                left += (int)Ticks(yMin, yMax, yStep)
                    .Select(v => g.MeasureString(Label(area.AxisY, v), Font).Width).DefaultIfEmpty(0).Max() + 2;
            int below = (area.AxisX.LabelStyle.Enabled ? fontHeight + 2 : 0)
                + (string.IsNullOrEmpty(area.AxisX.Title) ? 0 : fontHeight + 2);
            Rectangle plot = new Rectangle(bounds.X + left, bounds.Y + fontHeight / 2,
                Math.Max(1, bounds.Width - left - 8), Math.Max(1, bounds.Height - fontHeight / 2 - below - fontHeight / 2));
            Func<double, float> toX = v => (float)(plot.Left + (v - xMin) / (xMax - xMin) * plot.Width);
            Func<double, float> toY = v => (float)(plot.Bottom - (v - yMin) / (yMax - yMin) * plot.Height);

            using (Brush back = new SolidBrush(area.BackColor))
                g.FillRectangle(back, plot);

            using (Pen grid = CreatePen(area.AxisY.MajorGrid.LineColor, 1, area.AxisY.MajorGrid.LineDashStyle))
            using (Brush text = new SolidBrush(area.AxisY.LabelStyle.ForeColor))
                foreach (double v in Ticks(yMin, yMax, yStep))
                {
                    g.DrawLine(grid, plot.Left, toY(v), plot.Right, toY(v));
                    if (area.AxisY.LabelStyle.Enabled)
                        DrawText(g, Label(area.AxisY, v), text, plot.Left - 2, toY(v), 1f, 0.5f);
                }
            using (Pen grid = CreatePen(area.AxisX.MajorGrid.LineColor, 1, area.AxisX.MajorGrid.LineDashStyle))
            using (Brush text = new SolidBrush(area.AxisX.LabelStyle.ForeColor))
                foreach (double v in Ticks(xMin, xMax, xStep))
                {
                    g.DrawLine(grid, toX(v), plot.Top, toX(v), plot.Bottom);
                    if (area.AxisX.LabelStyle.Enabled)
                        DrawText(g, Label(area.AxisX, v), text, toX(v), plot.Bottom + 2, 0.5f, 0f);
                }

            // Each axis is drawn where the other axis' Crossing puts it, at its minimum when automatic.
            float xAxisAt = toY(Clamp(area.AxisY.Crossing, yMin, yMax));
            float yAxisAt = toX(Clamp(area.AxisX.Crossing, xMin, xMax));
            using (Pen pen = new Pen(area.AxisX.LineColor))
                g.DrawLine(pen, plot.Left, xAxisAt, plot.Right, xAxisAt);
            using (Pen pen = new Pen(area.AxisY.LineColor))
                g.DrawLine(pen, yAxisAt, plot.Top, yAxisAt, plot.Bottom);

            using (Brush title = new SolidBrush(area.AxisY.TitleForeColor))
            {
                var state = g.Save();
                g.TranslateTransform(bounds.X, plot.Top + plot.Height / 2f);
                g.RotateTransform(-90);
                DrawText(g, area.AxisY.Title, title, 0, 0, 0.5f, 0f);
                g.Restore(state);
            }
            using (Brush title = new SolidBrush(area.AxisX.TitleForeColor))
                DrawText(g, area.AxisX.Title, title, plot.Left + plot.Width / 2f, bounds.Bottom, 0.5f, 1f);

            // Points outside the axes' range are clipped away; a lone point is drawn as a dot.
            var clip = g.Save();
            g.SetClip(plot);
            foreach (Series s in series)
            {
                PointF[] points = s.Points.Select(p => new PointF(toX(p.XValue), toY(p.YValue))).ToArray();
                Color color = s.Color.IsEmpty ? DefaultSeriesColor : s.Color;
                if (points.Length > 1)
                    using (Pen pen = new Pen(color, Math.Max(1, s.BorderWidth)) { LineJoin = LineJoin.Round })
                        g.DrawLines(pen, points);
                else if (points.Length == 1)
                    using (Brush brush = new SolidBrush(color))
                        g.FillEllipse(brush, points[0].X - 3, points[0].Y - 3, 6, 6);
            }
            g.Restore(clip);

            foreach (Legend legend in Legends.Where(l => l.IsDockedInsideChartArea && l.Position.Auto
                && (l.DockedToChartArea == area.Name || string.IsNullOrEmpty(l.DockedToChartArea))))
            {
                Size size = MeasureLegend(g, legend, true);
                DrawLegend(g, legend, new Point(plot.Right - size.Width - 4, plot.Top + 4), true);
            }
        }

        /// <summary>A series whose area name matches none is drawn in the first area.</summary>
        private ChartArea AreaOf(Series series)
        {
            return ChartAreas.FirstOrDefault(a => a.Name == series.ChartArea) ?? ChartAreas.FirstOrDefault();
        }

        private static void GetRange(Axis axis, Collections.Generic.IEnumerable<DataPoint> points,
            Func<DataPoint, double> value, out double minimum, out double maximum)
        {
            double[] values = points.Select(value).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToArray();
            minimum = axis.Minimum;
            maximum = axis.Maximum;
            if (double.IsNaN(minimum))
                minimum = values.Length == 0 ? 0 : axis.IsStartedFromZero ? Math.Min(0, values.Min()) : values.Min();
            if (double.IsNaN(maximum))
                maximum = values.Length == 0 ? minimum + 1 : axis.IsStartedFromZero ? Math.Max(0, values.Max()) : values.Max();
            if (!(maximum > minimum))
            {
                // An empty range (a lone point, or equal values) is widened to one unit.
                if (double.IsNaN(axis.Minimum)) minimum = maximum - (double.IsNaN(axis.Maximum) ? 0.5 : 1);
                if (double.IsNaN(axis.Maximum) || !(maximum > minimum)) maximum = minimum + 1;
            }
            // Automatic ends are rounded out to the grid step.
            double step = GridStep(axis, minimum, maximum);
            if (double.IsNaN(axis.Minimum)) minimum = Math.Floor(minimum / step + 1e-9) * step;
            if (double.IsNaN(axis.Maximum)) maximum = Math.Ceiling(maximum / step - 1e-9) * step;
        }

        /// <summary>The axis' Interval, or about five steps of 1, 2 or 5 times a power of ten.</summary>
        private static double GridStep(Axis axis, double minimum, double maximum)
        {
            if (axis.Interval > 0) return axis.Interval;
            double rough = (maximum - minimum) / 5;
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double fraction = rough / power;
            return (fraction < 1.5 ? 1 : fraction < 3.5 ? 2 : fraction < 7.5 ? 5 : 10) * power;
        }

        private static double[] Ticks(double minimum, double maximum, double step)
        {
            double first = Math.Ceiling(minimum / step - 1e-9) * step;
            int count = Math.Min(100, (int)Math.Floor((maximum - first) / step + 1e-9) + 1);
            return Enumerable.Range(0, Math.Max(0, count)).Select(i => first + i * step).ToArray();
        }

        private static double Clamp(double value, double minimum, double maximum)
        {
            return double.IsNaN(value) ? minimum : Math.Max(minimum, Math.Min(maximum, value));
        }

        private static string Label(Axis axis, double value)
        {
            // Rounds away the tiny remainders that adding steps leaves, such as 0.30000000000000004.
            value = Math.Round(value, 10);
            return string.IsNullOrEmpty(axis.LabelStyle.Format) ? value.ToString() : value.ToString(axis.LabelStyle.Format);
        }

        /// <summary>Draws text anchored at (x, y); alignX and alignY are fractions of its size.</summary>
        private void DrawText(Graphics g, string text, Brush brush, float x, float y, float alignX, float alignY)
        {
            if (string.IsNullOrEmpty(text)) return;
            SizeF size = g.MeasureString(text, Font);
            g.DrawString(text, Font, brush, x - size.Width * alignX, y - size.Height * alignY);
        }

        private Series[] LegendEntries(Legend legend)
        {
            return Series.Where(s => s.Enabled && s.IsVisibleInLegend && s.Legend == legend.Name).ToArray();
        }

        private static string LegendText(Series series)
        {
            return string.IsNullOrEmpty(series.LegendText) ? series.Name : series.LegendText;
        }

        private Size MeasureLegend(Graphics g, Legend legend, bool column)
        {
            int[] widths = LegendEntries(legend).Select(s => 20 + (int)g.MeasureString(LegendText(s), Font).Width).ToArray();
            if (widths.Length == 0) return Size.Empty;
            return column ? new Size(widths.Max() + 4, widths.Length * Font.Height + 4)
                : new Size(widths.Sum() + 4, Font.Height + 4);
        }

        /// <summary>A row or a column of entries, each a short line in the series' colour and its text.</summary>
        private void DrawLegend(Graphics g, Legend legend, Point at, bool column)
        {
            Size size = MeasureLegend(g, legend, column);
            if (size.IsEmpty) return;
            if (!legend.BackColor.IsEmpty)
                using (Brush back = new SolidBrush(legend.BackColor))
                    g.FillRectangle(back, new Rectangle(at, size));
            float x = at.X + 4;
            float middle = at.Y + 2 + Font.Height / 2f;
            foreach (Series s in LegendEntries(legend))
            {
                using (Pen pen = new Pen(s.Color.IsEmpty ? DefaultSeriesColor : s.Color, 3))
                    g.DrawLine(pen, x, middle, x + 12, middle);
                using (Brush text = new SolidBrush(ForeColor))
                    DrawText(g, LegendText(s), text, x + 15, middle, 0f, 0.5f);
                if (column) middle += Font.Height;
                else x += 20 + g.MeasureString(LegendText(s), Font).Width;
            }
        }

        private static Pen CreatePen(Color color, int width, ChartDashStyle style)
        {
            return new Pen(color, width) { DashStyle = style == ChartDashStyle.Dash ? DashStyle.Dash : DashStyle.Solid };
        }
    }
}
