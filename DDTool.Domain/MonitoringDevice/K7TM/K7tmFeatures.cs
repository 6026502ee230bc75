using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// A feature of one K7TM channel. The device sends its values as 16-bit integers that stand
    /// for value × 10^DecimalPlace.
    /// </summary>
    public record K7tmFeatures : Features
    {
        public K7tmFeatures(string body, int decimalPlace, int channelIndex)
        {
            Symbol = new Symbol(body);
            DecimalPlace = decimalPlace;
            ChannelIndex = channelIndex;
        }

        public int DecimalPlace { get; }

        /// <summary>
        /// 0 for CH1, 1 for CH2.
        /// </summary>
        public int ChannelIndex { get; }

        /// <summary>
        /// Whether this is the heater deterioration of a channel.
        /// </summary>
        public bool IsDeterioration => Symbol.Body.StartsWith("DET_");

        public double ToValue(short raw) => raw / Math.Pow(10, DecimalPlace);

        /// <summary>
        /// Per channel, in this order: the heater resistance (Ω) and the heater deterioration (%).
        /// Their position is their place in the device's logging registers.
        /// </summary>
        public static IReadOnlyList<K7tmFeatures> AllFeatures { get; } =
        [
            new("R_CH1", 2, 0), new("DET_CH1", 1, 0), new("R_CH2", 2, 1), new("DET_CH2", 1, 1),
        ];
    }

    /// <summary>
    /// A status of one K7TM channel: Key names the status, Name is the text shown.
    /// </summary>
    public record K7tmLoggingStatus(string Key, int ChannelIndex)
    {
        public const string DeteriorationAlarmKey = "Deterioration alarm";

        public const string BurnoutAlarmKey = "Burnout alarm";

        public string Name => $"CH{ChannelIndex + 1} {Key}";
    }

    /// <summary>
    /// The statuses of a K7TM, by key and channel, with the indexes of their time stamps.
    /// </summary>
    public class K7tmLoggingStatuses : LoggingStatusesBase
    {
        public (IEnumerable<int> timeStampIndexes, IEnumerable<int> values) GetValues(string key, int channelIndex)
        {
            var (timeStampIndexes, values) = Get(new K7tmLoggingStatus(key, channelIndex).Name);
            return (timeStampIndexes, values);
        }
    }
}
