using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    /// <summary>
    /// A feature of the K6CM, sent as a 16-bit integer that stands for value × 10.
    /// </summary>
    public record K6cmFeatures : Features
    {
        public const int DecimalPlace = 1;

        public K6cmFeatures(string body)
        {
            Symbol = new Symbol(body);
        }

        public static double ToValue(short raw) => raw / Math.Pow(10, DecimalPlace);

        /// <summary>
        /// The motor current (A) and the motor temperature; their position is their place in the
        /// device's logging registers.
        /// </summary>
        public static IReadOnlyList<K6cmFeatures> AllFeatures { get; } = [new("CM_CURRENT"), new("CM_TEMPERATURE")];
    }
}
