using System.Xml.Serialization;

namespace DDTool.Application.Logging
{
    /// <summary>
    /// What the logging screen keeps for a machine-and-device pair: where the logging-target
    /// features come from and which items the charts show.
    /// </summary>
    public class LoggingInfo
    {
        public LoggingTargetTypes LoggingTargetType { get; set; }

        /// <summary>
        /// K6PM: the shown segments, Key the sensor index and Value the segment index.
        /// </summary>
        [XmlIgnore]
        public List<KeyValuePair<int, int>>? ShownSensorIndexs { get; set; }

        /// <summary>
        /// ShownSensorIndexs as the project file keeps them.
        /// </summary>
        [XmlArray(nameof(ShownSensorIndexs))]
        public ShownSensorIndex[]? StoredShownSensorIndexs
        {
            get => ShownSensorIndexs?.Select(p => new ShownSensorIndex { SensorIndex = p.Key, SegmentIndex = p.Value }).ToArray();
            set => ShownSensorIndexs = value?.Select(p => new KeyValuePair<int, int>(p.SensorIndex, p.SegmentIndex)).ToList();
        }

        /// <summary>
        /// The positions of the shown items in the feature list.
        /// </summary>
        public List<int>? ShownFeaturesIndexes { get; set; }

        /// <summary>
        /// The positions of the shown items in the status list.
        /// </summary>
        public List<int>? ShownStatusesIndexes { get; set; }
    }

    /// <summary>
    /// One entry of LoggingInfo.ShownSensorIndexs.
    /// </summary>
    public class ShownSensorIndex
    {
        public int SensorIndex { get; set; }

        public int SegmentIndex { get; set; }
    }

    /// <summary>
    /// Where the logging-target features of a K7DD come from.
    /// </summary>
    public enum LoggingTargetTypes
    {
        AllFeatures,
        FeaturesAnalysisResults,
        AlarmSettings,
    }
}
