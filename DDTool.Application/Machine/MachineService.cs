/*
 * Renames machines and adds, renames and deletes their abnormal conditions in the current project.
 * Each change method first re-runs its Can check, which also needs CanOperate, and returns
 * silently when the check fails; otherwise it edits the model in place and raises MachineChanged.
 * Machines are found through the pair collection, because a pair's Id is its machine's Id.
 */
using DDTool.Application.Project;

namespace DDTool.Application.Machine
{
    public class MachineService : IMachineService
    {
        private readonly IProjectService projectService;

        public MachineService(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        public event EventHandler? MachineChanged;

        public bool CanOperate => projectService.CanOperate;

        public Guid GetMachineId(Guid abnormalConditionId)
        {
            // The first pair, in adding order, whose machine holds the condition gives the result;
            // the pair's Id equals the machine's Id.
            return projectService.Project.MachineAndMonitoringDevices.Items
                .FirstOrDefault(i => i.Machine.AbnormalConditions.GetItem(abnormalConditionId) != null)?.Id ?? Guid.Empty;
        }

        public bool CanChangeMachineName(Guid machineId, string newName)
        {
            var items = projectService.Project.MachineAndMonitoringDevices.Items;
            // The machine's own pair is skipped by Id, so keeping the current name passes. The
            // comparison is ordinal, so "Press" and "press" do not clash. An unknown machineId
            // gives false.
            return CanOperate && newName != string.Empty && GetMachine(machineId) != null
                && !items.Any(i => i.Id != machineId && i.Machine.Name == newName);
        }

        public void ChangeMachineName(Guid machineId, string newName)
        {
            // A refused request raises no event and throws nothing; the ! below relies on this
            // check having found the machine.
            if (!CanChangeMachineName(machineId, newName)) { return; }
            GetMachine(machineId)!.Name = newName;
            MachineChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanAddAbnormalCondition(Guid machineId, string partsName, string abnormalName)
        {
            var machine = GetMachine(machineId);
            return CanOperate && partsName != string.Empty && abnormalName != string.Empty
                && machine != null && !machine.ExistsSameNameAbnormalCondition(partsName, abnormalName);
        }

        public void AddAbnormalCondition(Guid machineId, string partsName, string abnormalName)
        {
            if (!CanAddAbnormalCondition(machineId, partsName, abnormalName)) { return; }
            // The new condition gets a fresh Id from its initializer, has no data, and goes at the
            // end of the list.
            GetMachine(machineId)!.AbnormalConditions.Items.Add(new AbnormalCondition { PartsName = partsName, AbnormalName = abnormalName });
            MachineChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RenameAbnormalCondition(Guid machineId, Guid abnormalConditionId, string partsName, string abnormalName)
        {
            var condition = GetMachine(machineId)?.AbnormalConditions.GetItem(abnormalConditionId);
            // This reuses the add rule, which also matches the condition itself, so a rename to
            // its current pair of names is refused.
            if (condition == null || !CanAddAbnormalCondition(machineId, partsName, abnormalName)) { return; }
            condition.PartsName = partsName;
            condition.AbnormalName = abnormalName;
            MachineChanged?.Invoke(this, EventArgs.Empty);
        }

        public void DeleteAbnormalCondition(Guid machineId, Guid abnormalConditionId)
        {
            var conditions = GetMachine(machineId)?.AbnormalConditions;
            var condition = conditions?.GetItem(abnormalConditionId);
            // An unknown machine or condition leaves everything unchanged and raises no event.
            if (!CanOperate || condition == null) { return; }
            conditions!.Items.Remove(condition);
            MachineChanged?.Invoke(this, EventArgs.Empty);
        }

        private Machine? GetMachine(Guid machineId)
        {
            // Null when no pair has that Id.
            return projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)?.Machine;
        }
    }
}
