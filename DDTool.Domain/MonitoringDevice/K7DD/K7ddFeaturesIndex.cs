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

        /// <summary>
        /// The channel of the system trigger input (0/1) in the trigger log; the features keep
        /// their own channels there.
        /// </summary>
        public static int TriggerSignalChannelIndex => K7ddFeaturesSource.AllFeatures.Count;

        /// <summary>
        /// The channels a trigger log capture reads: those of GetFeaturesChannelIndexes (the
        /// trigger features are the features of the wiring method), and last, under the key after
        /// them, the system trigger input.
        /// </summary>
        public static IReadOnlyDictionary<int, int> GetTriggerFeaturesChannelIndexes(WiringMethods wiringMethod)
        {
            var indexes = GetFeaturesChannelIndexes(wiringMethod).ToDictionary(p => p.Key, p => p.Value);
            indexes.Add(indexes.Count, TriggerSignalChannelIndex);
            return indexes;
        }
    }
}
