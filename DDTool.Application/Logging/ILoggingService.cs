using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Logging
{
    public interface ILoggingService
    {
        /// <summary>
        /// Whether GetLoggingTargetMachineAndDevices is not empty.
        /// </summary>
        bool HasLoggingTarget();

        /// <summary>
        /// The pairs whose device has completed its basic settings, in project order.
        /// </summary>
        List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices();

        /// <summary>
        /// The folder of the device's logging data: Logging\&lt;device Id&gt; in the project folder,
        /// whether it exists or not; null while no project folder is set.
        /// </summary>
        string? GetLoggingDataLocation(IMonitoringDevice device);
    }
}
