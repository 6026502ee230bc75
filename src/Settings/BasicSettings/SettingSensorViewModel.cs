/*
 * Runs a settings page that finds the sensors attached to a K6pm monitoring device and shows each
 * sensor's status. On load it resets the status list and switches the device into sensor search
 * mode on a worker task. It then starts a loop that connects over Modbus and reads the sensors in
 * turn, replacing entries in ListSensorStatus on the UI thread through the dispatcher captured at
 * construction. CancelAll stops both tasks through their token sources and the shared
 * communication IDs, and it runs before the sensor detail popup opens and before each page
 * navigation. A timeout shows an error popup, and closing that popup restarts the load sequence.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings {
    internal class SettingSensorViewModel : PropertyChangeNotifier, ISettingsPageViewModel {
        #region fields
        private readonly IModalPopupService modalPopupService;

        /// <summary>
        /// Created once in the constructor and reused for every sensor; when it closes, the page
        /// reloads after a two-second wait.
        /// </summary>
        private readonly DetailSettingSensorViewModel detailSettingSensorViewModel;
        public readonly IProjectService projectService;
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IK6pmCommunicationService k6pmCommunicationService;

        private readonly K6pm k6pm;

        /// <summary>
        /// 通信用関する変数
        /// </summary>
        private Guid cancelID;
        public bool isInCommunicationProcess;
        /// <summary>
        /// Dispatcher of the thread that built this view model; worker tasks route list updates and
        /// popups through it.
        /// </summary>
        private readonly Dispatcher currentDispatch;

        /// <summary>
        /// Set true when the machine is connected to at lease 1 sensor
        /// </summary>
        private bool isHaveSensorConnected;

        /// <summary>
        /// センサー種別更新用の通知タスク用　トークンソース(初期化後停止する)
        /// </summary>
        private CancellationTokenSource? cancelTokenForInitilizing;
        /// <summary>
        /// センサー種別の定周期更新用の通知タスク用　トークンソース
        /// </summary>
        private CancellationTokenSource? cancelTokenForMonitoring;
        /// <summary>
        /// 定周期更新用通信の通信ID
        /// </summary>
        private Guid cancelIdForCyclicReading;
        /// <summary>
        /// 定周期での通信状態
        /// </summary>
        private bool isConnectedForCyclicReading = false;
        #endregion
        /// <summary>
        /// Raised with true as the sender whenever the connected state may have changed, so
        /// listeners can read CanForward again.
        /// </summary>
        public event EventHandler? OnStateButtonCompletedChanged;

        private DelegateCommand<string>? settingClickedCommand;

        /// <summary>
        /// Created lazily and cached; the parameter is the sensor number string, and the command
        /// can always execute.
        /// </summary>
        public DelegateCommand<string> SettingClickedCommand {
            get {
                return settingClickedCommand ?? (settingClickedCommand = new DelegateCommand<string>(
                    (sensorNo) => OnSettingClicked(sensorNo),
                    (sensorNo) => { return true; }
                ));
            }
        }

        private ObservableCollection<SensorStatus> listSensorStatus = null!;
        /// <summary>
        /// Replacing the whole collection raises the property notification; replacing a single item
        /// relies on the collection's own change events.
        /// </summary>
        public ObservableCollection<SensorStatus> ListSensorStatus {
            get { return listSensorStatus; }
            set {
                listSensorStatus = value;
                RaisePropertyChanged(nameof(ListSensorStatus));
            }
        }

        /// <summary>
        /// True once a read in the current session returns a valid sensor; Initialize and a failed
        /// read reset it to false.
        /// </summary>
        public bool CanForward {
            get { return isHaveSensorConnected; }
        }

        /// <summary>
        /// Throws ArgumentNullException when the id does not resolve to a K6pm device. Must run on
        /// the UI thread, because Dispatcher.CurrentDispatcher captures the dispatcher of the
        /// calling thread.
        /// </summary>
        internal SettingSensorViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) {
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            projectService = serviceContainer.GetItem<IProjectService>();

            if(projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice is not K6pm device) {
                throw new ArgumentNullException();
            }
            k6pm = device;
            currentDispatch = Dispatcher.CurrentDispatcher;

            SensorStatusList sensorList = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList);

            ListSensorStatus = new ObservableCollection<SensorStatus>(sensorList.StatusList);

            detailSettingSensorViewModel = new DetailSettingSensorViewModel(serviceContainer, machineAndDeviceId);
            detailSettingSensorViewModel.CloseRequested += (s, a) => {
                // Invoke returns when the async lambda reaches its await, so Initialize runs
                // synchronously and Onloaded continues on the dispatcher thread after the delay.
                currentDispatch?.Invoke(async () => {
                    Initialize();
                    //センサー接続・測定開始の切り替えを待つ
                    await Task.Delay(2000);
                    Onloaded();
                });
            };
        }

        /// <summary>
        /// The token stops the initialization task only if it is cancelled before the task starts,
        /// because ExecuteInitialCommunication never checks it; CancelAll is what cancels it.
        /// </summary>
        public void Onloaded() {
            Initialize();
            try {
                cancelTokenForInitilizing = new CancellationTokenSource();
                // ExecuteInitialCommunication is async void, so Task.Run completes at its first
                // await and its exceptions never reach the catch below.
                Task.Run(() => this.ExecuteInitialCommunication(),
                    cancelTokenForInitilizing.Token);
            }
            catch(Exception) {
                //Do nothing.
            }
        }

        /// <summary>
        /// Discards all readings by rebuilding the list from the device's stored sensor info;
        /// raising the event lets listeners see CanForward fall back to false.
        /// </summary>
        private void Initialize() {
            isHaveSensorConnected = false;
            SensorStatusList list = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList);
            ListSensorStatus = new ObservableCollection<SensorStatus>(list.StatusList);
            OnStateButtonCompletedChanged?.Invoke(true, new EventArgs());
        }

        /// <summary>
        /// The cancelID created here is reused later by OnSettingClicked, the navigation hooks and
        /// CancelAll, so they all target this session's repetition process.
        /// </summary>
        private async void ExecuteInitialCommunication() {
            //通知用通信States
            cancelID = Guid.NewGuid();

            CommunicationResults results = await k6pmCommunicationService.MoveToSensorSearchMode(k6pm.IpAddress, cancelID);

            // Only a reply that both succeeded and is invalid goes through the registration-cancel
            // request, using the same cancelID; any other reply falls through to the error checks
            // in the else branch.
            if(results.IsSucceeded && results.IsInvalidResponse) {
                //「一定時間内は仕様を完了しているセンサー接続の読み出しができない」機能
                //に合わせた初期化処理
                results = await k6pmCommunicationService.MoveToSensorSearchModeByRegistrationCancel(k6pm.IpAddress, cancelID);
                // A timeout shows the retry popup; any other error ends the sequence silently, and
                // the page then stays idle until it is loaded again.
                if(results.IsTimeout) {
                    this.ShowTimeoutError(results);
                    return;
                }
                else if(results.IsAnyErrorOccured) {
                    //Do nothing
                    return;
                }
                //移行後すぐに読み出しは出来ないので、時間を開けてから読み出しをおこなう
                await Task.Delay(2000);
            }
            else {
                if(results.IsTimeout) {
                    this.ShowTimeoutError(results);
                    return;
                }
                else if(results.IsAnyErrorOccured) {
                    //Do nothing
                    return;
                }
            }
            try {
                // Monitoring starts only after search mode is reached; ExecuteMonitoring and
                // GetAndStoreSensorStatuses both poll this token source.
                cancelTokenForMonitoring = new CancellationTokenSource();
                _ = Task.Run(() => this.ExecuteMonitoring(),
                    cancelTokenForMonitoring.Token);
            }
            catch(Exception) {
                //Do nothing.
            }
        }


        /// <summary>
        /// Reconnects whenever a read cycle fails and keeps going until the monitoring token is
        /// cancelled; a failed connect retries on the next loop pass, a second later.
        /// </summary>
        private async void ExecuteMonitoring() {
            //通信States
            isConnectedForCyclicReading = false;
            // A fresh ID for each monitoring run lets CancelAll cancel and disconnect just this
            // run's Modbus session.
            cancelIdForCyclicReading = Guid.NewGuid();


            // Comparing with == false also ends the loop when the token source is null, as it is
            // after CancelAll.
            while(cancelTokenForMonitoring?.IsCancellationRequested == false) {

                if(!isConnectedForCyclicReading) {
                    isConnectedForCyclicReading = await modbusCommunicationService.ConnectAsync(k6pm.IpAddress, cancelIdForCyclicReading);
                    if(!isConnectedForCyclicReading) {
                        await Task.Delay(1000);
                    }
                }

                if(isConnectedForCyclicReading) {
                    isConnectedForCyclicReading = await GetAndStoreSensorStatuses();
                }
            }
        }

        /// <summary>
        /// Closing the error popup restarts the whole load sequence as a retry. The popup is
        /// shown on the UI thread, as this can run on a worker thread.
        /// </summary>
        private void ShowTimeoutError(CommunicationResults results) {
            currentDispatch.Invoke(() => {
                CommunicationErrorViewModel communicationError = new CommunicationErrorViewModel(results);
                communicationError.CloseRequested += (s, e) => {
                    // Onloaded resets the list and starts a new initialization, which creates a
                    // new cancelID.
                    this.Onloaded();
                };
                modalPopupService.ShowModalPopup(this, communicationError);
            });
        }

        /// <summary>
        /// Reads sensors one at a time in list order. Returns true when every sensor was read, or
        /// when cancellation stopped the cycle part way; returns false on any read error or
        /// exception, which makes the monitoring loop reconnect.
        /// </summary>
        private async Task<bool> GetAndStoreSensorStatuses() {
            try {
                SensorStatusList list = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList);
                foreach(SensorStatus sensor in list.StatusList) {
                    // Comparing with != false also breaks when the token source is null.
                    if(cancelTokenForMonitoring?.IsCancellationRequested != false) {
                        break;
                    }

                    CommunicationResults<ComDataBase> result = await k6pmCommunicationService.ReadSensorData(k6pm, sensor, cancelIdForCyclicReading, true);
                    // A cancelled read leaves the icons as they are, but it still raises the event
                    // and ends the cycle with false.
                    if(result.IsAnyErrorOccured) {
                        if(!result.IsCanceled) {
                            //切断を要求しているならError表記しない
                            isHaveSensorConnected = false;
                            UpdateSensorIconDisconnect();
                        }
                        OnStateButtonCompletedChanged?.Invoke(true, new EventArgs());
                        return false;
                    }

                    // Invoke blocks this worker until the UI update has run, so reads stay in step
                    // with the list.
                    currentDispatch?.Invoke(() => {
                        //Reference it again because list and result.Option indecates  [Boxed] ComDataBase
                        int no = int.Parse(sensor.SensorNo);
                        ListSensorStatus[no - 1] = (SensorStatus)result.Option;
                        // The event fires only for the first valid sensor after a reset, not for
                        // every valid reading.
                        if(ListSensorStatus[no - 1].IsValid && !isHaveSensorConnected) {
                            isHaveSensorConnected = true;
                            OnStateButtonCompletedChanged?.Invoke(true, new EventArgs());
                        }
                    });
                }
                return true;
            }
            catch(Exception) {
                return false;
            }
        }

        /// <summary>
        /// Marks every sensor invalid, then assigns a new collection holding the same items so that
        /// the ListSensorStatus notification makes bindings read them again.
        /// </summary>
        private void UpdateSensorIconDisconnect() {
            currentDispatch?.Invoke(() => {
                foreach(SensorStatus sensor in ListSensorStatus) {
                    sensor.IsValid = false;
                }
                ListSensorStatus = new ObservableCollection<SensorStatus>(ListSensorStatus);
            });
        }


        /// <summary>
        /// Stops monitoring and resets the list before the chosen sensor is put into position
        /// adjustment mode; the detail popup opens only if that step succeeds.
        /// </summary>
        private async void OnSettingClicked(string sensorNo) {
            
            this.CancelAll();
            this.Initialize();
            k6pm.CurrentSensorNo = sensorNo;
            // Uses the cancelID from the last initial communication, whose repetition process
            // CancelAll has just cancelled.
            CommunicationResults departResult = await k6pmCommunicationService.MoveToSensorPositionAdjustmentMode(k6pm.IpAddress, k6pm.CurrentSensorNoInt, cancelID);
            if(departResult.IsTimeout) {
                this.ShowTimeoutError(departResult);
                return;
            }
            else if(departResult.IsAnyErrorOccured) {
                //Do nothing
                return;
            }
            modalPopupService.ShowModalPopup(this, detailSettingSensorViewModel);
        }

        /// <summary>
        /// Order matters: tokens are cancelled first so loops stop, then pending communication is
        /// cancelled and the cyclic connection closed. The disposed token sources are dropped, so a
        /// later call before a new loop starts still reaches every step. Exceptions are swallowed.
        /// </summary>
        private void CancelAll() { 
            try {
                cancelTokenForMonitoring?.Cancel();
                cancelTokenForInitilizing?.Cancel();
                modbusCommunicationService.Cancel(cancelIdForCyclicReading);
                modbusCommunicationService.Disconnect(k6pm.IpAddress, cancelIdForCyclicReading);
                isConnectedForCyclicReading = false;
                k6pmCommunicationService.CancelRepetitionProcess(cancelID);

                cancelTokenForMonitoring?.Dispose();
                cancelTokenForInitilizing?.Dispose();
                cancelTokenForMonitoring = null;
                cancelTokenForInitilizing = null;
            }
            catch(Exception) {
                //Do nothing.
            }
        }

        public void OnReadClicked() {
        }

        public void OnWriteClicked() {
        }

        public void SetDefaultValues() {
        }

        /// <summary>
        /// Executed after on_go_home
        /// </summary>
        public void PostExecuteOnGoHome() {
            // The mode switch is fire-and-forget: navigation does not wait for it, and its result
            // and failures are never observed.
            this.CancelAll();
            if(k6pm.IsBasicSettingsCompleted) {
                //MoveToMonitoring mode.
                Task.Run(() => k6pmCommunicationService.MoveToMonitoringMode(k6pm.IpAddress, cancelID));
            }
        }

        /// <summary>
        /// Executed after on_back
        /// </summary>
        public void PostExecuteOnBack() {
            this.CancelAll();
			// Same sequence as PostExecuteOnGoHome.
			if(k6pm.IsBasicSettingsCompleted) {
                //MoveToMonitoring mode.
                Task.Run(() => k6pmCommunicationService.MoveToMonitoringMode(k6pm.IpAddress, cancelID));
            }
		}

        /// <summary>
        /// Executed before progression after a click on Next Button.
        /// </summary>
        /// <returns>If on_progress should be executed</returns>
        public async Task<bool> PreExecuteOnProgress() {
            // The copy is taken before CancelAll and Initialize, which discard the statuses read
            // on this page.
            k6pm.RefleshSensorBasicSettingsStatus(new ObservableCollection<SensorStatus>(ListSensorStatus));
            this.CancelAll();
            this.Initialize();


            CommunicationResults departResult;
            // Two steps run in order: apply the search result, then switch to monitoring mode.
            // Progress is allowed only if both succeed, and a timeout in either also shows the
            // retry popup.
            departResult = await k6pmCommunicationService.ReflectSensorSearchResult(k6pm.IpAddress, cancelID);
            if(departResult.IsTimeout) {
                this.ShowTimeoutError(departResult);
            }
            if(!departResult.IsSucceeded) {
                return false;
            }
            departResult = await k6pmCommunicationService.MoveToMonitoringMode(k6pm.IpAddress, cancelID);
            if(departResult.IsTimeout) {
                this.ShowTimeoutError(departResult);
            }
            if(!departResult.IsSucceeded) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Executed after on_progress
        /// </summary>
        public void PostExecuteOnProgress() {
            k6pm.InitializeLoggingTargetInfo();
        }
    }

}
