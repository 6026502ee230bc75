using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// The series of the last logging run of the device.
    /// </summary>
    public partial interface IMonitoringDevice
    {
        /// <summary>
        /// The time of each poll of the run, ascending.
        /// </summary>
        List<DateTime> TimeStamps { get; }

        /// <summary>
        /// One series per logging-target feature, in the order of GetLoggingFeatures.
        /// </summary>
        IEnumerable<LoggingParameter> LoggingTargetFeatures { get; }

        /// <summary>
        /// The logging-target features, in the order in which a poll gives their values.
        /// </summary>
        IReadOnlyList<Features> GetLoggingFeatures();

        /// <summary>
        /// The names of the statuses a poll reads, in the order in which it gives their values.
        /// </summary>
        IEnumerable<string> GetLoggingTargetStatusNames();

        /// <summary>
        /// Starts empty series: no time stamp, an empty series per logging-target feature, no
        /// status value.
        /// </summary>
        void ClearLoggingData();

        /// <summary>
        /// Appends one poll: its time stamp, the values of the logging-target features (in the
        /// order of GetLoggingFeatures) and of the statuses (in the order of
        /// GetLoggingTargetStatusNames).
        /// </summary>
        void AddLoggingData(DateTime timeStamp, IReadOnlyList<double> featureValues, IReadOnlyList<int> statusValues);
    }
}
