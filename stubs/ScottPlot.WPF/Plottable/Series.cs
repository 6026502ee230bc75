// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot.Plottable;

/// <summary>Helpers for the plottables that hold arrays of X and Y values.</summary>
internal static class Series
{
    public static void CheckLengths(double[] xs, double[] ys)
    {
        if (xs.Length != ys.Length) throw new ArgumentException("The X and Y arrays must have the same length.");
    }

    /// <summary>The extent of the finite values, NaN for an array with none.</summary>
    public static AxisLimits Limits(double[] xs, double[] ys)
    {
        (double xMin, double xMax) = Range(xs);
        (double yMin, double yMax) = Range(ys);
        return new AxisLimits(xMin, xMax, yMin, yMax);
    }

    private static (double min, double max) Range(double[] values)
    {
        double[] finite = values.Where(double.IsFinite).ToArray();
        return finite.Length == 0 ? (double.NaN, double.NaN) : (finite.Min(), finite.Max());
    }
}
