using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    /// <summary>
    /// Whether the device predicts when a temperature reaches its threshold.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum PredictedArrivalTimeRange
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// How many transistor outputs are used; the third one (TR3) has its own output mode.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TransistorOutputTypeRange
    {
        [Display(Name = nameof(Resources.TwoOutputs), ResourceType = typeof(Resources))]
        TwoOutputs,

        [Display(Name = nameof(Resources.ThreeOutputs), ResourceType = typeof(Resources))]
        ThreeOutputs,
    }

    /// <summary>
    /// What the third transistor output (TR3) signals.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum Tr3OutputModes
    {
        [Display(Name = nameof(Resources.Caution), ResourceType = typeof(Resources))]
        Caution,

        [Display(Name = nameof(Resources.Warning), ResourceType = typeof(Resources))]
        Warning,
    }
}
