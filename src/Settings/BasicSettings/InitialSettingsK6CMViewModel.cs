/*
 * Lets the user view and change a K6CM device's initial settings and read or write them to the
 * device. Each bound setter first asks monitoringDeviceService whether the change needs
 * confirmation. If it does, the setter leaves the model untouched and opens a modal popup, and the
 * captured property name and value are applied through ModifyInitialSettings only when the popup
 * closes with Ok. Otherwise the value goes straight onto the K6cm instance. Accepted edits,
 * confirmed changes, default resets that report a change, and failed reads or writes all clear
 * settingsMatchToDevice, which together with IsInitialSettingsCompleted decides CanForward.
 */
using DDTool.Domain;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK6CMViewModel : InitialSettingsBaseViewModel
    {
        /// <summary>
        /// Resolved from the shared container in the constructor; it performs the actual read and
        /// write of the initial settings, addressed by the device's IP address.
        /// </summary>
        private readonly IK6cmCommunicationService k6cmCommunicationService;
        /// <summary>
        /// Runs each device call through ShowCommunicatingWith, which hands the call a cancel id
        /// and returns a result whose IsAnyErrorOccured flag picks the branch in the read and write
        /// handlers.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// The device object taken from the project entry for machineAndDeviceId; every Selected
        /// property reads and assigns its members directly, so edits land on the project's own
        /// device object.
        /// </summary>
        private readonly K6cm k6cm;
        public override IMonitoringDevice MonitoringDevice { get => k6cm; }

        /// <summary>
        /// Example: after a successful read with IsInitialSettingsCompleted false, any direct edit
        /// sets settingsMatchToDevice to false, so this turns false and the setter's notification
        /// lets the page update its forward control.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;

        /// <summary>
        /// Set from k6cm.Model once in the constructor; nothing in this class updates it from the
        /// device afterwards.
        /// </summary>
        public K6cmModels CurrentModel { get; set; }

        public AlarmLatchRange SelectedAlarmLatch
        { 
            get => k6cm.CurrentAlarmLatch; 
            set 
            {
                // When confirmation is required the assignment is skipped, and the value is
                // applied later only if the popup returns Ok; the refresh-all in
                // OnConfirmationClosed makes the control show the model's value again either way.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentAlarmLatch), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentAlarmLatch), value);
                    return;
                }

                k6cm.CurrentAlarmLatch = value;
                // A direct edit means the screen no longer matches what was last read or written,
                // so CanForward then depends on IsInitialSettingsCompleted alone; the remaining
                // setters follow this same confirm-or-assign pattern.
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            } 
        }

        public TransistorOutputMethod SelectedOutputMethod 
        {
            get => k6cm.CurrentOutputMethod;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentOutputMethod), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentOutputMethod), value);
                    return;
                }

                k6cm.CurrentOutputMethod = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
  
        public CurrentInputRanges SelectedCurrentInputRange
        {
            get => k6cm.CurrentInputRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentInputRange), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentInputRange), value);
                    return;
                }

                k6cm.CurrentInputRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public UseRunningTimeRange SelectedUseRunningTime
        {
            get => k6cm.CurrentUseRunningTime;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentUseRunningTime), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentUseRunningTime), value);
                    return;
                }

                k6cm.CurrentUseRunningTime = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public DisplayValueType SelectedDisplayValueType
        {
            get => k6cm.CurrentDisplayValueType;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentDisplayValueType), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentDisplayValueType), value);
                    return;
                }

                k6cm.CurrentDisplayValueType = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public TemperatureUnitRange SelectedTemperatureUnit
        {
            get => k6cm.CurrentTemperatureUnitRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentTemperatureUnitRange), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentTemperatureUnitRange), value);
                    return;
                }

                k6cm.CurrentTemperatureUnitRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public CircuitTopologyRange SelectedCircuitTopology
        {
            get => k6cm.CurrentCircuitTopologyRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentCircuitTopologyRange), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentCircuitTopologyRange), value);
                    return;
                }

                k6cm.CurrentCircuitTopologyRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public UsingInverterRange SelectedUsingInverter
        {
            get => k6cm.CurrentUsingInverterRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentUsingInverterRange), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentUsingInverterRange), value);
                    return;
                }

                k6cm.CurrentUsingInverterRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public InverterSpecialMeasurementRange SelectedInverterSpecialMeasurement
        {
            get => k6cm.CurrentInverterSpecialMeasurementRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6cm>(k6cm, nameof(K6cm.CurrentInverterSpecialMeasurementRange), value))
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentInverterSpecialMeasurementRange), value);
                    return;
                }

                k6cm.CurrentInverterSpecialMeasurementRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        internal InitialSettingsK6CMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            k6cmCommunicationService = serviceContainer.GetItem<IK6cmCommunicationService>();

            // Needs a loaded project, because of the null-forgiving operator. A missing entry or a
            // device that is not a K6cm makes the expression null and throws
            // ArgumentNullException, so this view model can only exist for a K6cm.
            var monitoringDevice = projectService.Project!
                .MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?
                .MonitoringDevice as K6cm ?? throw new ArgumentNullException();
            this.k6cm = monitoringDevice;

            this.CurrentModel = k6cm.Model;

            // Given the same device instance that the setters edit.
            communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);
        }

        /// <summary>
        /// 「読込」ボタンクリック時の処理です。
        /// </summary>
        public override async void OnReadClicked()
        {
            // Awaits the read and passes the k6cm object the setters edit, along with the cancel
            // id supplied by the communication view model.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k6cmCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, k6cm, cancelId));

            // On any error both flags are cleared, which forces CanForward to false, and the base
            // handler is skipped.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // Reached only after an error-free read, so the base success handling never follows a
            // failed transfer.
            base.OnReadClicked();
        }

        /// <summary>
        /// 「書込」ボタンクリック時の処理です。
        /// </summary>
        public override async void OnWriteClicked()
        {
            // Sends the current k6cm values. This includes values that were changed locally and
            // never confirmed against the device.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k6cmCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, k6cm, cancelId));

            // A failed write leaves the device state unknown, so both flags are cleared exactly as
            // for a failed read.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            base.OnWriteClicked();
        }

        public override void SetDefaultValues()
        {
            // The flags are cleared only when SetDefaultValuesToInitialSettings returns true. The
            // refresh-all below runs either way so every bound control re-reads the device.
            if (k6cm.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }

            // A null property name tells WPF bindings that every property changed, CanForward
            // included.
            RaisePropertyChanged(null);
        }

        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            var popup = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);
            popup.ModelDevice = Models.K6CM;
            // The handler captures propertyName and value, so the value chosen before the popup
            // opened is the one applied on Ok.
            popup.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            modalPopupService.ShowModalPopup(this, popup);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // Null args or any close reason other than Ok leave the device unchanged.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // The change is applied by property name through the service rather than through
                // the setter, which avoids asking for confirmation a second time.
                monitoringDeviceService.ModifyInitialSettings<K6cm>(MonitoringDevice, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;

                RaisePropertyChanged(nameof(CanForward));
            }

            // Runs on every close, so a control still showing a cancelled selection re-reads the
            // model value.
            RaisePropertyChanged(null);
        }
    }
}
