/*
 * Gives each machine-and-device pair its features picking settings, empty at first.
 */
using DDTool.Application.FeaturesPicking;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    public partial class MachineAndMonitoringDevice
    {
        public FeaturesPickingInfo FeaturesPickingInfo { get; set; } = new();
    }
}
