using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Properties;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// The temperature unit of a device; the display names are the unit symbols.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TemperatureUnitRange
    {
        [Display(Name = nameof(Resources.Celsius), ResourceType = typeof(Resources))]
        Celsius,

        [Display(Name = nameof(Resources.Fahrenheit), ResourceType = typeof(Resources))]
        Fahrenheit,
    }

    /// <summary>
    /// Whether an alarm output stays on until it is reset.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmLatchRange
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// Whether the device counts the running time.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum UseRunningTimeRange
    {
        [Display(Name = nameof(Resources.Disabled), ResourceType = typeof(Resources))]
        Disabled,

        [Display(Name = nameof(Resources.Enabled), ResourceType = typeof(Resources))]
        Enabled,
    }

    /// <summary>
    /// The rated current of the current input.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum CurrentInputRanges
    {
        [Display(Name = nameof(Resources.CurrentInput50A), ResourceType = typeof(Resources))]
        A50,

        [Display(Name = nameof(Resources.CurrentInput100A), ResourceType = typeof(Resources))]
        A100,

        [Display(Name = nameof(Resources.CurrentInput200A), ResourceType = typeof(Resources))]
        A200,

        [Display(Name = nameof(Resources.CurrentInput400A), ResourceType = typeof(Resources))]
        A400,
    }
}
