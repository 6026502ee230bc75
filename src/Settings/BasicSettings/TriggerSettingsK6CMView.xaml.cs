/*
 * Backs the trigger-settings page for a K6cm monitoring device. A WPF user control hosts a view
 * model that exposes the device's trigger mode, moving-average, degradation-level and trigger-type
 * choices, plus three numeric parameters, for binding. Each setter first asks the
 * monitoring-device service whether the change needs confirmation. If it does, a modal popup is
 * shown and the value is applied by property name only when the user confirms; otherwise the K6cm
 * is updated at once. Any edit clears a page-local flag saying the page matches the device, and a
 * successful Read or Write through the communication view model sets it again. Forward is allowed
 * while that flag or the device's own completed flag is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DDTool.UI.Common.PopupWindow;
using DDTool.Infrastructure.Utilities;
using DDTool.Application.Project;
using DDTool.UI.Communication;
using DDTool.Application.MonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsK6CMView.xaml の相互作用ロジック
    /// </summary>

    public partial class TriggerSettingsK6CMView : UserControl
    {
        public TriggerSettingsK6CMView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// External inputs trigger setting
    /// </summary>
    /// <seealso cref="DDTool.Infrastructure.Utilities.PropertyChangeNotifier" />
    internal class TriggerSettingsK6CMViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly IModalPopupService modalPopupService;
        private readonly IProjectService projectService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly IK6cmCommunicationService k6cmCommunicationService;
        /// <summary>
        /// Id of the machine/device pair in the project; the constructor uses it to find the K6cm
        /// this page edits.
        /// </summary>
        private readonly Guid machineAndDeviceId;
        private readonly K6cm k6cm;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// Starts false. It becomes true after a successful Read or Write, and false again after
        /// any edit, a default reset that changed something, or a failed exchange. It is the
        /// page-local half of CanForward.
        /// </summary>
        private bool settingsMatchToDevice;

        /// <summary>
        /// Gets a value indicating whether the page can go forward.
        /// </summary>
        /// <value><c>true</c> if the page can go forward; otherwise, <c>false</c>.</value>
        private bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsTriggerSettingsCompleted;

        /// <summary>
        /// Explicit implementation, so the page host sees CanForward while the class's own property
        /// stays private.
        /// </summary>
        bool ISettingsPageViewModel.CanForward => this.CanForward;

        /// <summary>
        /// The same K6cm seen through IMonitoringDevice, to reach IpAddress and
        /// IsTriggerSettingsCompleted.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => this.k6cm;

        /// <summary>
        /// カレントモデル
        /// </summary>
        public K6cmModels CurrentModel { get; set; }

        /// <summary>
        /// Gets or sets the selected trigger mode.
        /// </summary>
        /// <value>The selected trigger mode.</value>
        public TriggerModeRange SelectedTriggerMode
        {
            get => this.k6cm.CurrentTriggerModeRange;
            set
            {
                // The check receives the property name and the proposed value. When it answers
                // true, the model is left untouched here, and ShowSettingsConfirmation applies the
                // value only after the user confirms.
                if ( this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentTriggerModeRange), value))
                {
                    this.ShowSettingsConfirmation(nameof( K6cm.CurrentTriggerModeRange), value);
                }
                else
                {
                    this.k6cm.CurrentTriggerModeRange = value;
                    this.settingsMatchToDevice = false;
                    // A null name is raised so every binding on the page refreshes, which WPF
                    // treats as all properties changed. The numeric setters below raise only their
                    // own value and CanForward instead.
                    this.RaisePropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the moving average times range.
        /// </summary>
        /// <value>The moving average times range.</value>
        public MovingAverageTimesRange SelectedMovingAverageTimesRange
        {
            get => this.k6cm.CurrentMovingAverageTimesRange;
            set
            {
                // Same confirm-or-assign pattern as SelectedTriggerMode, keyed by the
                // moving-average property name.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentMovingAverageTimesRange), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.CurrentMovingAverageTimesRange), value);
                }
                else
                {
                    this.k6cm.CurrentMovingAverageTimesRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(null);
                }
            }
        }
        /// <summary>
        /// Gets or sets the degradation level1 moving average times.
        /// </summary>
        /// <value>The degradation level1 moving average times.</value>
        public DegradationLevel1MovingAverageTimes SelectedDegradationLevel1MovingAverageTimes
        {
            get => this.k6cm.CurrentDegradationLevel1MovingAverageTimes;
            set
            {
                // Same pattern, keyed by the level 1 degradation property name.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentDegradationLevel1MovingAverageTimes), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.CurrentDegradationLevel1MovingAverageTimes), value);
                }
                else
                {
                    this.k6cm.CurrentDegradationLevel1MovingAverageTimes = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the degradation level2 moving average times.
        /// </summary>
        /// <value>The degradation level2 moving average times.</value>
        public DegradationLevel2MovingAverageTimes SelectedDegradationLevel2MovingAverageTimes
        {
            get => this.k6cm.CurrentDegradationLevel2MovingAverageTimes;
            set
            {
                // Same pattern, keyed by the level 2 degradation property name.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentDegradationLevel2MovingAverageTimes), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.CurrentDegradationLevel2MovingAverageTimes), value);
                }
                else
                {
                    this.k6cm.CurrentDegradationLevel2MovingAverageTimes = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the trigger type range.
        /// </summary>
        /// <value>The trigger type range.</value>
        public TriggerTypeRange SelectedTriggerTypeRange
        {
            get => this.k6cm.CurrentTriggerTypeRange;
            set
            {
                // Same pattern, keyed by the trigger type property name.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentTriggerTypeRange), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.CurrentTriggerTypeRange), value);
                }
                else
                {
                    this.k6cm.CurrentTriggerTypeRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// Gets the delay count.
        /// </summary>
        public QuantityParameter DelayCount => this.k6cm.DelayCount;
        /// <summary>
        /// Gets or sets the delay count.
        /// </summary>
        public double DelayCountValue
        {
            // Exposes the parameter's ValueAsDecimal as the bound number; DelayCount gives
            // bindings the QuantityParameter itself.
            get => this.k6cm.DelayCount.ValueAsDecimal;
            set
            {
                if( this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.DelayCount), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.DelayCount), value);
                }
                else
                { 
                    // The value is stored through SetValue and then raised, so the control
                    // re-reads it from the parameter.
                    this.k6cm.DelayCount.SetValue(value);
                    this.RaisePropertyChanged(nameof(this.DelayCountValue));
                    this.settingsMatchToDevice = false;
                    // Raised by name because this setter does not refresh the whole page. The
                    // match flag is cleared first, so the refreshed CanForward is false unless the
                    // device is already flagged completed.
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Gets the trigger level.
        /// </summary>
        public QuantityParameter TriggerLevel => this.k6cm.TriggerLevel;
        /// <summary>
        /// Gets or sets the trigger value.
        /// </summary>
        public double TriggerLevelValue
        {
            get => this.k6cm.TriggerLevel.ValueAsDecimal;
            set
            {
                // Same confirm-or-SetValue pattern as DelayCountValue, keyed by the TriggerLevel
                // name.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.TriggerLevel), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.TriggerLevel), value);
                }
                else
                {
                    this.k6cm.TriggerLevel.SetValue(value);
                    this.RaisePropertyChanged(nameof(this.TriggerLevelValue));
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }


        /// <summary>
        /// Gets the time count.
        /// </summary>
        public QuantityParameter TimeCount => this.k6cm.MeasureCount;
        /// <summary>
        /// Gets or sets the time count.
        /// </summary>
        public double TimeCountValue
        {
            // The page's time count is backed by the device's MeasureCount parameter, and both the
            // confirmation check and the popup use that name.
            get => this.k6cm.MeasureCount.ValueAsDecimal;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.MeasureCount), value))
                {
                    this.ShowSettingsConfirmation(nameof(K6cm.MeasureCount), value);
                }
                else
                {
                    this.k6cm.MeasureCount.SetValue(value);
                    this.RaisePropertyChanged(nameof(this.TimeCountValue));
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Resolves the services from the shared container and looks the device up in the current
        /// project. If the id is absent or the device is not a K6cm, the constructor throws, so
        /// every later cast of MonitoringDevice to K6cm holds.
        /// </summary>
        internal TriggerSettingsK6CMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.k6cmCommunicationService = serviceContainer.GetItem<IK6cmCommunicationService>();
            this.machineAndDeviceId = machineAndDeviceId;
            var monitoringDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice;
            if(monitoringDevice is not K6cm)
            {
                throw new ArgumentNullException();
            }
            this.k6cm = (K6cm)monitoringDevice;
            // CurrentModel is taken from the device here; nothing else in this class updates it.
            this.CurrentModel = ((K6cm)monitoringDevice).Model;
            // This communication view model is tied to the K6cm and runs every Read and Write
            // below.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, this.k6cm);
        }
        /// <summary>
        /// Resets the K6cm's trigger settings. Both flags are cleared only when the reset changed a
        /// value, and the whole page is refreshed either way so the controls show the values now
        /// held.
        /// </summary>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            // 変更があった場合は [Read] しなければ [Forward] へ進めないようにする。
            if (this.k6cm.SetDefaultValuesToTriggerSettings())
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
            }

            this.RaisePropertyChanged(null);
        }
        /// <summary>
        /// async void because the interface method returns void. The exchange is run by the
        /// communication view model, which is given a delegate taking a cancel id.
        /// </summary>
        async void ISettingsPageViewModel.OnReadClicked()
        {
            var result = await this.communicationViewModel.ShowCommunicatingWith(readCancelId => this.k6cmCommunicationService.ReadTriggerSettings(this.MonitoringDevice.IpAddress, (K6cm)this.MonitoringDevice, readCancelId), sequentialReadModel: null);

            // On any error both flags are cleared, so Forward stays blocked even if an earlier
            // exchange had succeeded. Only CanForward is raised on this path.
            if (result.IsAnyErrorOccured == true)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }
            // On success the page counts as matching the device, and the full refresh lets every
            // field show the values the K6cm now holds.
            this.settingsMatchToDevice = true;
            this.RaisePropertyChanged(null);
        }

        /// <summary>
        /// Mirrors OnReadClicked using WriteTriggerSettings. The result handling is the same, so a
        /// failed write also clears the device's completed flag.
        /// </summary>
        async void ISettingsPageViewModel.OnWriteClicked()
        {
            var result = await this.communicationViewModel.ShowCommunicatingWith(writeCancelId => this.k6cmCommunicationService.WriteTriggerSettings(this.MonitoringDevice.IpAddress, (K6cm)this.MonitoringDevice, writeCancelId) );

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
        /// Each call opens a new popup for the trigger page. The property name and value are
        /// captured in its close handler, and the popup is shown modally with this view model
        /// passed in.
        /// </summary>
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            var popup = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger);
            popup.ModelDevice = Models.K6CM;
            popup.CloseRequested += (s, e) => this.OnConfirmationClosed(e, propertyName, value);
            this.modalPopupService.ShowModalPopup(this, popup);
        }
        /// <summary>
        /// Runs whenever the popup closes. A null args or any reason other than Ok leaves the model
        /// unchanged.
        /// </summary>
        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // Applies the held value by property name through the service rather than through
                // the setter, so the setter's confirmation branch is not entered a second time.
                this.monitoringDeviceService.ModifyTriggerSettings<K6cm>(this.k6cm, propertyName, value);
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
        /// Always allows progress; Task.Run only wraps the constant true in a task.
        /// </summary>
        public Task<bool> PreExecuteOnProgress() => Task.Run(() => true);

        public void PostExecuteOnProgress()
        {
        }
    }
}
