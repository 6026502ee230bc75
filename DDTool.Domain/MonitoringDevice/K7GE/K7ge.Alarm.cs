namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public partial class K7ge
    {
        /// <summary>
        /// The warning level of the alarm, 0.0 to 999.9.
        /// </summary>
        public QuantityParameter AlarmValue1 { get; set; } = new(0, 9999, 1, 500);

        /// <summary>
        /// The critical level of the alarm, 0.0 to 999.9.
        /// </summary>
        public QuantityParameter AlarmValue2 { get; set; } = new(0, 9999, 1, 800);

        /// <summary>
        /// Puts the alarm values back to their defaults; true when any value changed.
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            return MonitoringDeviceAlarm.SetDefaultValues(AlarmValue1, AlarmValue2);
        }
    }
}
