// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization), because
// Mono's is not implemented: the chart's parts keep the values they are given, and Chart draws
// them (see Chart.cs).
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public abstract class ChartNamedElement
    {
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>Elements in the order added; the string indexer finds one by name.</summary>
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        public T this[string name]
        {
            get
            {
                foreach (T element in this)
                    if (element.Name == name) return element;
                throw new ArgumentException("No chart element named '" + name + "'.");
            }
        }
    }

    /// <summary>A position in percent of the chart; Auto leaves it to the chart.</summary>
    public class ElementPosition
    {
        public bool Auto { get; set; } = true;
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea() { }
        public ChartArea(string name) { Name = name; }

        public Color BackColor { get; set; } = Color.White;
        // X values here are dates (OLE Automation days), so the X axis never stretches to zero.
        public Axis AxisX { get; } = new Axis { IsStartedFromZero = false };
        public Axis AxisY { get; } = new Axis();
        public ElementPosition Position { get; } = new ElementPosition();
        public ElementPosition InnerPlotPosition { get; } = new ElementPosition();

        /// <summary>The scale is worked out on each paint, so there is nothing to do here.</summary>
        public void RecalculateAxesScale() { }
    }

    /// <summary>Minimum, Maximum, Interval and Crossing are NaN while automatic.</summary>
    public class Axis
    {
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public double Interval { get; set; } = double.NaN;
        public double Crossing { get; set; } = double.NaN;
        public bool IsStartedFromZero { get; set; } = true;
        public AxisEnabled Enabled { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        public string Title { get; set; } = string.Empty;
        public Color TitleForeColor { get; set; } = Color.Black;
        public Color LineColor { get; set; } = Color.Black;
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
    }

    public class LabelStyle
    {
        public bool Enabled { get; set; } = true;
        public string Format { get; set; } = string.Empty;
        public Color ForeColor { get; set; } = Color.Black;
    }

    public class Grid
    {
        public Color LineColor { get; set; } = Color.Black;
        public ChartDashStyle LineDashStyle { get; set; }
    }

    public class Legend : ChartNamedElement
    {
        public Legend() { }
        public Legend(string name) { Name = name; }

        public Docking Docking { get; set; }
        public string DockedToChartArea { get; set; } = string.Empty;
        public bool IsDockedInsideChartArea { get; set; }
        public ElementPosition Position { get; } = new ElementPosition();
        public Color BackColor { get; set; } = Color.Empty;
    }

    public class Series : ChartNamedElement
    {
        public Series() { }
        public Series(string name) { Name = name; }

        public string ChartArea { get; set; } = string.Empty;
        public string Legend { get; set; } = string.Empty;
        public string LegendText { get; set; } = string.Empty;
        public bool IsVisibleInLegend { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public Color Color { get; set; } = Color.Empty;
        public int BorderWidth { get; set; } = 1;
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class DataPoint
    {
        internal DataPoint(double x, double y) { XValue = x; YValue = y; }

        public double XValue { get; }
        internal double YValue { get; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public void AddXY(double xValue, double yValue) { Add(new DataPoint(xValue, yValue)); }
    }
}
