using System.Xml.Serialization;
using DDTool.Domain.Analysis;

namespace DDTool.Domain.AlarmSettings
{
    /// <summary>
    /// The alarm setting of one feature of a device. The project file keeps it with the feature as
    /// its own class.
    /// </summary>
    public class AlarmInfo
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public AlarmInfo()
        {
        }

        public AlarmInfo(IFeatures features, int decimalPlace, AlarmClassifications alarmClassification, double warningLevel, double criticalLevel, double min, double max)
        {
            Features = features;
            DecimalPlace = decimalPlace;
            AlarmClassification = alarmClassification;
            AlarmThresholds = new AlarmThresholds(warningLevel, criticalLevel, min, max);
        }

        [XmlIgnore]
        public IFeatures Features { get; set; } = new Features();

        /// <summary>
        /// Features as the project file keeps it.
        /// </summary>
        [XmlElement(nameof(Features))]
        public Features StoredFeatures
        {
            get => (Features)Features;
            set => Features = value;
        }

        public int DecimalPlace { get; set; }

        public AlarmClassifications AlarmClassification { get; set; }

        public AlarmThresholds AlarmThresholds { get; set; } = new();
    }
}
