using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;

namespace DDTool.Application.K6pmImage
{
    public class K6pmImageService : IK6pmImageService
    {
        private readonly IProjectService projectService;

        private readonly IMonitoringDeviceService monitoringDeviceService;

        public K6pmImageService(IProjectService projectService, IMonitoringDeviceService monitoringDeviceService)
        {
            this.projectService = projectService;
            this.monitoringDeviceService = monitoringDeviceService;
        }
    }
}
