/*
 * Backs the initial-settings page for a K7GE monitoring device by binding four selectable settings
 * directly to the device model found in the project by its machine-and-device id. Each setter
 * either stores the value and clears the device-match flag, or, when the device service asks for
 * confirmation, opens a modal and defers the change until the user presses Ok. The read and write
 * buttons run the communication service inside a progress view. Success marks the page as matching
 * the device, while failure clears both that flag and the device's completion flag.
 */
using System;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System.ComponentModel.DataAnnotations;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK7GEViewModel : InitialSettingsBaseViewModel
    {
        private readonly IK7geCommunicationService k7geCommunicationService;
        private readonly K7ge k7ge;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// Set true only after a read or write finishes without error; any local edit, default
        /// reset or failed transfer sets it back to false.
        /// </summary>
        private bool settingsMatchToDevice = false;
        public override IMonitoringDevice MonitoringDevice => k7ge;
        /// <summary>
        /// Either a successful transfer in this session or an earlier recorded completion is enough
        /// to let the user move forward.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;
        private IModbusRtuSlave ModbusRtuSlave => k7ge;
        public SettingChangeProtection SelectedSettingChangeProtection
        {
            get => k7ge.SettingChangeProtection;
            set
            {
                // When confirmation is needed the value is not stored here; OnConfirmationClosed
                // applies it later if the user accepts.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(k7ge, nameof(K7ge.SettingChangeProtection), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.SettingChangeProtection), value);
                    return;
                }
                k7ge.SettingChangeProtection = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public AlarmPolarity SelectedAlarmPolarity
        {
            get => k7ge.AlarmPolarity;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(k7ge, nameof(K7ge.AlarmPolarity), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.AlarmPolarity), value);
                    return;
                }
                k7ge.AlarmPolarity = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public DrivingTotalUse SelectedDrivingTotalUse
        {
            get => k7ge.DrivingTotalUse;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(k7ge, nameof(K7ge.DrivingTotalUse), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.DrivingTotalUse), value);
                    return;
                }
                k7ge.DrivingTotalUse = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public MaximumCH SelectedMaximumCH
        {
            get => k7ge.MaximumCH;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(k7ge, nameof(K7ge.MaximumCH), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.MaximumCH), value);
                    return;
                }
                k7ge.MaximumCH = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        internal InitialSettingsK7GEViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            // A missing entry and a device of another type both fail the type test below and raise
            // ArgumentNullException.
            var k7ge = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7ge;
            if (k7ge is not K7ge)
                throw new ArgumentNullException();
            this.k7ge = k7ge;
            communicationViewModel = new(serviceContainer, k7ge!);
            k7geCommunicationService = serviceContainer.GetItem<IK7geCommunicationService>();
        }
        public override void SetDefaultValues()
        {
            // The flags are reset only when the model reports that defaults were applied, but the
            // full refresh below runs either way.
            if (k7ge.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            // A null property name asks bindings to refresh every property.
            RaisePropertyChanged(null);
        }
        public override async void OnReadClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                async cancelId =>
                {
                    // Reads into the same k7ge instance the setters edit, so a successful read
                    // changes every bound value, which the full refresh then shows.
                    return await k7geCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId);
                });
            // On error the device's completion flag is cleared as well, so forward stays blocked
            // until a transfer succeeds.
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }
        public override async void OnWriteClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                async cancelId =>
                {
                    // Sends the current model values to the device's IP address and Modbus RTU
                    // slave address, narrowed to a byte.
                    return await k7geCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId);
                });
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            var modal = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);
            modal.ModelDevice = DDTool.Domain.MonitoringDevice.Models.K7GE;
            // The lambda captures the property name and value so the deferred change can be
            // applied once the modal closes.
            modal.CloseRequested += (object? s, UI.Common.PopupWindow.PopupWindowCloseEvnetArgs e) => OnConfirmationClosed(e, propertyName, value);
            modalPopupService.ShowModalPopup(this, modal);
        }
        private void OnConfirmationClosed(UI.Common.PopupWindow.PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // Only an Ok close applies the change; a null args or any other reason leaves the
            // model as it was.
            if (args?.CloseReason == UI.Common.PopupWindow.CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyInitialSettings(k7ge, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
            // Refreshing after either outcome makes bound selectors drop a cancelled choice and
            // show the model value again.
            RaisePropertyChanged(null);
        }
    }
}
