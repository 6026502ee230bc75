using System.Xml.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// The logging settings and the series of a logging run.
    /// </summary>
    public partial class K7dd
    {
        public const string AlarmOutputStatus = "Alarm output";

        public const string TriggerInputStatus = "Trigger input";

        public K7ddLoggingIntervals LoggingInterval { get; set; }

        /// <summary>
        /// The features logged: the picked ones, or every feature of the wiring method until some
        /// are picked.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<K7ddFeatures> LoggingTargetK7ddFeaturesInfo
        {
            get => (IEnumerable<K7ddFeatures>?)StoredLoggingTargetK7ddFeatures ?? K7ddFeaturesSource.GetFeatures(WiringMethod);
            set => StoredLoggingTargetK7ddFeatures = value.ToArray();
        }

        /// <summary>
        /// The picked logging-target features as the project file keeps them; null until picked.
        /// </summary>
        [XmlArray(nameof(LoggingTargetK7ddFeaturesInfo))]
        public K7ddFeatures[]? StoredLoggingTargetK7ddFeatures { get; set; }

        [XmlIgnore]
        public LoggingStatuses K7ddStatuses { get; } = new();

        protected override LoggingStatusesBase LoggingStatuses => K7ddStatuses;

        /// <summary>
        /// The decimal places of the K7DD feature with the same symbol; 0 for another feature.
        /// </summary>
        public int GetDecimalPlace(IFeatures? features)
        {
            return features == null ? 0 : K7ddFeaturesSource.GetFeatures(features.Symbol.Body)?.DecimalPlace ?? 0;
        }

        public override IReadOnlyList<Features> GetLoggingFeatures() => LoggingTargetK7ddFeaturesInfo.ToList();

        public override IEnumerable<string> GetLoggingTargetStatusNames() => [AlarmOutputStatus, TriggerInputStatus];
    }
}
