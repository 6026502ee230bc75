using System.Xml.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    /// <summary>
    /// The logging settings and the series of a logging run: the measured value of CH1, and of CH2
    /// when the device has two.
    /// </summary>
    public partial class K7ge
    {
        public const string AlarmOutputStatus = "Alarm output";

        public const string MotorRunningStatus = "Motor running";

        public K7geLoggingIntervals LoggingInterval { get; set; }

        [XmlIgnore]
        public IEnumerable<K7geFeatures> LoggingTargetFeaturesInfo => K7geFeatures.AllFeatures.Where(f => MaximumCH == MaximumCH.TwoCH || f.ChannelIndex == 0);

        [XmlIgnore]
        public IndexedLoggingStatuses K7geStatuses { get; } = new();

        protected override LoggingStatusesBase LoggingStatuses => K7geStatuses;

        /// <summary>
        /// The measured values have the alarm values as their levels: AlarmValue1 the warning,
        /// AlarmValue2 the critical one. Null for any other feature.
        /// </summary>
        public AlarmInfo? GetAlarmInfo(IFeatures? features)
        {
            var feature = K7geFeatures.AllFeatures.FirstOrDefault(f => f.Symbol == features?.Symbol);
            if (feature == null)
            {
                return null;
            }
            return new AlarmInfo(feature, AlarmValue1.DecimalPlace, AlarmClassifications.UpperLimit, AlarmValue1.ValueAsDecimal, AlarmValue2.ValueAsDecimal, AlarmValue1.MinimumAsDecimal, AlarmValue1.MaximumAsDecimal);
        }

        public override IReadOnlyList<Features> GetLoggingFeatures() => LoggingTargetFeaturesInfo.ToList();

        public override IEnumerable<string> GetLoggingTargetStatusNames() => [AlarmOutputStatus, MotorRunningStatus];
    }
}
