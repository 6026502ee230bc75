using DDTool.Application.Project;

namespace DDTool.Application.AlarmSettings
{
    public class AlarmSettingsService : IAlarmSettingsService
    {
        private readonly IProjectService projectService;

        public AlarmSettingsService(IProjectService projectService)
        {
            this.projectService = projectService;
        }
    }
}
