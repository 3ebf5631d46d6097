// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization), because
// Mono's is not implemented: the enumerations CyteTo's panels set, with the values they use.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartDashStyle { Solid, Dash }

    public enum AxisEnabled { True }

    public enum IntervalAutoMode { VariableCount }

    public enum AntiAliasingStyles { All }

    public enum TextAntiAliasingQuality { High }

    public enum ChartValueType { DateTime }

    public enum MarkerStyle { None }

    public enum SeriesChartType { Line }

    public enum Docking { Top }
}
