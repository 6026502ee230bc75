/*
 * Backs the trigger-settings page for a K7ge device, which the view model also reads as a Modbus
 * RTU slave for its address. Two enum settings are changed by property name on the device. Two
 * waiting times are QuantityParameter objects changed through their SetValue method. In every case
 * the monitoring-device service decides whether a confirmation popup must come first, and
 * OnConfirmationClosed chooses the apply call that matches. Edits clear a page-local match flag, a
 * successful Read or Write sets it again, and Forward is allowed while that flag or the device's
 * completed flag is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DDTool.UI.Common.PopupWindow;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Infrastructure.Utilities;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.UI.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Application.MonitoringDevices;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsK7GEView.xaml の相互作用ロジック
    /// </summary>

    public partial class TriggerSettingsK7GEView : System.Windows.Controls.UserControl
    {
        public TriggerSettingsK7GEView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// トリガ設定
    /// </summary>
    /// <seealso cref="DDTool.Infrastructure.Utilities.PropertyChangeNotifier" />
    internal class TriggerSettingsK7GEViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly IModalPopupService modalPopupService;
        private readonly IProjectService projectService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly IK7geCommunicationService k7geCommunicationService;
        private readonly Guid machineAndDeviceId;
        private readonly K7ge k7ge;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// Same rule as on the K6cm page: true only after a successful Read or Write, and cleared
        /// by edits, resets that change something, and failed exchanges.
        /// </summary>
        private bool settingsMatchToDevice;

        /// <summary>
        /// Gets a value indicating whether the page can go forward.
        /// </summary>
        /// <value><c>true</c> if the page can go forward; otherwise, <c>false</c>.</value>
        private bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsTriggerSettingsCompleted;

        bool ISettingsPageViewModel.CanForward => this.CanForward;

        private IMonitoringDevice MonitoringDevice => this.k7ge;

        /// <summary>
        /// The same K7ge seen as IModbusRtuSlave; its SlaveAddress goes with every Read and Write.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => this.k7ge;

        /// <summary>
        /// Gets or sets the selected trigger signal reverse.
        /// </summary>
        /// <value>The selected trigger signal reverse.</value>
        public TriggerSignalReverse SelectedTriggerSignalReverse
        {
            get => this.k7ge.TriggerSignalReverse;
            set
            {
                // Confirmation is checked by the K7ge property name; a confirmed change is applied
                // by name in OnConfirmationClosed.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7ge>(this.k7ge, nameof(K7ge.TriggerSignalReverse), value))
                {
                    this.ShowSettingsConfirmation<K7ge>(nameof(K7ge.TriggerSignalReverse), value);
                }
                else
                {
                    this.k7ge.TriggerSignalReverse = value;
                    this.settingsMatchToDevice = false;
                    // Only CanForward is raised here. The selected value itself is raised by
                    // SetDefaultValues and by the full refresh after confirmation.
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected average processing.
        /// </summary>
        /// <value>The selected average processing.</value>
        public AverageProcessing SelectedAverageProcessing
        {
            get => this.k7ge.AverageProcessing;
            set
            {
                // Same confirm-or-assign pattern as SelectedTriggerSignalReverse.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7ge>(this.k7ge, nameof(K7ge.AverageProcessing), value))
                {
                    this.ShowSettingsConfirmation<K7ge>(nameof(K7ge.AverageProcessing), value);
                }
                else
                {
                    this.k7ge.AverageProcessing = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Gets the MotorStopWatingTime value.
        /// </summary>
        public QuantityParameter MotorStopWatingTime => this.k7ge.MotorStopWatingTime;
        /// <summary>
        /// Gets or sets the MotorStopWatingTime value.
        /// </summary>
        public int MotorStopWatingTimeValue
        {
            get => this.k7ge.MotorStopWatingTime.Value;
            set
            {
                var target = this.k7ge.MotorStopWatingTime;
                // The object variant of the check is given the QuantityParameter as target, with
                // Value as the property name, rather than a property on the K7ge.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject<QuantityParameter>(this.k7ge, nameof(QuantityParameter.Value), value, target))
                {
                    // The SetValue name and typeof(int) go with the target, so the confirmed value
                    // can be applied through that method with an int argument.
                    this.ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, target, nameof(QuantityParameter.SetValue), typeof( int ));
                }
                else
                {
                    target.SetValue(value);
                    this.settingsMatchToDevice = false;
                    // The match flag is cleared before the value and CanForward are raised, so the
                    // refreshed CanForward already reflects the edit.
                    this.RaisePropertyChanged(nameof(this.MotorStopWatingTimeValue));
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        /// <summary>
        /// Gets the TimeToWaitToStabilize value.
        /// </summary>
        public QuantityParameter TimeToWaitToStabilize => this.k7ge.TimeToWaitToStabilize;
        /// <summary>
        /// Gets or sets the TimeToWaitToStabilize value.
        /// </summary>
        public int TimeToWaitToStabilizeValue
        {
            get => this.k7ge.TimeToWaitToStabilize.Value;
            set
            {
                var target = this.k7ge.TimeToWaitToStabilize;
                // Same pattern as MotorStopWatingTimeValue, with the TimeToWaitToStabilize
                // parameter as the target.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject<QuantityParameter>(this.k7ge, nameof(QuantityParameter.Value), value, target))
                {
                    this.ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, target, nameof(QuantityParameter.SetValue), typeof(int));
                }
                else
                {
                    target.SetValue(value);
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.TimeToWaitToStabilizeValue));
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Throws unless the project holds a K7ge under this id, which makes the later casts and
        /// the k7ge field valid.
        /// </summary>
        internal TriggerSettingsK7GEViewModel(
            SharedInstanceContainer serviceContainer,
            Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.k7geCommunicationService = serviceContainer.GetItem<IK7geCommunicationService>();
            this.machineAndDeviceId = machineAndDeviceId;
            var monitoringDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice;
            if (monitoringDevice is not K7ge)
            {
                throw new ArgumentNullException();
            }
            this.k7ge = (K7ge)monitoringDevice;
            // Built from the same object assigned to k7ge just above.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);
        }

        /// <summary>
        /// Unlike the K6cm page, only the four edited properties are raised, and CanForward is
        /// raised only when the reset changed something.
        /// </summary>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            // 変更があった場合は [Read] しなければ [Forward] へ進めないようにする。
            if (this.k7ge.SetDefaultValuesToTriggerSettings())
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
            }

            this.RaisePropertyChanged(nameof(this.MotorStopWatingTimeValue));
            this.RaisePropertyChanged(nameof(this.TimeToWaitToStabilizeValue));
            this.RaisePropertyChanged(nameof(this.SelectedTriggerSignalReverse));
            this.RaisePropertyChanged(nameof(this.SelectedAverageProcessing));
        }

        async void ISettingsPageViewModel.OnReadClicked()
        {
            // The service call gets the IP address and the slave address as a byte, along with the
            // K7ge and the cancel id.
            var result = await this.communicationViewModel.ShowCommunicatingWith(readCancelId
                => this.k7geCommunicationService.ReadTriggerSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7ge, readCancelId));

            // On failure both flags are cleared and only CanForward is refreshed; on success every
            // binding is refreshed.
            if (result.IsAnyErrorOccured == true)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            this.settingsMatchToDevice = true;
            this.RaisePropertyChanged(null);
        }

        async void ISettingsPageViewModel.OnWriteClicked()
        {
            // Mirrors the read with WriteTriggerSettings; the result handling is the same.
            var result = await this.communicationViewModel.ShowCommunicatingWith(writeCancelId
                => this.k7geCommunicationService.WriteTriggerSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7ge, writeCancelId));

            if (result.IsAnyErrorOccured == true)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            this.settingsMatchToDevice = true;
            this.RaisePropertyChanged(null);
        }

        /// <summary>
        /// T selects the type used by the service call. For the enum settings, obj, setMethodName
        /// and valueType stay null, which selects the property-name path on close.
        /// </summary>
        private void ShowSettingsConfirmation<T>(string propertyName, object value, object obj = null, string setMethodName = null, Type valueType = null)
        {
            var popup = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger);
            popup.ModelDevice = Models.K7GE;
            popup.CloseRequested += (s, e) => this.OnConfirmationClosed<T>(e, propertyName, value, obj, setMethodName, valueType);
            this.modalPopupService.ShowModalPopup(this, popup);
        }

        public void OnConfirmationClosed<T>(PopupWindowCloseEvnetArgs args, string propertyName, object value, object obj, string setMethodName, Type valueType)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // A null obj means the property belongs to the K7ge itself. Otherwise the value is
                // applied to obj, using setMethodName and valueType.
                if( obj is null)
                {
                    this.monitoringDeviceService.ModifyTriggerSettings<T>(this.k7ge, propertyName, value);
                }
                else
                {
                    this.monitoringDeviceService.ModifyTriggerSettingsObject<T>(this.k7ge, propertyName, value, obj, setMethodName, valueType);
                }
                
                this.settingsMatchToDevice = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
            }

            // 設定確認画面がキャンセルされた場合は設定値とコントロール表示を一致させるため、強制的に画面を更新する
            this.RaisePropertyChanged(null);
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        /// <summary>
        /// Always allows progress; the task only returns the constant true.
        /// </summary>
        public Task<bool> PreExecuteOnProgress() => Task.Run(() => true);

        public void PostExecuteOnProgress()
        {
        }
    }
}
