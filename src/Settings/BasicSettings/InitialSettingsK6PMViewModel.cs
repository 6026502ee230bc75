/*
 * Backs the K6PM initial-settings page. Bound properties read and assign a K6pm device taken from
 * the project, and the read and write buttons transfer those settings to the device by its IP
 * address. A setter whose change needs confirmation opens a modal popup instead, and the value is
 * applied through ModifyInitialSettings only when the popup closes with Ok. Direct edits,
 * confirmed changes, default resets that report a change, and failed transfers clear
 * settingsMatchToDevice, and CanForward is re-raised so the forward step follows it together with
 * IsInitialSettingsCompleted.
 */
using DDTool.Domain;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK6PMViewModel : InitialSettingsBaseViewModel
    {
        /// <summary>
        /// Taken from the shared container in the constructor; used only by the read and write
        /// handlers.
        /// </summary>
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// The project's own K6pm object, found by machineAndDeviceId; every Selected property
        /// reads and assigns it directly.
        /// </summary>
        private readonly K6pm k6pm;
        public override IMonitoringDevice MonitoringDevice { get => k6pm; }

        /// <summary>
        /// True if the screen matches the device or the device's initial settings are marked
        /// complete. For example, a failed read sets both to false, so this becomes false.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;

        public TemperatureUnitRange SelectedTemperatureUnit
        {
            get => k6pm.CurrentTemperatureUnit;
            set
            {
                // A change that needs confirmation is not assigned here; the popup decides, and
                // the refresh-all on close shows whichever value the model ends up with.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.CurrentTemperatureUnit), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.CurrentTemperatureUnit), value);
                    return;
                }

                k6pm.CurrentTemperatureUnit = value;
                // Any direct edit breaks the match with what was last read or written; the other
                // setters repeat this confirm-or-assign pattern.
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public PredictedArrivalTimeRange SelectedArrivalPrediction
        {
            get => k6pm.CurrentArrivalPrediction;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.CurrentArrivalPrediction), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.CurrentArrivalPrediction), value);
                    return;
                }

                k6pm.CurrentArrivalPrediction = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public AlarmLatchRange SelectedAlarmLatch
        {
            get => k6pm.CurrentAlarmLatch;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.CurrentAlarmLatch), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.CurrentAlarmLatch), value);
                    return;
                }

                k6pm.CurrentAlarmLatch = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public TransistorOutputTypeRange SelectedTransistorOutput
        {
            get => k6pm.CurrentTransistorOutput;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.CurrentTransistorOutput), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.CurrentTransistorOutput), value);
                    return;
                }

                k6pm.CurrentTransistorOutput = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                // Notified here, because the transistor output value is what Tr3OutputModeEnabled
                // can depend on, so the Tr3 selector's visibility is re-evaluated immediately.
                RaisePropertyChanged(nameof(ShowTr3OutputMode));
            }
        }

        public UseRunningTimeRange SelectedUseRunningTime
        {
            get => k6pm.CurrentUseRunningTime;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.CurrentUseRunningTime), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.CurrentUseRunningTime), value);
                    return;
                }

                k6pm.CurrentUseRunningTime = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Computed from the device; SelectedTransistorOutput and the refresh-all calls after
        /// defaults, confirmation, or the base read and write notify its change.
        /// </summary>
        public bool ShowTr3OutputMode => k6pm.Tr3OutputModeEnabled();

        public Tr3OutputModes SelectedTr3OutputMode
        {
            get => k6pm.Tr3OutputMode;
            set
            {
                // The key is nameof(K6pm.Tr3OutputMode), without the Current prefix that the other
                // keys use. Both the confirmation check and ModifyInitialSettings receive that
                // exact member name.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K6pm>(k6pm, nameof(K6pm.Tr3OutputMode), value))
                {
                    ShowSettingsConfirmation(nameof(K6pm.Tr3OutputMode), value);
                    return;
                }

                k6pm.Tr3OutputMode = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        internal InitialSettingsK6PMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) 
            : base(serviceContainer, machineAndDeviceId)
        {
            k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();

            // Needs a loaded project. If the entry is missing or its device is not a K6pm, the
            // expression yields null and ArgumentNullException is thrown.
            var monitoringDevice = projectService.Project!
                .MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?
                .MonitoringDevice as K6pm ?? throw new ArgumentNullException();
            this.k6pm = monitoringDevice;

            communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);
        }

        /// <summary>
        /// 「読込」ボタンクリック時の処理です。
        /// </summary>
        public override async void OnReadClicked()
        {
            // Awaits the read, with the cancel id the communication view model supplies and the
            // k6pm object that the setters edit.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k6pmCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, k6pm, cancelId));

            // A failed read clears both flags, which forces CanForward to false, and skips the
            // base success handling.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // Runs only after an error-free read.
            base.OnReadClicked();

        }

        /// <summary>
        /// 「書込」ボタンクリック時の処理です。
        /// </summary>
        public override async void OnWriteClicked()
        {
            // Writes the current k6pm values, including local edits, to the device at its IP
            // address.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k6pmCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, k6pm, cancelId));

            // A failed write is handled like a failed read: both flags are cleared and the base
            // handler is skipped.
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
            // The flags are cleared only when resetting to defaults returns true; the refresh-all
            // below runs regardless.
            if(k6pm.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }

            // A null name refreshes every binding, ShowTr3OutputMode included, since the defaults
            // can change the transistor output.
            RaisePropertyChanged(null);
        }

        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            var popup = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);
            popup.ModelDevice = Models.K6PM;
            // The captured propertyName and value are applied later, so the value confirmed is the
            // one picked before the popup opened.
            popup.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            modalPopupService.ShowModalPopup(this, popup);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // Null args or any close reason other than Ok leave the device as it was.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // Applied through the service by property name, which bypasses the setter and so
                // does not prompt for confirmation again.
                monitoringDeviceService.ModifyInitialSettings<K6pm>(MonitoringDevice, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;

                RaisePropertyChanged(nameof(CanForward));
            }

            // Refreshes all bindings on every close so a cancelled selection reverts on screen.
            RaisePropertyChanged(null);
        }
    }
}
