/*
 * Base for alarm-setting page view models: it resolves IProjectService from the shared container
 * and keeps the device id, while subclasses supply the device, the forward check and the read,
 * write and default handlers. The SetValueChange overloads write into a QuantityParameter and
 * clear settingsMatchToDevice when the value differs, and this class never sets it back to true.
 */
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using System;
using System.Threading.Tasks;

namespace DDTool.UI.Settings.AlarmSettings
{
    abstract class AlarmSettingsBaseViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        public readonly IProjectService projectService;
        public readonly Guid machineAndDeviceId;

        public abstract IMonitoringDevice MonitoringDevice { get; }
        public abstract bool CanForward { get; }

        /// <summary>
        /// The explicit interface member forwards to the abstract property, so the subclass's rule
        /// decides.
        /// </summary>
        bool ISettingsPageViewModel.CanForward => CanForward;
        public bool settingsMatchToDevice = false;

        public AlarmSettingsBaseViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.machineAndDeviceId = machineAndDeviceId;
        }

        public virtual void SetDefaultValues() { }

        public virtual void OnReadClicked() { }

        public virtual void OnWriteClicked() { }
        public void SetValueChange(QuantityParameter parameter, double value)
        {
            // Equal values leave the flag alone, yet SetValue still runs.
            if (parameter.ValueAsDecimal != value)
                this.settingsMatchToDevice = false;
            parameter.SetValue(value);
        }
        public void SetValueChange(QuantityParameter parameter, int value)
        {
            // The int overload compares against Value, not ValueAsDecimal.
            if (parameter.Value != value)
                this.settingsMatchToDevice = false;
            parameter.SetValue(value);
        }

        public void PostExecuteOnGoHome()
        {
            
        }

        public void PostExecuteOnBack()
        {
            
        }

        /// <summary>
        /// Always completes with true, so this step never stops progress.
        /// </summary>
        public Task<bool> PreExecuteOnProgress() => Task.Run(() => true);

        public void PostExecuteOnProgress()
        {
            
        }
    }
}
