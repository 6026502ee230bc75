namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public partial class K7tm
    {
        /// <summary>
        /// The parameters of each channel: index 0 is CH1, index 1 is CH2. Always two entries, also
        /// on a one-channel device. An array, so that opening the project replaces the two entries
        /// instead of adding to them.
        /// </summary>
        public K7tmChannelParameter[] ChannelParameters { get; set; } = { new(), new() };

        /// <summary>
        /// Puts the alarm values of both channels back to their defaults; true when any value changed.
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            return MonitoringDeviceAlarm.SetDefaultValues(ChannelParameters.SelectMany(x => x.GetAlarmParameters()).ToArray());
        }
    }

    /// <summary>
    /// The parameters of one K7TM channel.
    /// </summary>
    public partial class K7tmChannelParameter
    {
        /// <summary>
        /// Heater deterioration, warning level: 0.0 to 100.0 %.
        /// </summary>
        public QuantityParameter HeaterDeteriorationAlarmValue_Warning { get; set; } = new(0, 1000, 1, 100, "%");

        /// <summary>
        /// Heater deterioration, critical level: 0.0 to 100.0 %.
        /// </summary>
        public QuantityParameter HeaterDeteriorationAlarmValue_Critical { get; set; } = new(0, 1000, 1, 200, "%");

        /// <summary>
        /// Change rate of the resistance value against the last one: 0.0 to 100.0 %.
        /// </summary>
        public QuantityParameter LastResistanceValueChangeRateAlarmValue { get; set; } = new(0, 1000, 1, 50, "%");

        /// <summary>
        /// Heater burnout: the voltage at or above which a missing current counts as a burnout, 0.0 to 600.0 V.
        /// </summary>
        public QuantityParameter HeaterBurnoutAlarmValue_Voltage { get; set; } = new(0, 6000, 1, 200, "V");

        /// <summary>
        /// Heater burnout: the current below which the heater counts as burnt out, 0.0 to 500.0 A.
        /// </summary>
        public QuantityParameter HeaterBurnoutAlarmValue_Current { get; set; } = new(0, 5000, 1, 5, "A");

        /// <summary>
        /// The five alarm values in this order: deterioration warning, deterioration critical, change
        /// rate, burnout voltage, burnout current.
        /// </summary>
        public QuantityParameter[] GetAlarmParameters()
        {
            return new[]
            {
                HeaterDeteriorationAlarmValue_Warning,
                HeaterDeteriorationAlarmValue_Critical,
                LastResistanceValueChangeRateAlarmValue,
                HeaterBurnoutAlarmValue_Voltage,
                HeaterBurnoutAlarmValue_Current,
            };
        }
    }
}
