namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// A feature with its captured values.
    /// </summary>
    public class LoggingParameter
    {
        public LoggingParameter(Features features)
        {
            Features = features;
        }

        public Features Features { get; }

        /// <summary>
        /// Null or empty until values are captured.
        /// </summary>
        public List<double>? Values { get; set; }

        /// <summary>
        /// For each of Values, the index of its time stamp in the device's TimeStamps (ascending);
        /// null when the values have no time stamps.
        /// </summary>
        public List<int>? TimeStampIndexes { get; set; }
    }
}
