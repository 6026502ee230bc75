using DDTool.Application.Project;

namespace DDTool.Application.MonitoringDevices
{
    public partial class MonitoringDeviceService : IMonitoringDeviceService
    {
        private readonly IProjectService projectService;

        public MonitoringDeviceService(IProjectService projectService)
        {
            this.projectService = projectService;
        }
    }
}
