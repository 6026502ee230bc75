// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot.Plottable;

/// <summary>Something added to a <see cref="Plot"/>.</summary>
public interface IPlottable
{
    /// <summary>The extent of the data, NaN in a direction in which it has none.</summary>
    AxisLimits GetAxisLimits();
}
