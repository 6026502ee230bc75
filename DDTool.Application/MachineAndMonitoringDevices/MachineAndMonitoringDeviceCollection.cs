namespace DDTool.Application.MachineAndMonitoringDevices
{
    /// <summary>
    /// The machine-and-device pairs of a project, in the order they were added.
    /// </summary>
    public class MachineAndMonitoringDeviceCollection
    {
        public List<MachineAndMonitoringDevice> Items { get; set; } = [];

        public MachineAndMonitoringDevice? GetItem(Guid machineAndDeviceId)
        {
            return Items.FirstOrDefault(i => i.Id == machineAndDeviceId);
        }

        /// <summary>
        /// Whether a machine of the project has this name (ordinal comparison).
        /// </summary>
        public bool ExistsSameNameMachine(string machineName)
        {
            return Items.Any(i => i.Machine.Name == machineName);
        }
    }
}
