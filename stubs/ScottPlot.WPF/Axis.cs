// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot;

/// <summary>
/// One of the four axes of a <see cref="Plot"/>. It holds the axis limits; the styling calls are
/// accepted and dropped, because nothing is drawn.
/// </summary>
public class Axis
{
    internal Axis(bool isHorizontal, int index)
    {
        IsHorizontal = isHorizontal;
        Index = index;
    }

    internal bool IsHorizontal { get; }
    internal int Index { get; }
    internal double Min { get; private set; }
    internal double Max { get; private set; }
    /// <summary>False until limits are set or fitted, and again after <see cref="Plot.Clear"/>.</summary>
    internal bool HasLimits { get; private set; }

    internal void SetLimits(double min, double max)
    {
        Min = min;
        Max = max;
        HasLimits = true;
    }

    internal void ResetLimits() => HasLimits = false;

    public void Line(bool visible) { }
    public void MajorGrid(bool enable, float? lineWidth = null) { }
    public void MinorGrid(bool enable) { }
    public void TickMarkDirection(bool outward) { }
    public void TickMarkColor(Color color) { }
    public void TickLabelFormat(Func<double, string> tickFormatter) { }
    public void TickLabelFormat(string format, bool dateTimeFormat) { }
    public void TickLabelStyle(Color? color = null, string? fontName = null, float? fontSize = null) { }
    public void Layout(float? padding = null, float? minimumSize = null, float? maximumSize = null) { }
    public void Ticks(bool enable) { }
}
