// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot.Statistics;

/// <summary>The least-squares line y = slope·x + offset through a set of points.</summary>
public class LinearRegressionLine
{
    public readonly double slope;
    public readonly double offset;

    /// <summary>
    /// Fits the line. Points that all share one X give a slope that is not finite.
    /// </summary>
    /// <exception cref="ArgumentException">The arrays differ in length or hold fewer than two points.</exception>
    public LinearRegressionLine(double[] xs, double[] ys)
    {
        if (xs.Length != ys.Length) throw new ArgumentException("The X and Y arrays must have the same length.");
        if (xs.Length < 2) throw new ArgumentException("At least two points are needed.");

        double meanX = xs.Average(), meanY = ys.Average();
        double sumXY = 0, sumXX = 0;
        for (int i = 0; i < xs.Length; i++)
        {
            sumXY += (xs[i] - meanX) * (ys[i] - meanY);
            sumXX += (xs[i] - meanX) * (xs[i] - meanX);
        }
        slope = sumXY / sumXX;
        offset = meanY - slope * meanX;
    }
}
