// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

public class ScatterPlot : IPlottable
{
    internal ScatterPlot(double[] xs, double[] ys, Color color, float lineWidth, float markerSize)
    {
        Series.CheckLengths(xs, ys);
        Xs = xs;
        Ys = ys;
        Color = color;
        LineWidth = lineWidth;
        MarkerSize = markerSize;
    }

    public double[] Xs { get; }
    public double[] Ys { get; }
    public Color Color { get; }
    public float LineWidth { get; }
    public float MarkerSize { get; }

    public AxisLimits GetAxisLimits() => Series.Limits(Xs, Ys);

    /// <summary>The data point whose X is closest to x, the first one on a tie, with its index in the arrays.</summary>
    public (double x, double y, int index) GetPointNearestX(double x)
    {
        int index = 0;
        for (int i = 1; i < Xs.Length; i++)
        {
            if (Math.Abs(Xs[i] - x) < Math.Abs(Xs[index] - x)) index = i;
        }
        return (Xs[index], Ys[index], index);
    }
}
