// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>A vertical line at an X position, across the plot.</summary>
public class VLine : IPlottable
{
    internal VLine(double x, Color color, float lineWidth, LineStyle lineStyle)
    {
        X = x;
        Color = color;
        LineWidth = lineWidth;
        LineStyle = lineStyle;
    }

    public double X { get; set; }
    public Color Color { get; }
    public float LineWidth { get; }
    public LineStyle LineStyle { get; }
    public bool IsVisible { get; set; } = true;
    /// <summary>Whether the position is labelled on the axis.</summary>
    public bool PositionLabel { get; set; }

    public AxisLimits GetAxisLimits() => new(X, X, double.NaN, double.NaN);
}
