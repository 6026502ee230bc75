/*
 * Drives the alarm detail page for the current sensor of one K6pm device. It holds two child view
 * models in Children, a thermal image and threshold alarm settings, and on Initialize it loads the
 * sensor's stored image and starts a background loop. That loop keeps a Modbus connection open and
 * repeatedly reads segment and cell temperatures. Each result is posted to the dispatcher captured
 * in the constructor. UnloadPage stops the loop, cancels the session and disconnects, so it should
 * follow every Initialize. The shell's Read, Write and navigation hooks do nothing here.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.ExtensionMethods;
using DDTool.UI.Settings.BasicSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DDTool.UI.Settings.AlarmSettings
{
    internal class DetailSensorAlarmSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        #region Properties
        /// <summary>
        /// Always true: the page set passes it to the shell's Write button.
        /// </summary>
        internal bool CanWrite = true;

        public bool CanForward { get; set; } = true;

        public readonly IProjectService projectService;
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly K6pm k6pm;
        private DispatcherTimer timerMonitorCellTemp;
        /// <summary>
        /// Dispatcher of the constructing thread; the loop runs on the thread pool, so every bound
        /// property is set through it.
        /// </summary>
        private Dispatcher currentDispatch;
        private ThermalImageViewModel thermalImageViewModel;
        private ThresholdAlarmSettingsViewModel thresholdAlarmSettingsViewModel;
        /// <summary>
        /// Regenerated on each Initialize and used only by UnloadPage to stop repetition
        /// processing.
        /// </summary>
        private Guid cancelID;

        public SensorInfo SensorInfo
        {
            // Read through to the device on every access, so it follows whichever sensor the
            // device currently marks as current; no change notification is raised here.
            get { return k6pm.CurrentSensorInfo; }
        }

        public string TempUnitStr
        {
            get
            {
                return k6pm.CurrentTemperatureUnit.GetEnumDisplayAttributeValue();
            }
        }

        private CancellationTokenSource cancelTokenForMonitoring;
        /// <summary>
        /// Identifies the Modbus session; the same id is used to connect, read, cancel and
        /// disconnect.
        /// </summary>
        private Guid cancelIdForCyclicReading;
        private bool isConnectedForCyclicReading;
        private int selectedTabItemIndex;
        public int SelectedTabItemIndex
        {
            get { return selectedTabItemIndex; }
            set
            {
                // Opening tab 1 records this sensor's number in the device's completed list, at
                // most once and only when that list exists. It runs before SetProperty, so it
                // records even when the index is unchanged.
                if (value == 1)
                {
                    if (k6pm.ListSensorSettingAlarmCompleted != null)
                    {
                        if (!k6pm.ListSensorSettingAlarmCompleted.Contains(this.SensorInfo.No))
                        {
                            k6pm.ListSensorSettingAlarmCompleted.Add(this.SensorInfo.No);
                        }
                    }
                }
                SetProperty(ref selectedTabItemIndex, value);
            }
        }

        private string internalCurTemp = string.Empty;
        public string InternalCurTemp
        {
            get
            {
                return internalCurTemp;
            }
            set
            {
                SetProperty(ref internalCurTemp, value);
            }
        }
        private string internalMaxTemp = string.Empty;
        public string InternalMaxTemp
        {
            get
            {
                return internalMaxTemp;
            }
            set
            {
                SetProperty(ref internalMaxTemp, value);
            }
        }

        private List<SegmentData> listSegments;
        public List<SegmentData> ListSegments
        {
            get
            {
                return listSegments;
            }
            set
            {
                // The list is replaced as a whole and the notification is raised unconditionally,
                // so bindings refresh on every monitoring cycle.
                listSegments = value;
                RaisePropertyChanged(nameof(ListSegments));
            }
        }

        private ObservableCollection<object> children = new ObservableCollection<object>();
        public ObservableCollection<object> Children
        {
            get { return children; }
            set
            {
                this.children = value;
                RaisePropertyChanged(nameof(Children));
            }
        }

        private bool isPeriodicTemperatureReadingFailure;
        public bool IsPeriodicTemperatureReadingFailure
        {
            get
            {
                return this.isPeriodicTemperatureReadingFailure;
            }
            set
            {
                SetProperty(ref this.isPeriodicTemperatureReadingFailure, value);
            }
        }


        #endregion Properties

        #region Operators
        /// <summary>
        /// Throws ArgumentNullException when the id matches no entry, or when its device is not a
        /// K6pm. It must be constructed on the UI thread, because that thread's dispatcher is the
        /// one captured.
        /// </summary>
        internal DetailSensorAlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            this.k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            var _device = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;
            if (_device == null) throw new ArgumentNullException();
            if (_device is not K6pm _k6pm) throw new ArgumentNullException();
            this.k6pm = _k6pm;

            this.Children?.Clear();
            this.thermalImageViewModel = new ThermalImageViewModel(serviceContainer, machineAndDeviceId, true);
            this.thresholdAlarmSettingsViewModel = new ThresholdAlarmSettingsViewModel(serviceContainer, machineAndDeviceId);
            this.Children?.Add(thermalImageViewModel);
            this.Children?.Add(thresholdAlarmSettingsViewModel);

            this.currentDispatch = Dispatcher.CurrentDispatcher;
        }

        internal void Initialize()
        {
            // Resets to tab 0, which marks nothing as completed.
            this.SelectedTabItemIndex = 0;
            this.cancelID = Guid.NewGuid();
            this.thermalImageViewModel.Initialize();
            // The previous image is cleared first, so a sensor without an image file shows none
            // rather than a stale one.
            this.thermalImageViewModel.CurrentOptImage = null;
            this.thermalImageViewModel.CurrentOptImagePath = string.Empty;
            string CurrentSensorFolderPath = monitoringDeviceService.GetK6pmSensorFolderPath(this.k6pm, this.SensorInfo.NoInt);
            string CurrentSensorImagePath = this.SensorInfo.GetSensorImagePath(CurrentSensorFolderPath);
            if (File.Exists(CurrentSensorImagePath))
            {
                this.thermalImageViewModel.CurrentOptImagePath = CurrentSensorImagePath;
                this.thermalImageViewModel.CurrentOptImage = ImageHelper.GetBitmapImage(CurrentSensorImagePath);
            }

            try
            {
                this.cancelTokenForMonitoring = new CancellationTokenSource();
                // ExecuteMonitoring is async void and runs as an Action, so this task ends at its
                // first await. The token only prevents a start when it is already cancelled; the
                // loop itself stops by polling the token.
                Task.Run(ExecuteMonitoring, cancelTokenForMonitoring.Token);
            }
            catch (Exception ex)
            {
            }
        }

        private async void ExecuteMonitoring()
        {
            isConnectedForCyclicReading = false;
            this.cancelIdForCyclicReading = Guid.NewGuid();
            // If the token source is null, the comparison is false and the loop ends. A failed
            // connect or read leaves the flag false, so the next pass reconnects.
            while (this.cancelTokenForMonitoring?.IsCancellationRequested == false)
            {
                if (!this.isConnectedForCyclicReading)
                {
                    this.isConnectedForCyclicReading = await this.modbusCommunicationService.ConnectAsync(this.k6pm.IpAddress, this.cancelIdForCyclicReading);
                }
                if (this.isConnectedForCyclicReading)
                {
                    this.isConnectedForCyclicReading = await GetAndStoreSensorData();
                }
            }
        }

        /// <summary>
        /// Returns true when both reads report no error, and false on any reported error or
        /// exception. A false result makes ExecuteMonitoring reconnect. UI updates are queued with
        /// BeginInvoke, so they may apply after this method has returned.
        /// </summary>
        private async Task<bool> GetAndStoreSensorData()
        {
            try
            {
                var result = await this.k6pmCommunicationService.ReadCurrentSensorSegmentTempKeepingConnection(this.k6pm, this.cancelIdForCyclicReading);
                if (result.IsAnyErrorOccured)
                {
                    this.currentDispatch?.BeginInvoke(new Func<bool>(() => { return this.IsPeriodicTemperatureReadingFailure = true; }));
                    return false;
                }
                // Segment values are posted before the cell read, so they update even when that
                // read then fails.
                this.currentDispatch?.BeginInvoke(new Action(() => { RefreshSegmentTemp(result.Option); }));
                var cellListResult = await this.k6pmCommunicationService.ReadCellTempListKeepingConnection(this.k6pm, this.cancelIdForCyclicReading);
                if (cellListResult.IsAnyErrorOccured)
                {
                    this.currentDispatch?.BeginInvoke(new Action(() =>
                    {
                        IsPeriodicTemperatureReadingFailure = true;
                        // A failed cell read also disables thermal image operations. Nothing shown
                        // here turns them back on.
                        this.thermalImageViewModel.IsOperationEnabled = false;
                    }));
                    return false;
                }
                var cellList = cellListResult.Option;
                if (cellList != null && cellList.Result)
                {
                    this.currentDispatch?.BeginInvoke(new Action(() =>
                    {
                        short[] tempValues = cellList.GetCellTempValues();
                        this.thermalImageViewModel.SetHeatValues(tempValues);
                        this.IsPeriodicTemperatureReadingFailure = false;
                    }));
                    // The one-second pause happens only after a valid cell list. Any other
                    // successful cycle starts the next read at once.
                    await Task.Delay(1000);
                }
                // Clears the failure flag whenever both reads succeed, even when the cell list was
                // null or its Result was false.
                this.currentDispatch?.BeginInvoke(new Func<bool>(() => { return this.IsPeriodicTemperatureReadingFailure = false; }));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread. SegCurTemp and SegMaxTemp must each hold at least
        /// SegmentCount entries.
        /// </summary>
        private void RefreshSegmentTemp(SegmentTemp segmentTemp)
        {
            var segCurTemp = new List<SegmentData>();

            for (var i = 0; i < SegmentTemp.SegmentCount; i++)
            {
                // Labels are the zero-padded index, for example i = 3 gives "03".
                var segment = new SegmentData((i).ToString("D2"), segmentTemp.SegCurTemp[i], segmentTemp.SegMaxTemp[i]);
                segCurTemp.Add(segment);
            }

            ListSegments = segCurTemp;
            // Internal temperatures arrive in tenths of a degree, for example 253 becomes "25.3".
            InternalCurTemp = (segmentTemp.InternalCurTemp / 10.0).ToString("0.0");
            InternalMaxTemp = (segmentTemp.InternalMaxTemp / 10.0).ToString("0.0");
            this.thresholdAlarmSettingsViewModel.RefreshSegTemp(segmentTemp);
        }

        internal void UnloadPage()
        {
            try
            {
                // The token is cancelled first so the loop stops issuing reads. The session is
                // then cancelled by id to abort any pending operation, and disconnected after
                // that.
                this.cancelTokenForMonitoring?.Cancel();
                this.modbusCommunicationService.Cancel(this.cancelIdForCyclicReading);
                this.modbusCommunicationService.Disconnect(this.k6pm.IpAddress, this.cancelIdForCyclicReading);
                this.isConnectedForCyclicReading = false;
                this.k6pmCommunicationService.CancelRepetitionProcess(this.cancelID);
                // The disposed source stays in the field; the next Initialize replaces it. Any
                // exception in this sequence is swallowed, so later steps are skipped after a
                // failure.
                this.cancelTokenForMonitoring?.Dispose();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The page has no defaults; its threshold tab reads and writes with buttons of its own.
        /// </summary>
        public void SetDefaultValues()
        {
        }

        public void OnReadClicked()
        {
        }

        public void OnWriteClicked()
        {
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        /// <summary>
        /// Always completes with true, so this page never blocks a progress step.
        /// </summary>
        public Task<bool> PreExecuteOnProgress()
        {
            return Task.Run(() =>
            {
                return true;
            });
        }

        public void PostExecuteOnProgress()
        {
        }

        #endregion Operators

    }
}
