/*
 * Looks up the machine and monitoring device for an id in the project, picks the page set that
 * matches the device's concrete model and builds a SettingsContentViewModel around it. The content
 * view model's Finished and EnableUIControlChanged events are re-raised from this object, so
 * owners only need to subscribe here. For a device of any other type, or for no device, no content
 * view model is created and nothing is forwarded.
 */
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Settings
{
    internal class SettingsViewModel : Infrastructure.Utilities.PropertyChangeNotifier
    {
        private readonly Application.Machine.Machine machine;

        private readonly IMonitoringDevice monitoringDevice;

        internal event EventHandler? Finished;

        internal event EventHandler<bool>? EnableUIControlChanged;

        /// <summary>
        /// The null-conditional covers an id that matched no entry, which shows as an empty name.
        /// </summary>
        public string MachineName => machine?.Name ?? string.Empty;

        public string MonitoringDeviceName => monitoringDevice?.ModelName ?? string.Empty;

        public SettingsContentViewModel SettingsContentViewModel { get; }

        internal SettingsViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, bool isBasicSettings)
        {
            var projectService = serviceContainer.GetItem<Application.Project.IProjectService>();
            // The id is looked up once for each half of the pair; if GetItem gives null, both
            // fields stay null.
            this.machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
            this.monitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;

            BasicSettings.ISettingPageByModel? settingPage = null;
            // Stays None when the device model is not one handled below.
            Models currentModel = Models.None;
            // Matches on the device's runtime type, and a null device falls to default.
            switch (this.monitoringDevice)
            {
                case Domain.MonitoringDevice.K6PM.K6pm:
                    settingPage = new BasicSettings.K6pmSettingPage(this.monitoringDevice);
                    currentModel = Models.K6PM;
                    break;
                case Domain.MonitoringDevice.K7DD.K7dd:
                    settingPage = new BasicSettings.K7ddSettingPage(this.monitoringDevice);
                    currentModel = Models.K7DD;
                    break;
                case Domain.MonitoringDevice.K6CM.K6cm:
                    settingPage = new BasicSettings.K6cmSettingPage(this.monitoringDevice);
                    currentModel = Models.K6CM;
                    break;
                case Domain.MonitoringDevice.K7TM.K7tm:
                    settingPage = new BasicSettings.K7tmSettingPage(this.monitoringDevice);
                    currentModel = Models.K7TM;
                    break;
                case Domain.MonitoringDevice.K7GE.K7ge:
                    settingPage = new BasicSettings.K7geSettingPage(this.monitoringDevice);
                    currentModel = Models.K7GE;
                    break;
                default:
                    break;
            }
            // Skipped when no case matched, which leaves SettingsContentViewModel null.
            if (settingPage != null)
            {
                this.SettingsContentViewModel = new SettingsContentViewModel(
                                                    serviceContainer,
                                                    settingPage,
                                                    currentModel,
                                                    machineAndDeviceId,
                                                    isBasicSettings);

                this.SettingsContentViewModel.Finished += (s, e) =>
                {
                    // Re-raised with this object as sender, not the content view model.
                    this.Finished?.Invoke(this, EventArgs.Empty);
                };
                this.SettingsContentViewModel.EnableUIControlChanged += (s, e) =>
                {
                    this.EnableUIControlChanged?.Invoke(this, e);
                };
            }
        }
    }
}
