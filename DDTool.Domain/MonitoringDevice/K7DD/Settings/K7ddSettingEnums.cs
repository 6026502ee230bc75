/*
 * Names the rated voltages of the K7DD voltage input, each shown by the type converter through its
 * localized resource text.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7DD.Settings
{
    /// <summary>
    /// The rated voltage of the voltage input.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum VoltageInputRanges
    {
        /// <summary>
        /// First member, so the default that SetDefaultValuesToInitialSettings restores to
        /// VoltageInputRange.
        /// </summary>
        [Display(Name = nameof(Resources.VoltageInput100V), ResourceType = typeof(Resources))]
        V100,

        [Display(Name = nameof(Resources.VoltageInput200V), ResourceType = typeof(Resources))]
        V200,

        [Display(Name = nameof(Resources.VoltageInput400V), ResourceType = typeof(Resources))]
        V400,
    }
}
