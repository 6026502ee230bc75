using DDTool.Domain.Analysis;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public partial class K7dd
    {
        /// <summary>
        /// The decimal places of a K7DD feature's values (found by its symbol); 0 for null or a
        /// feature the K7DD does not have.
        /// </summary>
        public int GetDecimalPlace(IFeatures? features)
        {
            return K7ddFeaturesSource.AllFeatures.FirstOrDefault(f => f.Symbol == features?.Symbol)?.DecimalPlace ?? 0;
        }
    }
}
