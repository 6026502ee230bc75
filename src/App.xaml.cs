/*
 * Starts the WPF application as a single instance: a named mutex, created when the class is first
 * used, makes a second launch close itself at once. For the first instance, startup runs in a
 * fixed order: register a first-chance exception logger, make sure the default project folder
 * exists, apply the configured culture, build the services by hand into a shared container, then
 * open the main window. The window starts on the introduction screen, or on the home screen when
 * the first command-line argument names a project file that opens. The mutex is closed on exit.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.Common.Interface;
using DDTool.Application.Config;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.DataFile;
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
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace DDTool.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Name of the application
        /// </summary>
        private static readonly string appName = Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// The mutex used to run only one app
        /// </summary>
        private static readonly Mutex mutex = new Mutex(false, appName, out isCreatedNew);

        /// <summary>
        /// Whether the mutex was newly created
        /// </summary>
        private static readonly bool isCreatedNew;

        /// <summary>
        /// The service container
        /// </summary>
        private readonly SharedInstanceContainer serviceContainer=new SharedInstanceContainer();

        /// <summary>
        /// Kept as a field; this one client is the single connection that every device
        /// communication service built in InitializeServices reaches through the shared
        /// ModbusCommunicationService.
        /// </summary>
        private ModbusTcpClient modbusTcpClient;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Existence multiple startup
            if (!isCreatedNew)
            {
                // Another process already holds a mutex with this assembly name, so this instance
                // releases its handle and quits before any service or window is created.
                App.mutex.Close();
                this.Shutdown();
                return;
            }

            // Registered first so that exceptions thrown during the remaining startup steps are
            // logged too.
            RegisterExceptionLoggerHandler();
            // The exception logger writes into this same folder, so it must exist before anything
            // is logged.
            CreateDefaultDirectory();

            // Initialize configuration
            SetupConfiguration();

            // Preparing an instance that will be used in the screen
            InitializeServices();

            // Screen display
            if (e.Args.Length == 0)
            {
                // Project introduction screen
                ShowStartup();
            }
            else
            {
                // If the argument is specified, project files will be read and screens will be displayed.
                ExecuteWithProjectFile(e.Args[0]);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Closing the mutex frees the name, so a later launch sees itself as the first
            // instance again.
            base.OnExit(e);

            // Close mutex
            if (mutex != null)
            {
                mutex.Close();
            }
        }

        /// <summary>
        /// Register exception log handler
        /// </summary>
        private static void RegisterExceptionLoggerHandler()
        {
            // FirstChanceException fires for every thrown exception, including ones that are later
            // caught, so the checks below drop expected noise before anything is written.
            AppDomain.CurrentDomain.FirstChanceException += (s, e) =>
            {
                // Any failure here is swallowed: a throw from inside this handler would itself be
                // a new first-chance exception and re-enter the handler.
                try
                {
                    if (e == null) { return; }
                    // Only exceptions on foreground threads, such as the UI thread, are logged;
                    // background and thread-pool exceptions are ignored.
                    if (Thread.CurrentThread.IsBackground || Thread.CurrentThread.IsThreadPoolThread) { return; }
                    // Each of the following checks skips an exception matched by its HResult or by
                    // one of the exact message texts listed, covering the English and Japanese
                    // layout messages as well as task cancellation and timeouts.
                    if (e.Exception.HResult == unchecked((int)0x80040206) ||
                        e.Exception.Message == "No layout currently available." ||
                        e.Exception.Message == "現在、レイアウトは使用できません。") { return; }
                    if (e.Exception.HResult == unchecked((int)0x8013153B) ||
                        e.Exception.Message == "A task was canceled.") { return; }
                    if (e.Exception.HResult == unchecked((int)0x80131505) ||
                        e.Exception.Message == "The operation has timed out.") { return; }
                    if (e.Exception.HResult == unchecked((int)0x80070057)) { return; }
                    if (e.Exception.HResult == unchecked((int)0x80131537)) { return; }
                    // Anything that passed every filter is written to the default project folder.
                    ExceptionLogger.OutputLog(Project.DefaultProjectFolderLocation, e.Exception);
                }
                catch (Exception)
                {
                }
            };
        }

        private static void CreateDefaultDirectory()
        {
            // If there is no default directory, create it.
            if (!Directory.Exists(Project.DefaultProjectFolderLocation))
            {
                Directory.CreateDirectory(Project.DefaultProjectFolderLocation);
            }
        }

        private static void SetupConfiguration()
        {
            // Get the absolute path of the application
            var dir = Path.GetDirectoryName(AppContext.BaseDirectory);

            // GetDirectoryName on the base directory, which ends with a separator, returns the
            // folder itself, for example a base of C:\App\ gives C:\App; it is null only for a
            // root, in which case the culture is left unchanged.
            if (dir == null) { return; }

            // Setup the current language configuration
            var serializer = new XmlSerializer();
            var setupConfigService = new SetupConfigService(serializer, dir);

            // Passing false ignores the user's regional overrides, so formatting follows the stock
            // settings of the configured culture name.
            var cultureInfo = new CultureInfo(setupConfigService.GetCultuerInfoText(), false);

            CultureInfo.CurrentCulture = cultureInfo;
            // The UI culture is set to the same culture so that resources and formatting use one
            // language.
            CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Initialize service
        /// </summary>
        private void InitializeServices()
        {
            // Instance generation
            var xmlSerializer = new XmlSerializer();

            var userConfigService = new UserConfigService(xmlSerializer);
            var modalPopupService = new ModalPopupService();

            var csvReader = new CsvReader();
            var csvWriter = new CsvWriter();
            var dataFileService = new DataFileService(csvReader, csvWriter);

            // Device services for each model wrap the same ModbusCommunicationService, so they all
            // share one TCP client and its user settings.
            modbusTcpClient = new ModbusTcpClient(userConfigService);
            var modbusCommunicationService = new ModbusCommunicationService(modbusTcpClient);
            var k7ddCommunicationService = new K7ddCommunicationService(modbusCommunicationService);
            var k7tmCommunicationService = new K7tmCommunicationService(modbusCommunicationService);
            var k7geCommunicationService = new K7geCommunicationService(modbusCommunicationService);
            var k6pmCommunicationService = new K6pmCommunicationService(modbusCommunicationService);
            var k6cmCommunicationService = new K6cmCommunicationService(modbusCommunicationService);
            // A separate container holding only the communication services; it is passed to
            // LoggingService alone, while the same instances are also registered in the main
            // service container below.
            var communicationServiceContainer = new CommunicationServiceContainer();
            communicationServiceContainer.RegisterItem<IModbusCommunicationService>(modbusCommunicationService);
            communicationServiceContainer.RegisterItem<IK7ddCommunicationService>(k7ddCommunicationService);
            communicationServiceContainer.RegisterItem<IK7tmCommunicationService>(k7tmCommunicationService);
            communicationServiceContainer.RegisterItem<IK7geCommunicationService>(k7geCommunicationService);
            communicationServiceContainer.RegisterItem<IK6pmCommunicationService>(k6pmCommunicationService);
            communicationServiceContainer.RegisterItem<IK6cmCommunicationService>(k6cmCommunicationService);

            // Get assembly of the application
            var assemblyName = Assembly.GetExecutingAssembly().GetName();
            var appName = assemblyName?.Name ?? string.Empty;
            var appVersion = new Version(assemblyName?.Version?.Major ?? 0, assemblyName?.Version?.Minor ?? 0, assemblyName?.Version?.Build ?? 0);

            // Constructors receive already-built services, so creation order follows the
            // dependencies, with ProjectService needed by most of the services after it.
            var projectService = new ProjectService(appName, appVersion, new XmlSerializer(), userConfigService);
            var machineService = new MachineService(projectService);
            var machineAndMonitoringDevicesService = new MachineAndMonitoringDevicesService(projectService, machineService);
            var monitoringDeviceService = new MonitoringDeviceService(projectService);
            var machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            var featuresAnalysisService = new FeaturesAnalysisService(dataFileService, projectService, machineConditionDataService);
            var digitalMaintenanceLogService = new DigitalMaintenanceLogService(projectService, dataFileService, machineService, machineConditionDataService);
            var loggingService = new LoggingService(projectService, userConfigService, communicationServiceContainer, dataFileService);
            var alamSettingsService = new AlarmSettingsService(projectService);
            var referenceRegistanceRegistrationService = new ReferenceRegistanceRegistrationService(projectService, dataFileService);
            var k6pmImageService = new K6pmImageService(projectService, monitoringDeviceService);


            // Registration of shared instance
            this.serviceContainer.RegisterItem<IUserConfigService>(userConfigService);
            // Screens obtain services from this container by interface, and each interface maps to
            // the single instance created above.
            this.serviceContainer.RegisterItem<IModalPopupService>(modalPopupService);
            this.serviceContainer.RegisterItem<IDataFileService>(dataFileService);
            this.serviceContainer.RegisterItem<IModbusCommunicationService>(modbusCommunicationService);
            this.serviceContainer.RegisterItem<IK7ddCommunicationService>(k7ddCommunicationService);
            this.serviceContainer.RegisterItem<IK7tmCommunicationService>(k7tmCommunicationService);
            this.serviceContainer.RegisterItem<IK7geCommunicationService>(k7geCommunicationService);
            this.serviceContainer.RegisterItem<IK6pmCommunicationService>(k6pmCommunicationService);
            this.serviceContainer.RegisterItem<IK6cmCommunicationService>(k6cmCommunicationService);
            this.serviceContainer.RegisterItem<IProjectService>(projectService);
            this.serviceContainer.RegisterItem<IMachineAndMonitoringDevicesService>(machineAndMonitoringDevicesService);
            this.serviceContainer.RegisterItem<IMachineService>(machineService);
            this.serviceContainer.RegisterItem<IMonitoringDeviceService>(monitoringDeviceService);
            this.serviceContainer.RegisterItem<IMachineConditionDataService>(machineConditionDataService);
            this.serviceContainer.RegisterItem<IFeaturesAnalysisService>(featuresAnalysisService);
            this.serviceContainer.RegisterItem<IDigitalMaintenanceLogService>(digitalMaintenanceLogService);
            this.serviceContainer.RegisterItem<ILoggingService>(loggingService);
            this.serviceContainer.RegisterItem<IAlarmSettingsService>(alamSettingsService);
            this.serviceContainer.RegisterItem<IReferenceRegistanceRegistrationService>(referenceRegistanceRegistrationService);
            this.serviceContainer.RegisterItem<IK6pmImageService>(k6pmImageService);
        }

        /// <summary>
        /// Display the project introduction screen
        /// </summary>
        private void ShowStartup()
        {
            this.ShowUI(true);
        }

        /// <summary>
        /// Execute the application by using a argument
        /// </summary>
        private void ExecuteWithProjectFile(string projectFilePath)
        {
            // Only the first command-line argument is used as the project path.
            var projectService = this.serviceContainer.GetItem<IProjectService>();

            if (projectService.OpenProject(projectFilePath))
            {
                this.ShowHome();
            }
            else
            {
                // A project that fails to open falls back to the introduction screen instead of
                // stopping the application.
                this.ShowStartup();
            }
        }

        /// <summary>
        /// Display the home screen
        /// </summary>
        private void ShowHome()
        {
            this.ShowUI(false);
        }

        /// <summary>
        /// UI displaying processing
        /// </summary>
        private void ShowUI(bool showStartup)
        {
            // The flag picks the first screen: true for the introduction screen, false for the
            // home screen of an opened project.
            var viewModel = new MainViewModel(this.serviceContainer, showStartup);
            var mainView = new MainView(viewModel);

            // ShowDialog blocks here until the main window closes, which happens through the close
            // callback that MainView hands to the view model.
            mainView.ShowDialog();
        }
    }

}
