/*
 * Runs a settings page that shows the status of each sensor on one K6pm device and decides whether
 * the user may move on. The constructor resolves the services and the device, builds the first
 * sensor rows and captures the dispatcher. Initialize starts a background loop that retries
 * MoveToMonitoringMode; on success, a second loop connects over Modbus and keeps reading the
 * register status and the data of each present sensor. Background results are posted to the
 * captured dispatcher, which updates the rows, the alarm-completed list and CanForward. UnloadPage
 * cancels both loops and their communications.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.ExtensionMethods;
using DDTool.UI.Common.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;

namespace DDTool.UI.Settings.AlarmSettings
{
    internal class SensorAlarmSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        public readonly IProjectService projectService;
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly K6pm k6pm;

        /// <summary>
        /// Identifies the repeated MoveToMonitoringMode request, so UnloadPage can stop it through
        /// CancelRepetitionProcess.
        /// </summary>
        private Guid cancelID;
        private Dispatcher? currentDispatch;
        private CancellationTokenSource? cancelTokenForInitilizing;
        private CancellationTokenSource? cancelTokenForMonitoring;
        /// <summary>
        /// Keys the Modbus connection and every read of the monitoring loop; UnloadPage cancels and
        /// disconnects with the same ID.
        /// </summary>
        private Guid cancelIdForCyclicReading;
        /// <summary>
        /// False makes the monitoring loop connect again; any failed read cycle sets it back to
        /// false.
        /// </summary>
        private bool isConnectedForCyclicReading;

        private ObservableCollection<SensorSegmentData> listSensorStatus = new();
        private ImageSource? currentImage;
        private string headerMaxTemperature = string.Empty;

        private DelegateCommand<string>? settingClickedCommand;
        private DelegateCommand<string>? sensorNoClickedCommand;

        public event EventHandler? OnClickHyperLinkSetting;
        public event EventHandler? OnStateButtonCompletedChanged;

        public K6pm K6pm => k6pm;
        public SensorInfo SensorInfo => this.k6pm.CurrentSensorInfo;
        public ImageSource? CurrentImage { get => currentImage; set { currentImage = value; RaisePropertyChanged(nameof(CurrentImage)); } }
        public ObservableCollection<SensorSegmentData> ListSensorStatus { get => listSensorStatus; set { listSensorStatus = value; RaisePropertyChanged(nameof(ListSensorStatus)); } }
        public string HeaderMaxTemperature { get => headerMaxTemperature; set => SetProperty(ref headerMaxTemperature, value); }
        public DelegateCommand<string> SettingClickedCommand { get { return settingClickedCommand ?? (settingClickedCommand = new DelegateCommand<string>((sensorNo) => { OnSettingClicked(sensorNo); }, (sensorNo) => { return true; })); } }

        public DelegateCommand<string> SensorNoClickedCommand { get { return sensorNoClickedCommand ?? (sensorNoClickedCommand = new DelegateCommand<string>((sensorNo) => { OnSensorNoClicked(sensorNo); }, (sensorNo) => { return true; })); } }

        internal bool CanWrite = true;

        internal SensorAlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();

            // An unknown id yields null here, which then fails the type check below.
            var target = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;

            // A missing device and a device of another type both end here.
            if (target is not Domain.MonitoringDevice.K6PM.K6pm)
            {
                throw new ArgumentNullException();
            }

            this.k6pm = (K6pm)target;

            this.HeaderMaxTemperature = string.Format(ResourceManagers.GetDomainString("MaximumTemperature"), k6pm.CurrentTemperatureUnit.GetEnumDisplayAttributeValue());

            // Captured on the constructing thread, so the background loops can post row and list
            // changes back to it.
            this.currentDispatch = Dispatcher.CurrentDispatcher;

            var sensorSegmentDataList = new SensorSegmentDataList(this.k6pm.Id.ToString(), this.k6pm.DeviceInfoList);

            this.ListSensorStatus = new ObservableCollection<SensorSegmentData>(sensorSegmentDataList.DataList);
        }

        public void Initialize()
        {
            try
            {
                // Computed from the rows built in the constructor, before any reply from the
                // device.
                UpdateStateButtonComplete();

                this.cancelTokenForInitilizing = new();

                // The token only stops the task from starting if it is already cancelled; after
                // that, the loop checks it itself.
                _ = Task.Run(ExecuteInitialCommunication, cancelTokenForInitilizing.Token);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing awaits this method. It retries MoveToMonitoringMode until it succeeds or the
        /// token is cancelled, and it starts monitoring only after a success.
        /// </summary>
        private async void ExecuteInitialCommunication()
        {
            cancelID = Guid.NewGuid();

            // Comparing to false also ends the loop when UnloadPage has set the source to null,
            // not only when it is cancelled.
            while (this.cancelTokenForInitilizing?.IsCancellationRequested == false)
            {
                var submitCommandResult = await this.k6pmCommunicationService.MoveToMonitoringMode(this.k6pm.IpAddress, this.cancelID);

                if (submitCommandResult.IsSucceeded)
                {
                    // The page may have been left while the request was in flight: then no
                    // monitoring is started, since nothing would cancel it.
                    if (this.cancelTokenForInitilizing?.IsCancellationRequested != false)
                    {
                        break;
                    }

                    // Created before ExecuteMonitoring starts, because that loop ends as soon as
                    // this field is null or cancelled.
                    this.cancelTokenForMonitoring = new CancellationTokenSource();

                    // Start monitoring.
                    await Task.Run(ExecuteMonitoring, this.cancelTokenForMonitoring.Token);

                    // ExecuteMonitoring is async void, so this returns once monitoring has started;
                    // the retry loop ends then.
                    break;
                }
                else
                {
                    // On failure, UpdateSensorRegister first marks the basic-completed sensors
                    // valid, then ShowIconDisconnect replaces each valid row with a Data_notExist
                    // row, so those sensors show as disconnected.
                    this.currentDispatch?.BeginInvoke(() =>
                    {
                        this.UpdateSensorRegister();

                        this.ShowIconDisconnect(submitCommandResult);

                    }, Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Connects until it succeeds, then reads; a false result from GetAndStoreSensorData drops
        /// the flag, so the next pass connects again.
        /// </summary>
        private async void ExecuteMonitoring()
        {
            this.isConnectedForCyclicReading = false;
            this.cancelIdForCyclicReading = Guid.NewGuid();

            while (this.cancelTokenForMonitoring?.IsCancellationRequested == false)
            {
                if (isConnectedForCyclicReading == false)
                {
                    this.isConnectedForCyclicReading = await this.modbusCommunicationService.ConnectAsync(this.k6pm.IpAddress, this.cancelIdForCyclicReading);
                }

                if (isConnectedForCyclicReading == true)
                {
                    this.isConnectedForCyclicReading = await this.GetAndStoreSensorData();
                }

            }
        }

        /// <summary>
        /// CanForward becomes true only if at least one row is valid with Normal communication and
        /// every such row's SensorNo is in ListSensorSettingAlarmCompleted. For example, with valid
        /// normal rows "1" and "3": completed {"1"} gives false and {"1","3"} gives true. The
        /// finally block raises the event on every path, including the early return.
        /// </summary>
        private void UpdateStateButtonComplete()
        {
            try
            {

                CanForward = false;

                // Get data which SensorStatus.Mounted is true and Communication is OK
                var values = ListSensorStatus.Where(x => x.IsValid == true && x.ComStatus == K6pmConstants.ComStatus.Normal);
                if (values == null || values.Count() == 0 || k6pm.ListSensorSettingAlarmCompleted == null || k6pm.ListSensorSettingAlarmCompleted.Count == 0)
                {
                    CanForward = false;
                    return;
                }

                var canForward = true;

                foreach (var data in values)
                {
                    if (!k6pm.ListSensorSettingAlarmCompleted.Contains(data.SensorNo))
                    {
                        canForward = false;
                    }
                }

                CanForward = canForward;
            }
            finally
            {
                OnStateButtonCompletedChanged?.Invoke(true, new EventArgs());
            }
        }

        /// <summary>
        /// Canceled results leave the rows as they are.
        /// </summary>
        private void ShowIconDisconnect(CommunicationResults result)
        {
            if (result.IsCanceled)
            {
                return;
            }

            // Indices are collected first, because the loop below replaces elements of the same
            // collection.
            var ids = new List<int>();
            for (int i = 0; i < ListSensorStatus.Count; i++)
            {
                if (ListSensorStatus[i].IsValid)
                {
                    ids.Add(i);
                }
            }
            foreach (var id in ids)
            {
                var data = new SensorSegmentData(ListSensorStatus[id].DevNo, ListSensorStatus[id].SensorNo);
                data.Status = SensorStatus.StatusBit.Data_notExist;
                // The slot is found from SensorNo, not from id: SensorNo "3" goes to index 2.
                // Replacing the element, rather than changing it, makes the ObservableCollection
                // report the change to the view.
                ListSensorStatus[int.Parse(data.SensorNo) - 1] = data;
            }
        }

        /// <summary>
        /// Builds fresh rows from the device info on each cycle, posts each row to the UI thread,
        /// then posts a new CanForward check. It returns false on any read error or exception,
        /// which makes the monitoring loop reconnect.
        /// </summary>
        private async Task<bool> GetAndStoreSensorData()
        {
            try
            {

                var resultReg = await this.k6pmCommunicationService.ReadRegisterStatus(this.k6pm, this.cancelIdForCyclicReading, true);

                if (resultReg.IsAnyErrorOccured)
                {
                    this.currentDispatch?.BeginInvoke(() =>
                    {

                        this.UpdateSensorRegister();

                        this.ShowIconDisconnect(resultReg);
                    }, Array.Empty<object>());

                    return false;
                }

                // Indexed by SensorNo, and tells whether that sensor is present.
                var sRegSt = resultReg.Option;
                var dataList = new SensorSegmentDataList(this.k6pm.Id.ToString(), this.k6pm.DeviceInfoList);

                foreach (var data in dataList.DataList)
                {
                    // A cancellation request stops the cycle early; the rows already posted stay.
                    if (this.cancelTokenForMonitoring?.IsCancellationRequested == true)
                    {
                        break;
                    }

                    if (sRegSt[data.SensorNo] == true)
                    {
                        // 取得
                        var result = await this.k6pmCommunicationService.ReadSensorData(this.k6pm, data, this.cancelIdForCyclicReading, true);

                        if (result.IsAnyErrorOccured)
                        {
                            this.currentDispatch?.BeginInvoke(() =>
                            {
                                this.ShowIconDisconnect(result);
                            }, Array.Empty<object>());

                            return false;
                        }
                        data.IsValid = true;
                        // A present sensor whose communication status is not Normal loses its
                        // alarm-completed mark, so CanForward cannot be true until it is set
                        // again.
                        if ((data.ComStatus != K6pmConstants.ComStatus.Normal) && k6pm.ListSensorSettingAlarmCompleted != null && k6pm.ListSensorSettingAlarmCompleted.Contains(data.SensorNo))
                        {
                            // Removed on the UI thread, which reads and adds to the same list.
                            this.currentDispatch?.BeginInvoke(() => k6pm.ListSensorSettingAlarmCompleted.Remove(data.SensorNo), Array.Empty<object>());
                        }

                    }
                    else
                    {
                        // A sensor that is absent becomes an invalid row, and its completion mark
                        // is cleared.
                        data.IsValid = false;
                        if (k6pm.ListSensorSettingAlarmCompleted != null && k6pm.ListSensorSettingAlarmCompleted.Contains(data.SensorNo))
                        {
                            // Removed on the UI thread, which reads and adds to the same list.
                            this.currentDispatch?.BeginInvoke(() => k6pm.ListSensorSettingAlarmCompleted.Remove(data.SensorNo), Array.Empty<object>());
                        }

                    }
                    // Each pass of the loop has its own data variable, so each posted action
                    // writes its own row.
                    this.currentDispatch?.BeginInvoke(() =>
                    {
                        ListSensorStatus[int.Parse(data.SensorNo) - 1] = data;

                    }, Array.Empty<object>());
                }

                // Queued after the row replacements at the same priority, so it runs once they
                // have been applied.
                this.currentDispatch?.BeginInvoke(new Action(UpdateStateButtonComplete), Array.Empty<object>());

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The numbers are 1-based: sensor 2 sets index 1.
        /// </summary>
        private void UpdateSensorRegister()
        {
            foreach (var no in this.k6pm.ListSensorSettingBasicCompleted)
            {
                this.ListSensorStatus[no - 1].IsValid = true;
            }
        }

        /// <summary>
        /// The sensor number string is passed as the event sender.
        /// </summary>
        private void OnSettingClicked(string sensorNo)
        {
            k6pm.CurrentSensorNo = sensorNo;

            this.OnClickHyperLinkSetting?.Invoke(sensorNo, new EventArgs());
        }

        /// <summary>
        /// The image is cleared first, so a sensor without an image file shows nothing instead of
        /// the previous sensor's picture.
        /// </summary>
        private void OnSensorNoClicked(string sensorNo)
        {
            k6pm.CurrentSensorNo = sensorNo;

            CurrentImage = null;

            var folderPath = this.monitoringDeviceService.GetK6pmSensorFolderPath(this.k6pm, this.SensorInfo.NoInt);
            var imagePath = this.SensorInfo.GetSensorImagePath(folderPath);
            if (File.Exists(imagePath))
            {
                var imageSource = imagePath.GetBitmapImage();
                CurrentImage = imageSource;
            }
        }

        /*ISettingsPageViewModel Members*/
        public bool CanForward { get; set; }

        /// <summary>
        /// Read, write and default values do nothing on this page.
        /// </summary>
        public void OnReadClicked()
        {
        }

        public void OnWriteClicked()
        {
        }

        public void SetDefaultValues()
        {
        }

        public void UnloadPage()
        {
            // ページを離れるときの処理。動作中なら止める。

            this.cancelTokenForInitilizing?.Cancel();
            this.cancelTokenForMonitoring?.Cancel();

            // Cancels any pending Modbus request, then disconnects, with the ID the monitoring
            // loop connected with.
            this.modbusCommunicationService.Cancel(this.cancelIdForCyclicReading);
            this.modbusCommunicationService.Disconnect(this.k6pm.IpAddress, this.cancelIdForCyclicReading);
            this.isConnectedForCyclicReading = false;

            // Stops the MoveToMonitoringMode retries started under cancelID.
            this.k6pmCommunicationService.CancelRepetitionProcess(this.cancelID);

            // Disposed only after every cancel so no loop can still be waiting on a live token.
            // Cleared as well, so that leaving a later visit does not cancel a disposed source.
            this.cancelTokenForInitilizing?.Dispose();
            this.cancelTokenForMonitoring?.Dispose();
            this.cancelTokenForInitilizing = null;
            this.cancelTokenForMonitoring = null;
        }

        public void PostExecuteOnGoHome() { }
        public void PostExecuteOnBack() { }
        /// <summary>
        /// Always completes with true, so this page never blocks going forward.
        /// </summary>
        public Task<bool> PreExecuteOnProgress() { return Task.Run(() => { return true; }); }
        public void PostExecuteOnProgress() { }
    }
}
