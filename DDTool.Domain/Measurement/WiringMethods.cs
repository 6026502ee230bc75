using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.Measurement
{
    /// <summary>
    /// How the voltage and current inputs of a K7DD are wired to the power line. With Delta no
    /// voltage is measured.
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

        [Display(Name = nameof(Resources.SinglePhaseTwoWire), ResourceType = typeof(Resources))]
        SinglePhaseTwoWire,

        [Display(Name = nameof(Resources.SinglePhaseThreeWire), ResourceType = typeof(Resources))]
        SinglePhaseThreeWire,
    }
}
