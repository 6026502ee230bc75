// Stand-in for ScottPlot 4 (the plotting library), written for this project. It does not draw.
namespace ScottPlot.Statistics;

public static class Common
{
    /// <summary>
    /// Counts the values in bins of binSize that start at min and reach max (the last bin may
    /// pass it). binEdges has one more element than hist. A value equal to max counts in the last
    /// bin; values outside are left out. With density, each count is divided by the number of
    /// values times binSize, so the bars have a total area of 1.
    /// </summary>
    public static (double[] hist, double[] binEdges) Histogram(double[] values, double min, double max, double binSize, bool density = false)
    {
        if (binSize == 0 || !double.IsFinite(binSize)) throw new ArgumentException("The bin size must be finite and not zero.", nameof(binSize));

        // Rounding absorbs floating-point error, so that a range of 21 bin sizes gives 21 bins.
        int binCount = Math.Max(1, (int)Math.Ceiling(Math.Round((max - min) / binSize, 9)));
        double[] hist = new double[binCount];
        double[] binEdges = Enumerable.Range(0, binCount + 1).Select(i => min + i * binSize).ToArray();
        foreach (double value in values)
        {
            int bin = (int)Math.Floor(Math.Round((value - min) / binSize, 9));
            if (bin == binCount && value == max) bin--;
            if (bin >= 0 && bin < binCount) hist[bin]++;
        }
        if (density && values.Length > 0)
        {
            for (int i = 0; i < binCount; i++) hist[i] /= values.Length * binSize;
        }
        return (hist, binEdges);
    }
}
