using System.Xml.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// The logging settings and the series of a logging run: the segment temperatures of the
    /// registered sensors.
    /// </summary>
    public partial class K6pm
    {
        public const string CautionStatus = "Caution output";

        public const string WarningStatus = "Warning output";

        public K6pmLoggingIntervals LoggingInterval { get; set; }

        /// <summary>
        /// The registered sensors (ListSensorSettingBasicCompleted), in sensor number order.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<K6pmSensorSource> LoggingTargetFeaturesInfo => DeviceInfoList.Where(s => ListSensorSettingBasicCompleted.Contains(s.NoInt)).Select(s => new K6pmSensorSource(s)).ToList();

        /// <summary>
        /// Null: the K6PM keeps its thresholds in the device, not in the project.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<AlarmInfo>? AlarmInfos { get; set; }

        [XmlIgnore]
        public IndexedLoggingStatuses K6pmStatuses { get; } = new();

        protected override LoggingStatusesBase LoggingStatuses => K6pmStatuses;

        public override IReadOnlyList<Features> GetLoggingFeatures() => LoggingTargetFeaturesInfo.SelectMany(s => s.ListFeature).ToList();

        public override IEnumerable<string> GetLoggingTargetStatusNames() => [CautionStatus, WarningStatus];
    }
}
