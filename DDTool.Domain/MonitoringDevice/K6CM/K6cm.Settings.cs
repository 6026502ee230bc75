/*
 * Holds the initial and trigger settings of a K6CM and puts each group back to its defaults. Enum
 * settings are reset to their zero value (default), and the three quantities are reset through
 * their own SetDefaultValue. Each reset method first works out whether any value differs from its
 * default, and only then assigns the defaults, returning that flag. The two methods cover separate
 * groups, so resetting one page leaves the other untouched.
 */
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;

namespace DDTool.Domain.MonitoringDevice.K6CM
{
    /// <summary>
    /// The initial and trigger settings. An enum setting's default is its first member.
    /// </summary>
    public partial class K6cm
    {
        /// <summary>
        /// This property and the others down to CurrentInverterSpecialMeasurementRange form the
        /// initial settings, the group reset by SetDefaultValuesToInitialSettings.
        /// </summary>
        public AlarmLatchRange CurrentAlarmLatch { get; set; }

        public TransistorOutputMethod CurrentOutputMethod { get; set; }

        public CurrentInputRanges CurrentInputRange { get; set; }

        public UseRunningTimeRange CurrentUseRunningTime { get; set; }

        public DisplayValueType CurrentDisplayValueType { get; set; }

        public TemperatureUnitRange CurrentTemperatureUnitRange { get; set; }

        public CircuitTopologyRange CurrentCircuitTopologyRange { get; set; }

        public UsingInverterRange CurrentUsingInverterRange { get; set; }

        public InverterSpecialMeasurementRange CurrentInverterSpecialMeasurementRange { get; set; }

        /// <summary>
        /// This property and the others down to CurrentTriggerTypeRange, together with the three
        /// quantities below, form the trigger settings, the group reset by
        /// SetDefaultValuesToTriggerSettings.
        /// </summary>
        public TriggerModeRange CurrentTriggerModeRange { get; set; }

        public MovingAverageTimesRange CurrentMovingAverageTimesRange { get; set; }

        public DegradationLevel1MovingAverageTimes CurrentDegradationLevel1MovingAverageTimes { get; set; }

        public DegradationLevel2MovingAverageTimes CurrentDegradationLevel2MovingAverageTimes { get; set; }

        public TriggerTypeRange CurrentTriggerTypeRange { get; set; }

        /// <summary>
        /// Measurements checked before the level is first crossed.
        /// </summary>
        public QuantityParameter DelayCount { get; set; } = new(0, 100, 0, 0);

        /// <summary>
        /// The current that starts a measurement, in A.
        /// </summary>
        public QuantityParameter TriggerLevel { get; set; } = new(0, 9999, 1, 10, "A");

        /// <summary>
        /// The measuring time after the trigger, in s.
        /// </summary>
        public QuantityParameter MeasureCount { get; set; } = new(1, 600, 0, 10, "s");

        /// <summary>
        /// Restores the initial settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            // The flag must be taken before the assignments below, because afterwards every
            // comparison would be false. For example, if only CurrentDisplayValueType is Average,
            // the flag is true and the method returns true. If nothing differs, it returns false
            // even though the assignments still run.
            var changed = CurrentAlarmLatch != default || CurrentOutputMethod != default || CurrentInputRange != default
                || CurrentUseRunningTime != default || CurrentDisplayValueType != default || CurrentTemperatureUnitRange != default
                || CurrentCircuitTopologyRange != default || CurrentUsingInverterRange != default
                || CurrentInverterSpecialMeasurementRange != default;
            CurrentAlarmLatch = default;
            CurrentOutputMethod = default;
            CurrentInputRange = default;
            CurrentUseRunningTime = default;
            CurrentDisplayValueType = default;
            CurrentTemperatureUnitRange = default;
            CurrentCircuitTopologyRange = default;
            CurrentUsingInverterRange = default;
            CurrentInverterSpecialMeasurementRange = default;
            return changed;
        }

        /// <summary>
        /// Restores the trigger settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            // A quantity counts as changed when its Value differs from its DefaultValue. A
            // TriggerLevel moved off its default makes the flag true even if every enum is still
            // at default.
            var changed = CurrentTriggerModeRange != default || CurrentMovingAverageTimesRange != default
                || CurrentDegradationLevel1MovingAverageTimes != default || CurrentDegradationLevel2MovingAverageTimes != default
                || CurrentTriggerTypeRange != default || DelayCount.Value != DelayCount.DefaultValue
                || TriggerLevel.Value != TriggerLevel.DefaultValue || MeasureCount.Value != MeasureCount.DefaultValue;
            CurrentTriggerModeRange = default;
            CurrentMovingAverageTimesRange = default;
            CurrentDegradationLevel1MovingAverageTimes = default;
            CurrentDegradationLevel2MovingAverageTimes = default;
            CurrentTriggerTypeRange = default;
            // The existing parameter objects stay in the properties and are set back in place
            // rather than replaced.
            DelayCount.SetDefaultValue();
            TriggerLevel.SetDefaultValue();
            MeasureCount.SetDefaultValue();
            return changed;
        }
    }
}
