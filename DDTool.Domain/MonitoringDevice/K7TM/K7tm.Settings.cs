namespace DDTool.Domain.MonitoringDevice.K7TM
{
    /// <summary>
    /// The initial settings and the reference resistances.
    /// </summary>
    public partial class K7tm
    {
        public MaximumCH MaximumCH { get; set; }

        public bool IsTwoCH => MaximumCH == MaximumCH.TwoCH;

        /// <summary>
        /// The heater resistance of CH1 that the deterioration is measured against, in Ω; 0 while
        /// none is registered.
        /// </summary>
        public QuantityParameter ReferenceResistanceCH1 { get; set; } = new(0, 65535, 2, 0, "Ω");

        /// <summary>
        /// As ReferenceResistanceCH1, for CH2.
        /// </summary>
        public QuantityParameter ReferenceResistanceCH2 { get; set; } = new(0, 65535, 2, 0, "Ω");

        /// <summary>
        /// The reference resistance of a channel: 0 is CH1, 1 is CH2.
        /// </summary>
        public QuantityParameter GetReferenceResistance(int channelIndex) => channelIndex == 0 ? ReferenceResistanceCH1 : ReferenceResistanceCH2;

        /// <summary>
        /// Restores the initial settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            var changed = MaximumCH != default;
            MaximumCH = default;
            return changed;
        }
    }
}
