/*
 * Gives each machine-and-device pair its logging settings, empty at first.
 */
using DDTool.Application.Logging;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    public partial class MachineAndMonitoringDevice
    {
        public LoggingInfo LoggingInfo { get; set; } = new();
    }
}
