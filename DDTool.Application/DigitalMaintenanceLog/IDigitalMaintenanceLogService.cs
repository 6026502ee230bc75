namespace DDTool.Application.DigitalMaintenanceLog
{
    /// <summary>
    /// Keeps the digital maintenance log of each machine: its captures, their progress from the
    /// normal toward the abnormal data, and their memos.
    /// </summary>
    public interface IDigitalMaintenanceLogService
    {
        /// <summary>
        /// The machines, in project order, whose normal data and abnormal data of a condition are
        /// registered.
        /// </summary>
        List<Machine.Machine> GetTargets();

        /// <summary>
        /// A new log object on every call; its Memos is the machine's stored memo list.
        /// </summary>
        DigitalMaintenanceLog GetDigitalMaintenanceLog(Guid machineId);

        /// <summary>
        /// Removes the capture at the index, with its memo.
        /// </summary>
        void DeleteData(Guid machineId, int index);
    }
}
