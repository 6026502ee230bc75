using System.Xml.Serialization;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Domain.Measurement;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// The initial and trigger settings. An enum setting's default is its first member.
    /// </summary>
    public partial class K7dd
    {
        public WiringMethods WiringMethod { get; set; }

        public CurrentInputRanges CurrentInputRange { get; set; }

        public VoltageInputRanges VoltageInputRange { get; set; }

        /// <summary>
        /// The cycle in which the device computes its features, in ms.
        /// </summary>
        public QuantityParameter ParameterCalculationCycle { get; set; } = new(10, 1000, 0, 50, "ms");

        /// <summary>
        /// The parameter calculation cycle in ms: the sample interval of the trigger waveforms.
        /// </summary>
        public int ParameterCalculationCycleAsMilliSeconds => ParameterCalculationCycle.Value;

        public TriggerModes TriggerMode { get; set; }

        public TriggerClassifications TriggerClassification { get; set; }

        /// <summary>
        /// In the unit of the trigger source; a signed 16-bit raw value.
        /// </summary>
        public QuantityParameter TriggerLevel { get; set; } = new(-32767, 32767, 2, 0);

        /// <summary>
        /// Samples checked before the level is first crossed.
        /// </summary>
        public QuantityParameter DelayCount { get; set; } = new(0, 1000, 0, 0);

        /// <summary>
        /// Samples measured after the trigger.
        /// </summary>
        public QuantityParameter MeasureCount { get; set; } = new(1, 1000, 0, 1);

        /// <summary>
        /// For EqualOrAbove: the measurement ends below TriggerLevel − Hysteresis.
        /// </summary>
        public QuantityParameter Hysteresis { get; set; } = new(0, 32767, 2, 0);

        /// <summary>
        /// The trigger source as its place among TriggerFeatures (the order of the trigger
        /// channels); this is what the device and the project file keep.
        /// </summary>
        public int TriggerSourceIndex { get; set; }

        /// <summary>
        /// The trigger features with their captured waveforms.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<LoggingParameter> TriggerFeatures { get; set; } = new List<LoggingParameter>();

        /// <summary>
        /// The system trigger input (0/1) captured with TriggerFeatures.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<int> OuterTriggerSignal { get; set; } = new List<int>();

        /// <summary>
        /// The entry of TriggerFeatures at TriggerSourceIndex. Setting a feature that is not among
        /// them, or null, selects the first one.
        /// </summary>
        [XmlIgnore]
        public LoggingParameter? TriggerSource
        {
            get => TriggerFeatures.ElementAtOrDefault(TriggerSourceIndex);
            set => TriggerSourceIndex = Math.Max(0, TriggerFeatures.ToList().FindIndex(f => f.Features == value?.Features));
        }

        /// <summary>
        /// Restores the initial settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            var changed = WiringMethod != default || CurrentInputRange != default || VoltageInputRange != default
                || ParameterCalculationCycle.Value != ParameterCalculationCycle.DefaultValue;
            WiringMethod = default;
            CurrentInputRange = default;
            VoltageInputRange = default;
            ParameterCalculationCycle.SetDefaultValue();
            return changed;
        }

        /// <summary>
        /// Restores the trigger settings except the trigger source, which depends on the captured
        /// features; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToTriggerSettings()
        {
            var changed = TriggerMode != default || TriggerClassification != default
                || TriggerLevel.Value != TriggerLevel.DefaultValue || DelayCount.Value != DelayCount.DefaultValue
                || MeasureCount.Value != MeasureCount.DefaultValue || Hysteresis.Value != Hysteresis.DefaultValue;
            TriggerMode = default;
            TriggerClassification = default;
            TriggerLevel.SetDefaultValue();
            DelayCount.SetDefaultValue();
            MeasureCount.SetDefaultValue();
            Hysteresis.SetDefaultValue();
            return changed;
        }
    }
}
