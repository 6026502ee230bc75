using System.Xml.Serialization;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public partial class SensorInfo
    {
        /// <summary>
        /// The ambient temperature the threshold calculation last started from, per temperature
        /// unit: key is the name of the TemperatureUnitRange member.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, double> ThresholdAutoSetStdTemp { get; private set; } = new();

        /// <summary>
        /// ThresholdAutoSetStdTemp as the project file keeps it.
        /// </summary>
        public StdTemp[] StoredThresholdAutoSetStdTemp
        {
            get => ThresholdAutoSetStdTemp.Select(p => new StdTemp { Unit = p.Key, Value = p.Value }).ToArray();
            set => ThresholdAutoSetStdTemp = value.ToDictionary(t => t.Unit, t => t.Value);
        }

        /// <summary>
        /// One entry of ThresholdAutoSetStdTemp.
        /// </summary>
        public class StdTemp
        {
            public string Unit { get; set; } = string.Empty;

            public double Value { get; set; }
        }
    }
}
