// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;
using System.Windows;
using ScottPlot.Plottable;

namespace ScottPlot;

/// <summary>
/// The plot of a <see cref="WpfPlot"/>: its plottables and the limits of its four axes. An axis
/// whose limits were never set is fitted to the data when the limits are first needed (a render,
/// <see cref="GetAxisLimits"/>, a pixel conversion). Pixels are device-independent units of the
/// control, the data area filling the whole control.
/// </summary>
public class Plot
{
    private const double DefaultWidth = 800, DefaultHeight = 600;
    private const double DefaultMin = -10, DefaultMax = 10;
    // The fraction of the data span that AxisAuto adds on each side.
    private const double HorizontalMargin = 0.05, VerticalMargin = 0.1;

    private readonly FrameworkElement host;
    private readonly List<IPlottable> plottables = [];

    internal Plot(FrameworkElement host) => this.host = host;

    public Axis XAxis { get; } = new(isHorizontal: true, index: 0);
    public Axis XAxis2 { get; } = new(isHorizontal: true, index: 1);
    public Axis YAxis { get; } = new(isHorizontal: false, index: 0);
    public Axis YAxis2 { get; } = new(isHorizontal: false, index: 1);

    private Axis[] Axes => [XAxis, XAxis2, YAxis, YAxis2];
    private double Width => host.ActualWidth > 0 ? host.ActualWidth : DefaultWidth;
    private double Height => host.ActualHeight > 0 ? host.ActualHeight : DefaultHeight;

    /// <summary>Removes every plottable and forgets the axis limits.</summary>
    public void Clear()
    {
        plottables.Clear();
        foreach (Axis axis in Axes) axis.ResetLimits();
    }

    public void Remove(IPlottable plottable) => plottables.Remove(plottable);

    public IPlottable[] GetPlottables() => [.. plottables];

    public ScatterPlot AddScatter(double[] xs, double[] ys, Color color, float lineWidth = 1, float markerSize = 5) =>
        Add(new ScatterPlot(xs, ys, color, lineWidth, markerSize));

    public SignalPlotXY AddSignalXY(double[] xs, double[] ys, Color color) => Add(new SignalPlotXY(xs, ys, color));

    public MarkerPlot AddPoint(double x, double y, Color color, float size = 5) => Add(new MarkerPlot(x, y, color, size));

    public VLine AddVerticalLine(double x, Color color, float width = 1, LineStyle style = LineStyle.Solid) =>
        Add(new VLine(x, color, width, style));

    public HLine AddHorizontalLine(double y, Color color, float width = 1, LineStyle style = LineStyle.Solid) =>
        Add(new HLine(y, color, width, style));

    /// <summary>Adds bars of the given heights at the given positions.</summary>
    public BarPlot AddBar(double[] values, double[] positions) => Add(new BarPlot(values, positions));

    /// <summary>Adds a band that covers Y from yMin to yMax across the plot.</summary>
    public VSpan AddVerticalSpan(double yMin, double yMax, Color color) => Add(new VSpan(yMin, yMax, color));

    public void Frameless(bool hideAllAxes = true) { }

    public void Style(Color? figureBackground = null, Color? dataBackground = null, Color? grid = null, Color? tick = null, Color? axisLabel = null) { }

    public void SetAxisLimitsX(double xMin, double xMax) => XAxis.SetLimits(xMin, xMax);

    public void SetAxisLimitsY(double yMin, double yMax) => YAxis.SetLimits(yMin, yMax);

    /// <summary>Sets the X limits and the Y limits of the primary axes.</summary>
    public void SetAxisLimits(AxisLimits limits)
    {
        SetAxisLimitsX(limits.XMin, limits.XMax);
        SetAxisLimitsY(limits.YMin, limits.YMax);
    }

    /// <summary>
    /// Sets the limits given. A limit left null keeps its value, or is fitted to the data when the
    /// axis has no limits yet. Equal minimum and maximum are accepted.
    /// </summary>
    public void SetAxisLimits(double? xMin = null, double? xMax = null, double? yMin = null, double? yMax = null, int yAxisIndex = 0)
    {
        SetLimits(XAxis, xMin, xMax);
        SetLimits(yAxisIndex == 0 ? YAxis : YAxis2, yMin, yMax);
    }

    /// <summary>The limits of the primary X and Y axes.</summary>
    public AxisLimits GetAxisLimits()
    {
        FitUnsetAxes();
        return new AxisLimits(XAxis.Min, XAxis.Max, YAxis.Min, YAxis.Max);
    }

    /// <summary>Fits every axis to the data of its plottables, with a margin on each side.</summary>
    public void AxisAuto()
    {
        foreach (Axis axis in Axes) Fit(axis);
    }

    /// <summary>The position in the control of a point in the coordinates of the primary axes.</summary>
    public (float xPixel, float yPixel) GetPixel(double x, double y)
    {
        FitUnsetAxes();
        return ((float)(Fraction(x, XAxis) * Width), (float)((1 - Fraction(y, YAxis)) * Height));
    }

    internal (double x, double y) GetCoordinate(double xPixel, double yPixel)
    {
        FitUnsetAxes();
        return (XAxis.Min + xPixel / Width * (XAxis.Max - XAxis.Min), YAxis.Max - yPixel / Height * (YAxis.Max - YAxis.Min));
    }

    internal void FitUnsetAxes()
    {
        foreach (Axis axis in Axes.Where(axis => !axis.HasLimits)) Fit(axis);
    }

    private T Add<T>(T plottable) where T : IPlottable
    {
        plottables.Add(plottable);
        return plottable;
    }

    private void SetLimits(Axis axis, double? min, double? max)
    {
        if (min is null && max is null) return;
        if (!axis.HasLimits) Fit(axis);
        axis.SetLimits(min ?? axis.Min, max ?? axis.Max);
    }

    /// <summary>
    /// Fits the axis to the finite limits of the plottables on it, or to -10..10 when there are
    /// none. Data of a single value gets a span of that value (or of 1 for zero) to add margins to.
    /// </summary>
    private void Fit(Axis axis)
    {
        IEnumerable<AxisLimits> limits = plottables.Where(p => OnAxis(p, axis)).Select(p => p.GetAxisLimits());
        double[] values = limits
            .SelectMany(l => axis.IsHorizontal ? new[] { l.XMin, l.XMax } : new[] { l.YMin, l.YMax })
            .Where(double.IsFinite)
            .ToArray();
        if (values.Length == 0)
        {
            axis.SetLimits(DefaultMin, DefaultMax);
            return;
        }
        double min = values.Min(), max = values.Max();
        double span = max > min ? max - min : min == 0 ? 1 : Math.Abs(min);
        double margin = span * (axis.IsHorizontal ? HorizontalMargin : VerticalMargin);
        axis.SetLimits(min - margin, max + margin);
    }

    // Every plottable is on the first X axis; only a signal plot can be on the second Y axis.
    private static bool OnAxis(IPlottable plottable, Axis axis) =>
        axis.Index == (axis.IsHorizontal ? 0 : plottable is SignalPlotXY signal ? signal.YAxisIndex : 0);

    private static double Fraction(double value, Axis axis) =>
        axis.Max == axis.Min ? 0.5 : (value - axis.Min) / (axis.Max - axis.Min);
}
