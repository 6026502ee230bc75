using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7GE.Settings
{
    /// <summary>
    /// Whether the settings on the device itself are locked.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum SettingChangeProtection
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// The contact form of the alarm output.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmPolarity
    {
        [Display(Name = nameof(Resources.NormallyOpen), ResourceType = typeof(Resources))]
        NormallyOpen,

        [Display(Name = nameof(Resources.NormallyClosed), ResourceType = typeof(Resources))]
        NormallyClosed,
    }

    /// <summary>
    /// Whether the device totals the driving time.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum DrivingTotalUse
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// Whether the trigger signal input is inverted.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerSignalReverse
    {
        [Display(Name = nameof(Resources.Normal), ResourceType = typeof(Resources))]
        Normal,

        [Display(Name = nameof(Resources.Reverse), ResourceType = typeof(Resources))]
        Reverse,
    }

    /// <summary>
    /// Whether the measured values are averaged.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AverageProcessing
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }
}
