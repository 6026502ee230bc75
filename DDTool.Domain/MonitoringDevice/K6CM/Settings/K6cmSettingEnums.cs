using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6CM.Settings
{
    /// <summary>
    /// The contact form of the transistor output.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TransistorOutputMethod
    {
        [Display(Name = nameof(Resources.NormallyOpen), ResourceType = typeof(Resources))]
        NormallyOpen,

        [Display(Name = nameof(Resources.NormallyClosed), ResourceType = typeof(Resources))]
        NormallyClosed,
    }

    /// <summary>
    /// The value the device displays.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum DisplayValueType
    {
        [Display(Name = nameof(Resources.PresentValue), ResourceType = typeof(Resources))]
        Present,

        [Display(Name = nameof(Resources.AverageValue), ResourceType = typeof(Resources))]
        Average,
    }

    /// <summary>
    /// The circuit the motor is connected to.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CircuitTopologyRange
    {
        [Display(Name = nameof(Resources.SinglePhase), ResourceType = typeof(Resources))]
        SinglePhase,

        [Display(Name = nameof(Resources.ThreePhase), ResourceType = typeof(Resources))]
        ThreePhase,
    }

    /// <summary>
    /// Whether the motor is driven by an inverter.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum UsingInverterRange
    {
        [Display(Name = nameof(Resources.NotUsed), ResourceType = typeof(Resources))]
        NotUsed,

        [Display(Name = nameof(Resources.Used), ResourceType = typeof(Resources))]
        Used,
    }

    /// <summary>
    /// Whether the measurement for inverter drive is used.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum InverterSpecialMeasurementRange
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// What starts a measurement.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerModeRange
    {
        [Display(Name = nameof(Resources.TriggerModeAuto), ResourceType = typeof(Resources))]
        Auto,

        [Display(Name = nameof(Resources.TriggerModeLevelItself), ResourceType = typeof(Resources))]
        Level,

        [Display(Name = nameof(Resources.TriggerModeExternal), ResourceType = typeof(Resources))]
        External,
    }

    /// <summary>
    /// The number of measurements in the moving average.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MovingAverageTimesRange
    {
        [Display(Name = nameof(Resources.Times1), ResourceType = typeof(Resources))]
        Times1,

        [Display(Name = nameof(Resources.Times5), ResourceType = typeof(Resources))]
        Times5,

        [Display(Name = nameof(Resources.Times10), ResourceType = typeof(Resources))]
        Times10,

        [Display(Name = nameof(Resources.Times20), ResourceType = typeof(Resources))]
        Times20,
    }

    /// <summary>
    /// The number of measurements in the moving average of degradation level 1.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum DegradationLevel1MovingAverageTimes
    {
        [Display(Name = nameof(Resources.Times1), ResourceType = typeof(Resources))]
        Times1,

        [Display(Name = nameof(Resources.Times5), ResourceType = typeof(Resources))]
        Times5,

        [Display(Name = nameof(Resources.Times10), ResourceType = typeof(Resources))]
        Times10,

        [Display(Name = nameof(Resources.Times20), ResourceType = typeof(Resources))]
        Times20,
    }

    /// <summary>
    /// The number of measurements in the moving average of degradation level 2.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum DegradationLevel2MovingAverageTimes
    {
        [Display(Name = nameof(Resources.Times1), ResourceType = typeof(Resources))]
        Times1,

        [Display(Name = nameof(Resources.Times5), ResourceType = typeof(Resources))]
        Times5,

        [Display(Name = nameof(Resources.Times10), ResourceType = typeof(Resources))]
        Times10,

        [Display(Name = nameof(Resources.Times20), ResourceType = typeof(Resources))]
        Times20,
    }

    /// <summary>
    /// How the current must meet the trigger level.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerTypeRange
    {
        [Display(Name = nameof(Resources.RisingEdge), ResourceType = typeof(Resources))]
        RisingEdge,

        [Display(Name = nameof(Resources.FallingEdge), ResourceType = typeof(Resources))]
        FallingEdge,
    }
}
