/*
 * Adds and removes machine-and-device pairs in the current project, up to a fixed maximum. Each
 * change first passes its Can check, which needs CanOperate, and then raises ItemChanged. The
 * constructor forwards the machine service's MachineChanged, so edits to names and conditions also
 * surface as ItemChanged. The service also works out which Modbus slave addresses a device may
 * still take.
 */
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    public class MachineAndMonitoringDevicesService : IMachineAndMonitoringDevicesService
    {
        /// <summary>
        /// The most machine-and-device pairs one project holds.
        /// </summary>
        public const int MaxMachineAndMonitoringDevices = 20;

        private readonly IProjectService projectService;

        private readonly IMachineService machineService;

        public MachineAndMonitoringDevicesService(IProjectService projectService, IMachineService machineService)
        {
            this.projectService = projectService;
            this.machineService = machineService;
            // The event is re-raised with this service as the sender rather than the machine
            // service.
            machineService.MachineChanged += (s, e) => ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler? ItemChanged;

        public bool CanOperate => projectService.CanOperate;

        /// <summary>
        /// Read on every access, so it follows whatever project the project service holds at call
        /// time.
        /// </summary>
        private MachineAndMonitoringDeviceCollection Pairs => projectService.Project.MachineAndMonitoringDevices;

        public bool IsMaxDevice()
        {
            // With 20 pairs the project is full, so the 21st add is refused.
            return Pairs.Items.Count >= MaxMachineAndMonitoringDevices;
        }

        public bool CanAddItem(string machineName)
        {
            return CanOperate && machineName != string.Empty && !Pairs.ExistsSameNameMachine(machineName) && !IsMaxDevice();
        }

        public void AddNewItem(string machineName, IMonitoringDevice monitoringDevice)
        {
            if (!CanAddItem(machineName)) { return; }
            // The machine's fresh Id also becomes the pair's Id; the device object is stored as
            // given.
            Pairs.Items.Add(new MachineAndMonitoringDevice(new Machine.Machine { Name = machineName }, monitoringDevice));
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanDeleteItem()
        {
            return CanOperate;
        }

        public void DeleteItem(Guid machineAndDeviceId)
        {
            var item = Pairs.GetItem(machineAndDeviceId);
            // An unknown Id changes nothing and raises no event.
            if (!CanDeleteItem() || item == null) { return; }
            Pairs.Items.Remove(item);
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public Guid GetMachineAndMonitoringDeviceId(Guid abnormalConditionId)
        {
            return machineService.GetMachineId(abnormalConditionId);
        }

        public IEnumerable<int> GetValidSlaveAddresses(IModbusRtuSlave modbusRtuSlave)
        {
            var ipAddress = (modbusRtuSlave as IMonitoringDevice)?.IpAddress;
            // The device itself is excluded by reference, so its own current address counts as
            // free. Devices with another IP address, or that are not Modbus slaves, add nothing.
            var used = Pairs.Items.Select(i => i.MonitoringDevice)
                .Where(d => !ReferenceEquals(d, modbusRtuSlave) && d.IpAddress.Equals(ipAddress))
                .OfType<IModbusRtuSlave>()
                .Select(s => s.SlaveAddress.Value);
            var address = modbusRtuSlave.SlaveAddress;
            // Example: Minimum 1, Maximum 5 and used {2, 4} give [1, 3, 5]. The list is built now,
            // so later changes to the pairs do not alter it.
            return Enumerable.Range(address.Minimum, address.Maximum - address.Minimum + 1).Except(used).ToList();
        }
    }
}
