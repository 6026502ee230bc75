using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;

namespace DDTool.Application.DigitalMaintenanceLog
{
    public class DigitalMaintenanceLogService : IDigitalMaintenanceLogService
    {
        private readonly IProjectService projectService;

        private readonly IDataFileService dataFileService;

        private readonly IMachineService machineService;

        private readonly IMachineConditionDataService machineConditionDataService;

        public DigitalMaintenanceLogService(IProjectService projectService, IDataFileService dataFileService, IMachineService machineService, IMachineConditionDataService machineConditionDataService)
        {
            this.projectService = projectService;
            this.dataFileService = dataFileService;
            this.machineService = machineService;
            this.machineConditionDataService = machineConditionDataService;
        }

        public List<Machine.Machine> GetTargets()
        {
            return projectService.Project.MachineAndMonitoringDevices.Items.Select(i => i.Machine)
                .Where(m => m.IsNormalDataRegistered && m.AbnormalConditions.Items.Any(c => c.IsAbnormalDataRegistered))
                .ToList();
        }
    }
}
