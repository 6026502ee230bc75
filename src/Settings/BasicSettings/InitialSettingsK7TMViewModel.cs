/*
 * Edits how many channels a K7TM device uses, and reads and writes that setting through the
 * communication view model. The SelectedMaximumCH setter either stores the value directly or, when
 * the service asks for confirmation, hands it to a popup that applies it only on an OK close. Each
 * edit or failed exchange clears settingsMatchToDevice. A successful exchange lets the base class
 * set it again, and together with the device's completion flag it decides CanForward.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// View model for the K7TM initial settings page: the number of channels in use.
    /// </summary>
    internal class InitialSettingsK7TMViewModel : InitialSettingsBaseViewModel
    {
        private readonly IK7tmCommunicationService k7tmCommunicationService;
        private readonly K7tm k7tm;
        private readonly CommunicationViewModel communicationViewModel;

        public override IMonitoringDevice MonitoringDevice => k7tm;

        /// <summary>
        /// An edit clears only settingsMatchToDevice, so it does not close Forward once the page is
        /// completed. Only a failed read or write, or defaults that changed something, also clear
        /// the completion flag.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;

        private IModbusRtuSlave ModbusRtuSlave => k7tm;

        public MaximumCH SelectedMaximumCH
        {
            get => k7tm.MaximumCH;
            set
            {
                // When confirmation is needed, the value is not stored here; the popup carries it
                // until an OK close applies it through the service.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7tm>(k7tm, nameof(K7tm.MaximumCH), value))
                {
                    ShowSettingsConfirmation(nameof(K7tm.MaximumCH), value);
                    return;
                }
                k7tm.MaximumCH = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        internal InitialSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            // The as-cast turns a device of another type into null, so a wrong device throws the
            // same exception as an unknown id.
            k7tm = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K7tm
                ?? throw new ArgumentNullException(nameof(machineAndDeviceId));
            communicationViewModel = new CommunicationViewModel(serviceContainer, k7tm);
            k7tmCommunicationService = serviceContainer.GetItem<IK7tmCommunicationService>();
        }

        public override void SetDefaultValues()
        {
            // Flags are reset only when the defaults changed something; the bindings are refreshed
            // in either case.
            if (k7tm.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            RaisePropertyChanged(null);
        }

        public override async void OnReadClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                cancelId => k7tmCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7tm, cancelId));
            // After a failed read the page counts as neither matching nor completed, so Forward
            // stays closed until a later read or write succeeds.
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }
            base.OnReadClicked();
        }

        public override async void OnWriteClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                cancelId => k7tmCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7tm, cancelId));
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }
            base.OnWriteClicked();
        }

        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            var popup = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);
            popup.ModelDevice = Models.K7TM;
            // The lambda keeps the property name and the pending value until the popup closes.
            popup.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            modalPopupService.ShowModalPopup(this, popup);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // A null argument counts as not confirmed, so nothing is applied.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyInitialSettings<K7tm>(k7tm, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
            // Also on cancel, so the combo box shows the device value again.
            RaisePropertyChanged(null);
        }
    }
}
