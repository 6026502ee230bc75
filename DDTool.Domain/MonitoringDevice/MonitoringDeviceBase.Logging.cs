using System.Xml.Serialization;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// The series of a logging run, kept in memory only: every poll appends a time stamp, a value
    /// with the index of that time stamp to each feature series, and a value to each status.
    /// </summary>
    public abstract partial class MonitoringDeviceBase
    {
        private List<LoggingParameter> loggingTargetFeatures = new();

        [XmlIgnore]
        public List<DateTime> TimeStamps { get; } = new();

        [XmlIgnore]
        public IEnumerable<LoggingParameter> LoggingTargetFeatures => loggingTargetFeatures;

        /// <summary>
        /// The statuses of the family, one entry per status name.
        /// </summary>
        protected abstract LoggingStatusesBase LoggingStatuses { get; }

        public abstract IReadOnlyList<Features> GetLoggingFeatures();

        public abstract IEnumerable<string> GetLoggingTargetStatusNames();

        public void ClearLoggingData()
        {
            TimeStamps.Clear();
            loggingTargetFeatures = GetLoggingFeatures().Select(NewSeries).ToList();
            LoggingStatuses.Clear();
        }

        /// <summary>
        /// Matches the series to the logging-target features after they changed: a feature that
        /// stays keeps its series, a new one gets an empty series.
        /// </summary>
        public void UpdateLoggingTargetFeaturesSeries()
        {
            loggingTargetFeatures = GetLoggingFeatures().Select(f => loggingTargetFeatures.FirstOrDefault(p => p.Features == f) ?? NewSeries(f)).ToList();
        }

        public void AddLoggingData(DateTime timeStamp, IReadOnlyList<double> featureValues, IReadOnlyList<int> statusValues)
        {
            TimeStamps.Add(timeStamp);
            var index = TimeStamps.Count - 1;
            for (var i = 0; i < loggingTargetFeatures.Count; i++)
            {
                loggingTargetFeatures[i].Values!.Add(featureValues[i]);
                loggingTargetFeatures[i].TimeStampIndexes!.Add(index);
            }
            var names = GetLoggingTargetStatusNames().ToList();
            for (var i = 0; i < names.Count; i++)
            {
                LoggingStatuses.Add(names[i], index, statusValues[i]);
            }
        }

        private static LoggingParameter NewSeries(Features features) => new(features) { Values = new(), TimeStampIndexes = new() };
    }
}
