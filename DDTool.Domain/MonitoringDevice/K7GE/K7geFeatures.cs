using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    /// <summary>
    /// The measured value of one K7GE channel, sent as a 16-bit integer that stands for value × 10.
    /// </summary>
    public record K7geFeatures : Features
    {
        public const int DecimalPlace = 1;

        public K7geFeatures(string body, int channelIndex)
        {
            Symbol = new Symbol(body);
            ChannelIndex = channelIndex;
        }

        /// <summary>
        /// 0 for CH1, 1 for CH2; also the place of the value in the device's logging registers.
        /// </summary>
        public int ChannelIndex { get; }

        public static double ToValue(short raw) => raw / Math.Pow(10, DecimalPlace);

        public static IReadOnlyList<K7geFeatures> AllFeatures { get; } = [new("VALUE_CH1", 0), new("VALUE_CH2", 1)];
    }
}
