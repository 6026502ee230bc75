using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    /// <summary>
    /// Adds and deletes the machine-and-device pairs of the project.
    /// </summary>
    public interface IMachineAndMonitoringDevicesService
    {
        /// <summary>
        /// Raised after every change to the pairs, their machines included (names and abnormal
        /// conditions changed through the machine service).
        /// </summary>
        event EventHandler? ItemChanged;

        /// <summary>
        /// False while the project is being opened or saved.
        /// </summary>
        bool CanOperate { get; }

        /// <summary>
        /// Whether the project holds the maximum number of pairs.
        /// </summary>
        bool IsMaxDevice();

        /// <summary>
        /// False for an empty name, a name another machine has, or when IsMaxDevice.
        /// </summary>
        bool CanAddItem(string machineName);

        /// <summary>
        /// Adds a new machine with that name, paired with this very device instance.
        /// </summary>
        void AddNewItem(string machineName, IMonitoringDevice monitoringDevice);

        bool CanDeleteItem();

        /// <summary>
        /// Removes the pair with its machine, abnormal conditions and device.
        /// </summary>
        void DeleteItem(Guid machineAndDeviceId);

        /// <summary>
        /// The Id of the pair whose machine holds the condition, or Guid.Empty.
        /// </summary>
        Guid GetMachineAndMonitoringDeviceId(Guid abnormalConditionId);

        /// <summary>
        /// The slave addresses, in the range of the device's SlaveAddress, that no other Modbus slave
        /// device of the project with the same IP address uses. The device's own address is among
        /// them.
        /// </summary>
        IEnumerable<int> GetValidSlaveAddresses(IModbusRtuSlave modbusRtuSlave);
    }
}
