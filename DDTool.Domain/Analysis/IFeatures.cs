namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// A measured feature of a device. The instances are shared, so one feature is one object.
    /// </summary>
    public interface IFeatures
    {
        /// <summary>
        /// The localized name.
        /// </summary>
        string Name { get; }
    }
}
