// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>A single marker.</summary>
public class MarkerPlot : IPlottable
{
    internal MarkerPlot(double x, double y, Color color, float markerSize)
    {
        X = x;
        Y = y;
        Color = color;
        MarkerSize = markerSize;
    }

    public double X { get; set; }
    public double Y { get; set; }
    public Color Color { get; }
    public float MarkerSize { get; }

    public AxisLimits GetAxisLimits() => new(X, X, Y, Y);
}
