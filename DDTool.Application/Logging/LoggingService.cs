using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.Project;
using DDTool.Domain.Communication;

namespace DDTool.Application.Logging
{
    public class LoggingService : ILoggingService
    {
        private readonly IProjectService projectService;

        private readonly IUserConfigService userConfigService;

        private readonly CommunicationServiceContainer communicationServiceContainer;

        private readonly IDataFileService dataFileService;

        public LoggingService(IProjectService projectService, IUserConfigService userConfigService, CommunicationServiceContainer communicationServiceContainer, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.userConfigService = userConfigService;
            this.communicationServiceContainer = communicationServiceContainer;
            this.dataFileService = dataFileService;
        }
    }
}
