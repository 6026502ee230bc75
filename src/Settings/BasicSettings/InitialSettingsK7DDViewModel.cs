/*
 * Drives the K7DD initial-settings page: wiring method, current and voltage input ranges, and the
 * parameter calculation cycle. Values are read from and assigned to a K7dd device taken from the
 * project. A change that needs confirmation is routed through a modal popup and applied by
 * property name only on Ok. Reads and writes go to the device's IP address together with its
 * Modbus RTU slave address. Edits, confirmed changes, default resets that report a change, and
 * failed transfers clear settingsMatchToDevice, which with IsInitialSettingsCompleted decides
 * CanForward.
 */
using DDTool.Domain;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK7DDViewModel : InitialSettingsBaseViewModel
    {
        private readonly IK7ddCommunicationService k7ddCommunicationService;

        /// <summary>
        /// The project's own K7dd object for machineAndDeviceId; all setters assign into it
        /// directly.
        /// </summary>
        private readonly K7dd k7dd;
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Example: after a failed write both flags are false, so this is false and forwarding is
        /// blocked.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;

        public override IMonitoringDevice MonitoringDevice { get => k7dd; }
        /// <summary>
        /// Exposes the same k7dd object through IModbusRtuSlave, so the read and write handlers can
        /// get its slave address.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave { get => k7dd; }

        /// <summary>
        /// 配線方式を取得、設定します。
        /// </summary>
        public WiringMethods SelectedWiringMethod
        {
            get => k7dd.WiringMethod;
            set
            {
                // When confirmation is needed the value is not assigned here; OnConfirmationClosed
                // applies it on Ok and refreshes every binding either way. The other setters
                // follow the same pattern.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.WiringMethod), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.WiringMethod), value);
                    return;
                }

                k7dd.WiringMethod = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// 電流入力レンジを取得、設定します。
        /// </summary>
        public CurrentInputRanges SelectedCurrentInputRange
        {
            get => k7dd.CurrentInputRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.CurrentInputRange), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.CurrentInputRange), value);
                    return;
                }

                k7dd.CurrentInputRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// 電圧入力レンジを取得、設定します。
        /// </summary>
        public VoltageInputRanges SelectedVoltageInputRange
        {
            get => k7dd.VoltageInputRange;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.VoltageInputRange), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.VoltageInputRange), value);
                    return;
                }

                k7dd.VoltageInputRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// パラメータ演算周期を取得します。
        /// </summary>
        public  QuantityParameter ParameterCalculationCycle
        {
            // Read-only access to the whole quantity object; the editable number goes through
            // ParameterCalculationCycleValue.
            get => k7dd.ParameterCalculationCycle;
        }

        /// <summary>
        /// パラメータ演算周期の値を取得、設定します。
        /// </summary>
        public int ParameterCalculationCycleValue
        {
            get => k7dd.ParameterCalculationCycle.Value;
            set
            {
                // The key is the name of the ParameterCalculationCycle member, but the value
                // passed is the raw int, so the confirmation check and ModifyInitialSettings
                // receive the number rather than the parameter object.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7dd>(k7dd, nameof(K7dd.ParameterCalculationCycle), value))
                {
                    ShowSettingsConfirmation(nameof(K7dd.ParameterCalculationCycle), value);
                    return;
                }

                // The number is stored through SetValue, since the property holds a parameter
                // object rather than a plain int.
                k7dd.ParameterCalculationCycle.SetValue(value);
                // Raised so the view re-reads Value after SetValue stores it. None of the other
                // setters notify their own property.
                RaisePropertyChanged(nameof(ParameterCalculationCycleValue));
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }


        // Initialize


        internal InitialSettingsK7DDViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();

            // Needs a loaded project. A missing entry or a non-K7dd device makes the result null,
            // and ArgumentNullException is thrown.
            var monitoringDevice = projectService.Project!
            .MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?
            .MonitoringDevice as K7dd ?? throw new ArgumentNullException();
            this.k7dd = monitoringDevice;

            communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);
        }

        public override void SetDefaultValues()
        {
            // The flags are cleared only when resetting to defaults returns true; the refresh-all
            // runs either way.
            if (k7dd.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// 「読込」ボタンクリック時の処理です。
        /// </summary>
        public override async void OnReadClicked()
        {
            // Requires SlaveAddress to be set, because of the null-forgiving .Value; it is
            // narrowed to a byte before the service call.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k7ddCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress!.Value, k7dd, cancelId));

            // On error both flags are cleared, which forces CanForward to false, and the base
            // success handling is skipped.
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
            // Writes the current k7dd values, including local edits, to the same IP and slave
            // address that the read uses.
            var result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await k7ddCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress!.Value, k7dd, cancelId));

            // A failed write clears both flags and skips the base handler, as a failed read does.
            if (result.IsAnyErrorOccured)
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
            popup.ModelDevice = Models.K7DD;
            // The closure keeps propertyName and value, so the value confirmed is the one chosen
            // before the popup opened.
            popup.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            modalPopupService.ShowModalPopup(this, popup);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // Null args or any close reason other than Ok leave the device unchanged.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyInitialSettings<K7dd>(MonitoringDevice, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;

                RaisePropertyChanged(nameof(CanForward));
            }

            // Runs on every close so a cancelled edit reverts on screen.
            RaisePropertyChanged(null);
        }
    }
}
