using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// A feature of the K7DD. The device sends its values as 16-bit integers that stand for
    /// value × 10^DecimalPlace.
    /// </summary>
    public record K7ddFeatures : Features
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public K7ddFeatures()
        {
        }

        public K7ddFeatures(string body, int decimalPlace)
        {
            Symbol = new Symbol(body);
            DecimalPlace = decimalPlace;
        }

        public int DecimalPlace { get; set; }

        /// <summary>
        /// The value a raw device integer stands for.
        /// </summary>
        public double ToValue(short raw) => raw / Math.Pow(10, DecimalPlace);
    }
}
