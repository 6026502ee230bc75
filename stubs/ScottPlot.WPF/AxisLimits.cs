// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot;

/// <summary>
/// The limits of an X and a Y axis. A plottable with no extent in one direction (a horizontal
/// line has none in X) gives NaN for that direction.
/// </summary>
public readonly struct AxisLimits
{
    public AxisLimits(double xMin, double xMax, double yMin, double yMax)
    {
        XMin = xMin;
        XMax = xMax;
        YMin = yMin;
        YMax = yMax;
    }

    public double XMin { get; }
    public double XMax { get; }
    public double YMin { get; }
    public double YMax { get; }
}
