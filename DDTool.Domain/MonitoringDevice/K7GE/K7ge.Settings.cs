using DDTool.Domain.MonitoringDevice.K7GE.Settings;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    /// <summary>
    /// The initial and trigger settings. An enum setting's default is its first member.
    /// </summary>
    public partial class K7ge
    {
        public SettingChangeProtection SettingChangeProtection { get; set; }

        public AlarmPolarity AlarmPolarity { get; set; }

        public DrivingTotalUse DrivingTotalUse { get; set; }

        public MaximumCH MaximumCH { get; set; }

        public TriggerSignalReverse TriggerSignalReverse { get; set; }

        public AverageProcessing AverageProcessing { get; set; }

        /// <summary>
        /// How long the motor must stand still before it counts as stopped, in s.
        /// </summary>
        public QuantityParameter MotorStopWatingTime { get; set; } = new(0, 600, 0, 10, "s");

        /// <summary>
        /// How long after the start the measurement waits for the motor to run steadily, in s.
        /// </summary>
        public QuantityParameter TimeToWaitToStabilize { get; set; } = new(0, 600, 0, 5, "s");

        /// <summary>
        /// Restores the initial settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            var changed = SettingChangeProtection != default || AlarmPolarity != default || DrivingTotalUse != default || MaximumCH != default;
            SettingChangeProtection = default;
            AlarmPolarity = default;
            DrivingTotalUse = default;
            MaximumCH = default;
            return changed;
        }

        /// <summary>
        /// Restores the trigger settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            var changed = TriggerSignalReverse != default || AverageProcessing != default
                || MotorStopWatingTime.Value != MotorStopWatingTime.DefaultValue || TimeToWaitToStabilize.Value != TimeToWaitToStabilize.DefaultValue;
            TriggerSignalReverse = default;
            AverageProcessing = default;
            MotorStopWatingTime.SetDefaultValue();
            TimeToWaitToStabilize.SetDefaultValue();
            return changed;
        }
    }
}
