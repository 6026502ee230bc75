/*
 * Models the items that a logging target selection displays. Feature items pair a feature set with
 * optional alarm thresholds, and format those thresholds as text using a per-item number of
 * decimal places. Sensor items group one feature item per feature of a sensor. Status items carry
 * a name, a key and a channel index. Feature items built from features alone have no thresholds,
 * so their threshold texts are empty.
 */
using System.Collections.Generic;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.UI.Logging
{
    internal class LoggingTargetFeatureItem
    {
        /// <summary>
        /// Stays null for items built only from features. A null value makes the format string
        /// plain "N", which uses the culture's default decimal count.
        /// </summary>
        private readonly int? decimalPlace;

        public bool IsShown { get; set; }
        public IFeatures Features { get; }
        public AlarmThresholds? AlarmThresholds { get; }
        /// <summary>
        /// The lower text shows the warning level and the higher text shows the critical level.
        /// Either text is empty when the thresholds or that level are null.
        /// </summary>
        public string LowerAlarmThresholdText => GetDecimalText(AlarmThresholds?.WarningLevel);
        public string HigherAlarmThresholdText => GetDecimalText(AlarmThresholds?.CriticalLevel);

        internal LoggingTargetFeatureItem(IFeatures features)
        {
            Features = features;
        }

        internal LoggingTargetFeatureItem(FeaturesAnalysisResult source) : this(source.Features)
        {
            decimalPlace = source.DecimalPlace;
            AlarmThresholds = source.AdjustedAlarmThresholds;
        }

        internal LoggingTargetFeatureItem(AlarmInfo alarmInfo) : this(alarmInfo.Features)
        {
            decimalPlace = alarmInfo.DecimalPlace;
            AlarmThresholds = alarmInfo.AlarmThresholds;
        }

        private string GetDecimalText(double? value)
        {
            if (value == null)
                return string.Empty;

            // For example, 1234.567 with decimalPlace 2 gives "1,234.57" in an en-US culture, with
            // group separators and rounding.
            return ((double)value).ToString($"N{decimalPlace}");
        }
    }

    internal class LoggingTargetSensorItem
    {
        public string SensorName { get; set; }
        public List<LoggingTargetFeatureItem> ListSegment { get; set; }

        internal LoggingTargetSensorItem(K6pmSensorSource sensor)
        {
            SensorName = sensor.Name;

            ListSegment = new List<LoggingTargetFeatureItem>();
            // These items use the features-only constructor, so they carry no thresholds or
            // decimal place.
            foreach (var f in sensor.ListFeature)
            {
                ListSegment.Add(new LoggingTargetFeatureItem(f));
            }
        }
    }
	internal class LoggingTargetStatusItem
	{
		public bool IsShown { get; set; }
		public string Name { get; }
        public string Key { get; set; } = string.Empty;
        public int ChannelIndex { get; set; }

        internal LoggingTargetStatusItem(string name)
		{
			Name = name;
		}
        /// <summary>
        /// The name-only constructor leaves Key empty and ChannelIndex at zero.
        /// </summary>
        internal LoggingTargetStatusItem(string name,string key,int channelIndex)
        {
            Name = name;
            Key = key;
            ChannelIndex= channelIndex;
        }
    }
}
