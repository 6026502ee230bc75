// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>A band that covers Y from one value to another, across the plot.</summary>
public class VSpan : IPlottable
{
    internal VSpan(double y1, double y2, Color color)
    {
        Y1 = y1;
        Y2 = y2;
        Color = color;
    }

    public double Y1 { get; }
    public double Y2 { get; }
    public Color Color { get; }
    public LineStyle BorderLineStyle { get; set; } = LineStyle.Solid;

    public AxisLimits GetAxisLimits() => new(double.NaN, double.NaN, Math.Min(Y1, Y2), Math.Max(Y1, Y2));
}
