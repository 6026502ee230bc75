// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>A line through points whose X values ascend.</summary>
public class SignalPlotXY : IPlottable
{
    internal SignalPlotXY(double[] xs, double[] ys, Color color)
    {
        Series.CheckLengths(xs, ys);
        Xs = xs;
        Ys = ys;
        Color = color;
    }

    public double[] Xs { get; }
    public double[] Ys { get; }
    public Color Color { get; }
    /// <summary>0 for the primary Y axis, 1 for the secondary one.</summary>
    public int YAxisIndex { get; set; }
    public double LineWidth { get; set; } = 1;
    public float MarkerSize { get; set; } = 5;
    public bool StepDisplay { get; set; }

    public AxisLimits GetAxisLimits() => Series.Limits(Xs, Ys);
}
