// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
using System.Drawing;

namespace ScottPlot.Plottable;

/// <summary>Bars that rise from zero to their values, centred on their positions.</summary>
public class BarPlot : IPlottable
{
    internal BarPlot(double[] values, double[] positions)
    {
        Series.CheckLengths(positions, values);
        Values = values;
        Positions = positions;
    }

    public double[] Values { get; }
    public double[] Positions { get; }
    public double BarWidth { get; set; } = 0.8;
    public Color FillColor { get; set; }
    public float BorderLineWidth { get; set; } = 1;

    public AxisLimits GetAxisLimits()
    {
        AxisLimits data = Series.Limits(Positions, Values);
        return new(data.XMin - BarWidth / 2, data.XMax + BarWidth / 2, Math.Min(0, data.YMin), Math.Max(0, data.YMax));
    }
}
