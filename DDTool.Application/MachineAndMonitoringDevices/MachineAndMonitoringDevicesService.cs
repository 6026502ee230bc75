using DDTool.Application.Machine;
using DDTool.Application.Project;

namespace DDTool.Application.MachineAndMonitoringDevices
{
    public class MachineAndMonitoringDevicesService : IMachineAndMonitoringDevicesService
    {
        private readonly IProjectService projectService;

        private readonly IMachineService machineService;

        public MachineAndMonitoringDevicesService(IProjectService projectService, IMachineService machineService)
        {
            this.projectService = projectService;
            this.machineService = machineService;
        }
    }
}
