using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// What starts a measurement: the trigger source crossing the trigger level, the system trigger input, or nothing (continuous).
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerModes
    {
        [Display(Name = nameof(Resources.TriggerModeLevelItself), ResourceType = typeof(Resources))]
        LevelItself,

        [Display(Name = nameof(Resources.TriggerModeSystemTriggerInput), ResourceType = typeof(Resources))]
        SystemTriggerInput,

        [Display(Name = nameof(Resources.TriggerModeNone), ResourceType = typeof(Resources))]
        None,
    }

    /// <summary>
    /// How the trigger source must meet the trigger level.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum TriggerClassifications
    {
        [Display(Name = nameof(Resources.RisingEdge), ResourceType = typeof(Resources))]
        RisingEdge,

        [Display(Name = nameof(Resources.FallingEdge), ResourceType = typeof(Resources))]
        FallingEdge,

        [Display(Name = nameof(Resources.EqualOrAbove), ResourceType = typeof(Resources))]
        EqualOrAbove,
    }

    /// <summary>
    /// The number of channels in use.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum MaximumCH
    {
        [Display(Name = nameof(Resources.OneCH), ResourceType = typeof(Resources))]
        OneCH,

        [Display(Name = nameof(Resources.TwoCH), ResourceType = typeof(Resources))]
        TwoCH,
    }
}
