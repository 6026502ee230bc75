namespace DDTool.Application.Machine
{
    /// <summary>
    /// Renames machines and keeps their abnormal conditions. A machineId is the Id of the machine,
    /// which is also the Id of its machine-and-device pair.
    /// </summary>
    public interface IMachineService
    {
        /// <summary>
        /// Raised after every change this service makes.
        /// </summary>
        event EventHandler? MachineChanged;

        /// <summary>
        /// False while the project is being opened or saved.
        /// </summary>
        bool CanOperate { get; }

        /// <summary>
        /// The Id of the machine that holds the condition, or Guid.Empty.
        /// </summary>
        Guid GetMachineId(Guid abnormalConditionId);

        /// <summary>
        /// False for an empty name or a name another machine of the project has.
        /// </summary>
        bool CanChangeMachineName(Guid machineId, string newName);

        void ChangeMachineName(Guid machineId, string newName);

        /// <summary>
        /// False when either name is empty or the machine already has a condition with both names.
        /// </summary>
        bool CanAddAbnormalCondition(Guid machineId, string partsName, string abnormalName);

        void AddAbnormalCondition(Guid machineId, string partsName, string abnormalName);

        /// <summary>
        /// Follows the rules of CanAddAbnormalCondition.
        /// </summary>
        void RenameAbnormalCondition(Guid machineId, Guid abnormalConditionId, string partsName, string abnormalName);

        /// <summary>
        /// Removes the condition from the machine; its data folder is left to the caller.
        /// </summary>
        void DeleteAbnormalCondition(Guid machineId, Guid abnormalConditionId);
    }
}
