using DDTool.Domain.Measurement;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// Which channels of the K7DD's features log a capture reads.
    /// </summary>
    public static class K7ddFeaturesIndex
    {
        /// <summary>
        /// Key: the position of the feature in K7ddFeaturesSource.GetFeatures(wiringMethod), which is
        /// also the position of its values in the capture; value: its channel in the device.
        /// </summary>
        public static IReadOnlyDictionary<int, int> GetFeaturesChannelIndexes(WiringMethods wiringMethod)
        {
            return K7ddFeaturesSource.GetFeatures(wiringMethod)
                .Select((features, i) => (features, i))
                .ToDictionary(x => x.i, x => K7ddFeaturesSource.GetChannelIndex(x.features));
        }
    }
}
