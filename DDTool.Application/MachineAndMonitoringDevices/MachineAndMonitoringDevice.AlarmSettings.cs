/*
 * Gives each machine-and-device pair its alarm settings, empty at first.
 */
using DDTool.Application.AlarmSettings;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    public partial class MachineAndMonitoringDevice
    {
        public AlarmSettingsInfo AlarmSettingsInfo { get; set; } = new();
    }
}
