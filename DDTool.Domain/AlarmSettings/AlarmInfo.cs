using DDTool.Domain.Analysis;

namespace DDTool.Domain.AlarmSettings
{
    /// <summary>
    /// The alarm setting of one feature of a device.
    /// </summary>
    public class AlarmInfo
    {
        public AlarmInfo(IFeatures features, int decimalPlace, AlarmClassifications alarmClassification, double warningLevel, double criticalLevel, double min, double max)
        {
            Features = features;
            DecimalPlace = decimalPlace;
            AlarmClassification = alarmClassification;
            AlarmThresholds = new AlarmThresholds(warningLevel, criticalLevel, min, max);
        }

        public IFeatures Features { get; }

        public int DecimalPlace { get; }

        public AlarmClassifications AlarmClassification { get; }

        public AlarmThresholds AlarmThresholds { get; }
    }
}
