namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// A feature: a quantity a monitoring device computes from its measurements.
    /// </summary>
    public interface IFeatures
    {
        Symbol Symbol { get; }

        /// <summary>
        /// The name shown to the user.
        /// </summary>
        string Name { get; }
    }
}
