using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Shared base for the initial settings pages: resolves the common services and gives no-op
    /// defaults for the wizard hooks.
    /// </summary>
    internal abstract class InitialSettingsBaseViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        public readonly IProjectService projectService;
        public readonly IMonitoringDeviceService monitoringDeviceService;
        public readonly IModalPopupService modalPopupService;
        public readonly Guid machineAndDeviceId;

        /// <summary>
        /// True after a read or write without error and no edit since.
        /// </summary>
        public bool settingsMatchToDevice = false;

        public abstract IMonitoringDevice MonitoringDevice { get; }

        public abstract bool CanForward { get; }

        protected InitialSettingsBaseViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.machineAndDeviceId = machineAndDeviceId;
        }

        public abstract void SetDefaultValues();

        /// <summary>
        /// Called by a page after its read went without error: the page matches the device and
        /// every binding is refreshed. The completion flag is set by the page set on Forward.
        /// </summary>
        public virtual void OnReadClicked()
        {
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// As OnReadClicked, after a write without error.
        /// </summary>
        public virtual void OnWriteClicked()
        {
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        public Task<bool> PreExecuteOnProgress()
        {
            return Task.FromResult(true);
        }

        public void PostExecuteOnProgress()
        {
        }
    }
}
