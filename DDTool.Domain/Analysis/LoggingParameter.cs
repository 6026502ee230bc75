namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// A feature with its captured values.
    /// </summary>
    public class LoggingParameter
    {
        public LoggingParameter(IFeatures features)
        {
            Features = features;
        }

        public IFeatures Features { get; }

        /// <summary>
        /// Null or empty until values are captured.
        /// </summary>
        public List<double>? Values { get; set; }
    }
}
