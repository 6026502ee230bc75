using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// How the device is wired to the power line.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum WiringMethods
    {
        [Display(Name = nameof(Resources.ThreePhaseThreeWire), ResourceType = typeof(Resources))]
        ThreePhaseThreeWire,

        [Display(Name = nameof(Resources.ThreePhaseFourWire), ResourceType = typeof(Resources))]
        ThreePhaseFourWire,

        [Display(Name = nameof(Resources.Delta), ResourceType = typeof(Resources))]
        Delta,
    }
}
