/*
 * Builds the application's service graph against a temporary folder and checks that a project with
 * one machine and monitoring-device pair survives a save and a reopen. InitializeServices creates
 * every service fresh on each call. The project-level services share one ProjectService, and the
 * device communication services share one ModbusCommunicationService. The test builds the graph
 * twice, so the reopen runs against a second ProjectService that holds none of the first one's
 * in-memory state. The temporary folder serves as both the user-config path and the project
 * location.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.K6pmImage;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.ReferenceRegistanceRegistrationService;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class AppServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test method, so each test gets its own folder, which
        /// Dispose removes afterwards.
        /// </summary>
        private readonly TempFolder folder = new();

        public void Dispose() => folder.Dispose();

        /// <summary>
        /// The service graph of App.InitializeServices, without the UI's popup service.
        /// </summary>
        private SharedInstanceContainer InitializeServices()
        {
            var serviceContainer = new SharedInstanceContainer();
            var xmlSerializer = new XmlSerializer();
            // The user config is given the temporary folder path rather than a real user location.
            var userConfigService = new UserConfigService(xmlSerializer, folder.Path);
            var dataFileService = new DataFileService(new CsvReader(), new CsvWriter());
            // This single Modbus service is shared by every device-specific communication service
            // below, and its TCP client reads its settings from userConfigService.
            var modbusCommunicationService = new ModbusCommunicationService(new ModbusTcpClient(userConfigService));
            var k7ddCommunicationService = new K7ddCommunicationService(modbusCommunicationService);
            // Communication services go into a separate container, which only LoggingService
            // receives here.
            var communicationServiceContainer = new CommunicationServiceContainer();
            communicationServiceContainer.RegisterItem<IModbusCommunicationService>(modbusCommunicationService);
            communicationServiceContainer.RegisterItem<IK7ddCommunicationService>(k7ddCommunicationService);
            communicationServiceContainer.RegisterItem<IK7tmCommunicationService>(new K7tmCommunicationService(modbusCommunicationService));
            communicationServiceContainer.RegisterItem<IK7geCommunicationService>(new K7geCommunicationService(modbusCommunicationService));
            communicationServiceContainer.RegisterItem<IK6pmCommunicationService>(new K6pmCommunicationService(modbusCommunicationService));
            communicationServiceContainer.RegisterItem<IK6cmCommunicationService>(new K6cmCommunicationService(modbusCommunicationService));

            // Most services below take this one ProjectService, so they all work on the same
            // opened project.
            var projectService = new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);
            var machineService = new MachineService(projectService);
            var monitoringDeviceService = new MonitoringDeviceService(projectService);
            var machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            serviceContainer.RegisterItem<IProjectService>(projectService);
            // This service is held only by the container, so the test reaches it through GetItem.
            serviceContainer.RegisterItem<IMachineAndMonitoringDevicesService>(new MachineAndMonitoringDevicesService(projectService, machineService));
            serviceContainer.RegisterItem<IMachineService>(machineService);
            serviceContainer.RegisterItem<IMonitoringDeviceService>(monitoringDeviceService);
            serviceContainer.RegisterItem<IMachineConditionDataService>(machineConditionDataService);
            serviceContainer.RegisterItem<IFeaturesAnalysisService>(new FeaturesAnalysisService(dataFileService, projectService, machineConditionDataService));
            serviceContainer.RegisterItem<IDigitalMaintenanceLogService>(new DigitalMaintenanceLogService(projectService, dataFileService, machineService, machineConditionDataService));
            serviceContainer.RegisterItem<ILoggingService>(new LoggingService(projectService, userConfigService, communicationServiceContainer, dataFileService));
            serviceContainer.RegisterItem<IAlarmSettingsService>(new AlarmSettingsService(projectService));
            serviceContainer.RegisterItem<IReferenceRegistanceRegistrationService>(new ReferenceRegistanceRegistrationService(projectService, dataFileService));
            serviceContainer.RegisterItem<IK6pmImageService>(new K6pmImageService(projectService, monitoringDeviceService));
            return serviceContainer;
        }

        [Fact]
        public void ProjectWithAMachineIsCreatedSavedAndOpenedAgain()
        {
            var services = InitializeServices();
            var projectService = services.GetItem<IProjectService>();
            // CreateNewProject reports success as a bool.
            Assert.True(projectService.CreateNewProject(folder.Path, "Plant"));
            // The pair is added through the shared ProjectService, so Save writes it with the
            // project.
            services.GetItem<IMachineAndMonitoringDevicesService>().AddNewItem("Press", new K7dd(K7ddModels.Model01));
            Assert.True(projectService.Save());

            // Only the project service of a second, freshly built graph is used, so the pair can
            // only come from the saved file.
            var reopened = InitializeServices().GetItem<IProjectService>();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            // Assert.Single also fails if the pair was duplicated on save or load.
            var pair = Assert.Single(reopened.Project.MachineAndMonitoringDevices.Items);
            Assert.Equal("Press", pair.Machine.Name);
            Assert.IsType<K7dd>(pair.MonitoringDevice);
        }
    }
}
