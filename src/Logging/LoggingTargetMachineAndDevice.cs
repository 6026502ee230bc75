/*
 * Pairs one MachineAndMonitoringDevice with the Machine and monitoring device it held at
 * construction, and lets callers raise a change notification for the device through
 * PropertyChangeNotifier.
 */
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// <see cref="MachineAndMonitoringDevice"/>の1つのLoggingTargetに対応したMachine/Deviceペア
    /// </summary>
    internal class LoggingTargetMachineAndDevice : PropertyChangeNotifier
    {
        public MachineAndMonitoringDevice Source { get; }
        public Machine Machine { get; }
        public IMonitoringDevice MonitoringDevice { get; }

        /// <summary>
        /// Machine and MonitoringDevice are read from source once. If source later holds other
        /// objects, these properties keep the earlier references.
        /// </summary>
        public LoggingTargetMachineAndDevice(MachineAndMonitoringDevice source)
        {
            Source = source;
            Machine = source.Machine;
            MonitoringDevice = source.MonitoringDevice;
        }

        /// <summary>
        /// Raises PropertyChanged for MonitoringDevice without replacing it, so bindings re-read
        /// the same reference.
        /// </summary>
        public void RaiseMonitoringDeviceChanged()
        {
            RaisePropertyChanged(nameof(MonitoringDevice));
        }
    }
}
