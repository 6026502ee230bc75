using System.Xml.Serialization;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public partial class K7tmChannelParameter
    {
        /// <summary>
        /// The log of the channel as last read from the device, oldest record first. Read data, not
        /// kept in the project file.
        /// </summary>
        [XmlIgnore]
        public List<K7tmLogRecord> LogRecords { get; set; } = new();
    }

    /// <summary>
    /// One record of the K7TM log of a channel: when it was taken, the heater resistance in Ω and
    /// the heater deterioration in %.
    /// </summary>
    public record K7tmLogRecord(DateTime RecordedAt, double Resistance, double HeaterDeterioration);
}
