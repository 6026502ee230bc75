using System.Xml.Serialization;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    /// <summary>
    /// A machine and the monitoring device that watches it.
    /// </summary>
    public partial class MachineAndMonitoringDevice
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public MachineAndMonitoringDevice()
        {
        }

        public MachineAndMonitoringDevice(Machine.Machine machine, IMonitoringDevice monitoringDevice)
        {
            Machine = machine;
            MonitoringDevice = monitoringDevice;
        }

        /// <summary>
        /// The Id of the machine: one Guid names both the pair and its machine.
        /// </summary>
        public Guid Id => Machine.Id;

        public Machine.Machine Machine { get; set; } = new();

        [XmlIgnore]
        public IMonitoringDevice MonitoringDevice { get; set; } = null!;

        /// <summary>
        /// The device as the project file keeps it: as its own device class, with every public
        /// settable property.
        /// </summary>
        [XmlElement(nameof(MonitoringDevice))]
        public MonitoringDeviceBase StoredMonitoringDevice
        {
            get => (MonitoringDeviceBase)MonitoringDevice;
            set => MonitoringDevice = value;
        }
    }
}
