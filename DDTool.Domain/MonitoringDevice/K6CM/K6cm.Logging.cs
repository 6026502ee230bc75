using System.Xml.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    /// <summary>
    /// The logging settings and the series of a logging run.
    /// </summary>
    public partial class K6cm
    {
        public const string DegradationLevel1Status = "Degradation level 1";

        public const string DegradationLevel2Status = "Degradation level 2";

        public K6cmLoggingIntervals LoggingInterval { get; set; }

        [XmlIgnore]
        public IEnumerable<K6cmFeatures> LoggingTargetFeaturesInfo => K6cmFeatures.AllFeatures;

        [XmlIgnore]
        public LoggingStatuses K6cmStatuses { get; } = new();

        protected override LoggingStatusesBase LoggingStatuses => K6cmStatuses;

        /// <summary>
        /// The statuses of a model; every model has the two degradation levels.
        /// </summary>
        public IEnumerable<string> GetLoggingTargetStatusNames(K6cmModels model) => [DegradationLevel1Status, DegradationLevel2Status];

        /// <summary>
        /// Always null: the alarm settings of a K6CM are motor data, not levels of its features.
        /// </summary>
        public AlarmInfo? GetAlarmInfo(K6cmFeatures? features) => null;

        public override IReadOnlyList<Features> GetLoggingFeatures() => LoggingTargetFeaturesInfo.ToList();

        public override IEnumerable<string> GetLoggingTargetStatusNames() => GetLoggingTargetStatusNames(Model);
    }
}
