using System.Xml.Serialization;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// The logging settings and the series of a logging run: the features and statuses of CH1, and
    /// of CH2 on a two-channel device.
    /// </summary>
    public partial class K7tm
    {
        public K7tmLoggingIntervals LoggingInterval { get; set; }

        [XmlIgnore]
        public IEnumerable<K7tmFeatures> LoggingTargetFeaturesInfo => K7tmFeatures.AllFeatures.Where(f => IsTwoCH || f.ChannelIndex == 0);

        [XmlIgnore]
        public K7tmLoggingStatuses Statuses { get; } = new();

        protected override LoggingStatusesBase LoggingStatuses => Statuses;

        /// <summary>
        /// The statuses of each channel logged, CH1 first.
        /// </summary>
        public IEnumerable<K7tmLoggingStatus> GetLoggingTargetStatus()
        {
            return Enumerable.Range(0, IsTwoCH ? 2 : 1).SelectMany(channel => new[]
            {
                new K7tmLoggingStatus(K7tmLoggingStatus.DeteriorationAlarmKey, channel),
                new K7tmLoggingStatus(K7tmLoggingStatus.BurnoutAlarmKey, channel),
            });
        }

        /// <summary>
        /// The heater deterioration of a channel has the warning and critical levels of that
        /// channel; other features have no alarm levels (null).
        /// </summary>
        public AlarmInfo? GetAlarmInfo(IFeatures? features)
        {
            var feature = K7tmFeatures.AllFeatures.FirstOrDefault(f => f.Symbol == features?.Symbol);
            if (feature == null || !feature.IsDeterioration)
            {
                return null;
            }
            var parameter = ChannelParameters[feature.ChannelIndex];
            var warning = parameter.HeaterDeteriorationAlarmValue_Warning;
            var critical = parameter.HeaterDeteriorationAlarmValue_Critical;
            return new AlarmInfo(feature, warning.DecimalPlace, AlarmClassifications.UpperLimit, warning.ValueAsDecimal, critical.ValueAsDecimal, warning.MinimumAsDecimal, warning.MaximumAsDecimal);
        }

        public override IReadOnlyList<Features> GetLoggingFeatures() => LoggingTargetFeaturesInfo.ToList();

        public override IEnumerable<string> GetLoggingTargetStatusNames() => GetLoggingTargetStatus().Select(s => s.Name);
    }
}
