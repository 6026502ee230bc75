using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Logging
{
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// The folder in the project folder that holds one logging-data folder per device.
        /// </summary>
        public const string LoggingFolderName = "Logging";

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

        public bool HasLoggingTarget()
        {
            return GetLoggingTargetMachineAndDevices().Count > 0;
        }

        public List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices()
        {
            return projectService.Project.MachineAndMonitoringDevices.Items.Where(i => i.MonitoringDevice.IsBasicSettingsCompleted).ToList();
        }

        public string? GetLoggingDataLocation(IMonitoringDevice device)
        {
            var projectFolder = projectService.Project.FolderPath;
            return string.IsNullOrEmpty(projectFolder) ? null : Path.Combine(projectFolder, LoggingFolderName, device.Id.ToString());
        }
    }
}
