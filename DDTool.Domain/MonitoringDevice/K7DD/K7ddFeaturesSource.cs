using DDTool.Domain.Measurement;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// The features a K7DD computes. Their position in AllFeatures is their channel number in the
    /// device: the channel of the features log and the offset of the memorized maximum and minimum
    /// values. Which of them a device gives depends on its wiring method.
    /// </summary>
    public static class K7ddFeaturesSource
    {
        public const string Frequency = "FREQ";

        public static IReadOnlyList<K7ddFeatures> AllFeatures { get; } =
        [
            new("V_RMS1", 1), new("V_RMS2", 1), new("V_RMS3", 1), new("V_UNB", 1),
            new("I_RMS1", 2), new("I_RMS2", 2), new("I_RMS3", 2), new("I_UNB", 1),
            new("P", 2), new("PF", 2), new(Frequency, 1),
        ];

        /// <summary>
        /// The RMS voltage of each measured phase, and the voltage unbalance for three phases; none
        /// for Delta.
        /// </summary>
        public static List<K7ddFeatures> GetVoltageFeatures(WiringMethods wiringMethod)
        {
            return wiringMethod == WiringMethods.Delta ? [] : GetPhaseFeatures("V", wiringMethod);
        }

        /// <summary>
        /// The RMS current of each measured phase, and the current unbalance for three phases.
        /// </summary>
        public static List<K7ddFeatures> GetCurrentFeatures(WiringMethods wiringMethod)
        {
            return GetPhaseFeatures("I", wiringMethod);
        }

        /// <summary>
        /// Power, power factor and frequency; only the frequency for Delta, where no voltage is
        /// measured.
        /// </summary>
        public static List<K7ddFeatures> GetOtherFeatures(WiringMethods wiringMethod)
        {
            string[] bodies = wiringMethod == WiringMethods.Delta ? [Frequency] : ["P", "PF", Frequency];
            return AllFeatures.Where(f => bodies.Contains(f.Symbol.Body)).ToList();
        }

        /// <summary>
        /// Voltage, current and other features, in this order: the order of a features capture.
        /// </summary>
        public static List<K7ddFeatures> GetFeatures(WiringMethods wiringMethod)
        {
            return [.. GetVoltageFeatures(wiringMethod), .. GetCurrentFeatures(wiringMethod), .. GetOtherFeatures(wiringMethod)];
        }

        /// <summary>
        /// The feature with this symbol body, or null.
        /// </summary>
        public static K7ddFeatures? GetFeatures(string body)
        {
            return AllFeatures.FirstOrDefault(f => f.Symbol.Body == body);
        }

        /// <summary>
        /// The channel number of the feature in the device.
        /// </summary>
        public static int GetChannelIndex(K7ddFeatures features)
        {
            return AllFeatures.ToList().IndexOf(features);
        }

        private static List<K7ddFeatures> GetPhaseFeatures(string prefix, WiringMethods wiringMethod)
        {
            var phaseCount = wiringMethod switch
            {
                WiringMethods.SinglePhaseTwoWire => 1,
                WiringMethods.SinglePhaseThreeWire => 2,
                _ => 3,
            };
            var bodies = Enumerable.Range(1, phaseCount).Select(i => $"{prefix}_RMS{i}").ToList();
            if (phaseCount == 3) { bodies.Add($"{prefix}_UNB"); }
            return AllFeatures.Where(f => bodies.Contains(f.Symbol.Body)).ToList();
        }
    }
}
