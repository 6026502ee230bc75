/*
 * Drives a modal popup for one sensor of a K6pm device: it shows the sensor's stored optical image
 * over a thermal view and keeps refreshing cell temperatures from the device while open. Onloaded
 * loads the image and starts a background loop that connects over Modbus and reads the cell
 * temperature list about once a second. The loop posts each result to the UI thread through the
 * dispatcher captured at construction. The registration and close handlers both call CancelAll
 * first to stop that loop and drop the connection; registration then sends the sensor position and
 * calls Onloaded to restart. The image command crops a picked file and copies it into the sensor's
 * folder.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.ExtensionMethods;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using ScottPlot;
using System.Diagnostics.Metrics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class DetailSettingSensorViewModel : PopupViewModelBase
    {
        #region プロパティ
        public readonly IProjectService projectService;
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        private readonly IMonitoringDeviceService monitoringDeviceService;
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IModalPopupService modalPopupService;
        /// <summary>
        /// The device resolved in the constructor; every read, registration, disconnect and folder
        /// lookup goes through it.
        /// </summary>
        private readonly K6pm k6pm;
        private ThermalImageViewModel thermalImageViewModel;
        /// <summary>
        /// Created once per popup; used only for the position registration and for cancelling it in
        /// CancelAll.
        /// </summary>
        private Guid cancelID;

        /// <summary>
        /// Dispatcher of the constructing thread, used by the background read loop to post UI
        /// updates.
        /// </summary>
        private readonly Dispatcher currentDispatch;
        private CancellationTokenSource? cancelTokenForMonitoring;
        /// <summary>
        /// Replaced at the start of each ExecuteMonitoring run and shared by that run's connect and
        /// read and by CancelAll's cancel and disconnect.
        /// </summary>
        private Guid cancelIdForCyclicReading;
        /// <summary>
        /// Shared between the loop and CancelAll; false makes the loop reconnect on its next pass.
        /// </summary>
        private bool isConnectedForCyclicReading = false;

        /// <summary>
        /// Evaluated on every access, so it follows whatever the device's CurrentSensorInfo is at
        /// that moment.
        /// </summary>
        public SensorInfo SensorInfo => k6pm.CurrentSensorInfo;
        public string PopupTitle => SensorInfo.Title;
        private ImageSource? currentOptImage = null;
        public ImageSource? CurrentOptImage
        {
            get { return currentOptImage; }
            set { currentOptImage = value; RaisePropertyChanged(); }
        }

        private bool isEnableRegistration = false;
        public bool IsEnableRegistration
        {
            get { return isEnableRegistration; }
            set { isEnableRegistration = value; RaisePropertyChanged(); }
        }
        public ThermalImageViewModel ThermalImageViewModel { get => thermalImageViewModel; set { thermalImageViewModel = value; RaisePropertyChanged(); } }
        #endregion

        #region コマンド
        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand
        {
            // Close is allowed only while canBack is true; ChangeButtonsState and the timer in
            // Onloaded change it and call InvalidateCommand so the button re-queries it.
            get => closeCommand ?? (closeCommand = new DelegateCommand(() => OnCloseClicked(), () => canBack));
        }

        private DelegateCommand settingImageCommand;
        public DelegateCommand SettingImageCommand
        {
            get => settingImageCommand ?? (settingImageCommand = new DelegateCommand(() => OnSettingImageClicked(), () => true));
        }
        private DelegateCommand locationRegistrationClickCommand;
        public DelegateCommand LocationRegistrationClickCommand
        {
            get => locationRegistrationClickCommand ?? (locationRegistrationClickCommand = new DelegateCommand(() => OnLocationRegistrationClicked(), () => true));
        }
        #endregion

        #region 変数
        /// <summary>
        /// Starts true, but Onloaded clears it, so closing stays blocked until a read succeeds or
        /// two seconds pass.
        /// </summary>
        private bool canBack = true;
        #endregion

        internal DetailSettingSensorViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            ThermalImageViewModel = new ThermalImageViewModel(serviceContainer, machineAndDeviceId, false);
            projectService = serviceContainer.GetItem<IProjectService>();
            k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            // A missing id and a device that is not a K6pm both end in the exception below, after
            // ThermalImageViewModel has already been created.
            var tgt = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6pm;
            if (tgt == null)
            {
                throw new ArgumentNullException();
            }
            k6pm = tgt;

            // Captured here because ExecuteMonitoring runs on the thread pool, where
            // Dispatcher.CurrentDispatcher would give that thread's own dispatcher instead.
            currentDispatch = Dispatcher.CurrentDispatcher;
            cancelID = Guid.NewGuid();
        }
        /// <summary>
        /// Runs when the view loads and again after each position registration; each call reloads
        /// the image and starts a fresh monitoring loop with a new token source.
        /// </summary>
        public void Onloaded()
        {
            // Both buttons stay disabled until the first successful read enables them in
            // GetAndStoreSensorData.
            ChangeButtonsState(false);
            Dispatcher.CurrentDispatcher.BeginInvoke(async () =>
            {
                // 画像を反映させるために、２秒後に閉じる操作を許可する
                await Task.Delay(2000);
                canBack = true;
                CloseCommand.InvalidateCommand();
            });
            Initialize();
            try
            {
                cancelTokenForMonitoring = new CancellationTokenSource();
                // ExecuteMonitoring is async void, so Task.Run only starts it; the token prevents
                // the start if the source is already cancelled, and after that the loop checks the
                // field itself.
                Task.Run(ExecuteMonitoring, cancelTokenForMonitoring.Token);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets registration and close enablement together; InvalidateCommand makes the Close
        /// button re-query canBack.
        /// </summary>
        private void ChangeButtonsState(bool isEnabled)
        {
            IsEnableRegistration = isEnabled;
            canBack = isEnabled;
            CloseCommand.InvalidateCommand();
        }
        /// <summary>
        /// Clears both image slots first so a sensor without a saved file shows no image, then
        /// loads the file if it exists; the popup and the thermal view then share one bitmap.
        /// </summary>
        private void Initialize()
        {
            ThermalImageViewModel.Initialize();
            ThermalImageViewModel.CurrentOptImagePath = string.Empty;
            ThermalImageViewModel.CurrentOptImage = null;
            CurrentOptImage = null;

            var folderPath = monitoringDeviceService.GetK6pmSensorFolderPath(k6pm, SensorInfo.NoInt);
            var filePath = SensorInfo.GetSensorImagePath(folderPath);
            if (File.Exists(filePath) == true)
            {
                ThermalImageViewModel.CurrentOptImagePath = filePath;
                ThermalImageViewModel.CurrentOptImage = ImageHelper.GetBitmapImage(filePath);
                CurrentOptImage = ThermalImageViewModel.CurrentOptImage;
            }
        }
        /// <summary>
        /// Runs until the token is cancelled; a failed connect or read only clears the flag, so the
        /// next pass reconnects, a second after a failed connect.
        /// </summary>
        private async void ExecuteMonitoring()
        {
            isConnectedForCyclicReading = false;
            cancelIdForCyclicReading = Guid.NewGuid();
            // The token source is read from the field on every pass; while connected each pass
            // takes at least one second because of the delay in GetAndStoreSensorData.
            while (cancelTokenForMonitoring?.IsCancellationRequested == false)
            {
                if (!isConnectedForCyclicReading)
                {
                    isConnectedForCyclicReading = await modbusCommunicationService.ConnectAsync(k6pm.IpAddress, cancelIdForCyclicReading);
                    if (!isConnectedForCyclicReading)
                    {
                        await Task.Delay(1000);
                    }
                }
                if (isConnectedForCyclicReading)
                {
                    isConnectedForCyclicReading = await GetAndStoreSensorData();
                }
            }
        }
        /// <summary>
        /// Returns whether the connection is still usable. An error or cancel result disables
        /// thermal operations and registration on the UI thread; success posts the heat values and
        /// enables the buttons.
        /// </summary>
        private async Task<bool> GetAndStoreSensorData()
        {
            try
            {
                var result = await k6pmCommunicationService.ReadCellTempListKeepingConnection(k6pm, cancelIdForCyclicReading);
                if (result.IsAnyErrorOccured || result.IsCanceled)
                {
                    currentDispatch?.BeginInvoke(() =>
                    {
                        ThermalImageViewModel.IsOperationEnabled = false;
                        IsEnableRegistration = false;
                    });
                    return false;
                }

                currentDispatch?.BeginInvoke(() =>
                {
                    var cellTempList = result.Option;
                    // When no list came back or Result is false, the previous heat values stay,
                    // but the buttons are still enabled below.
                    if (cellTempList != null && cellTempList.Result == true)
                    {
                        var values = cellTempList.GetCellTempValues();
                        ThermalImageViewModel.SetHeatValues(values);
                    }
                    ChangeButtonsState(true);
                });
                //表示を更新するために１秒キューブを表示しておく
                await Task.Delay(1000);
                return true;
            }
            catch (Exception)
            {
                // Any exception counts as a lost connection, so the loop reconnects on its next
                // pass.
                return false;
            }
        }

        /// <summary>
        /// Picks an image file, lets the user crop it against the current thermal image, then
        /// stores the crop in the sensor folder and shows it.
        /// </summary>
        private void OnSettingImageClicked()
        {
            try
            {
                var filePath = CommonDialog.OpenFileDialog("Select Image File", "Image File(*.bmp,*.jpg,*.png)|*.bmp;*.jpg;*.png|Bitmap(*.bmp)|*.bmp|Jpeg(*.jpg)|*.jpg|PNG(*.png)|*.png");
                if (!string.IsNullOrEmpty(filePath))
                {
                    SettingThermalImageView settingThermalImageView = null;
                    if (string.IsNullOrEmpty(ThermalImageViewModel.CurrentOptImagePath))
                    {
                        settingThermalImageView = new SettingThermalImageView(filePath, string.Empty, ThermalImageViewModel.CurrentThImage);
                    }
                    else
                    {
                        var cutoutFilePath = string.Empty;
                        // The previous crop is passed to the dialog only when the file picked is
                        // the one already stored; any other file starts with no cutout.
                        if (filePath.Equals(ThermalImageViewModel.CurrentOptImagePath))
                        {
                            cutoutFilePath = ThermalImageViewModel.CurrentOptImagePath;
                        }
                        settingThermalImageView = new SettingThermalImageView(filePath, cutoutFilePath, ThermalImageViewModel.CurrentThImage);
                    }

                    settingThermalImageView.Owner = System.Windows.Application.Current.MainWindow;
                    settingThermalImageView.ShowDialog();
                    // A null cutout means the dialog produced nothing, so the stored image, path
                    // and file name stay as they were.
                    if (settingThermalImageView.CutoutOpticalImage != null)
                    {
                        var copyFileName = new FileInfo(settingThermalImageView.CutoutOpticalImagePath).Name;
                        var copyTargetFolderPath = monitoringDeviceService.GetK6pmSensorFolderPath(k6pm, SensorInfo.NoInt);
                        if (!Directory.Exists(copyTargetFolderPath))
                        {
                            Directory.CreateDirectory(copyTargetFolderPath);
                        }
                        var copyTargetFilePath = Path.Combine(copyTargetFolderPath, copyFileName);
                        // If the crop already sits at its target path, both the copy and the
                        // delete are skipped.
                        if (settingThermalImageView.CutoutOpticalImagePath != copyTargetFilePath)
                        {
                            File.Copy(settingThermalImageView.CutoutOpticalImagePath, copyTargetFilePath, true);
                            //コピーが完了したらCutout画像は削除
                            // With nothing changed the dialog hands back the picked photo itself,
                            // which is the user's file and stays.
                            if (settingThermalImageView.CutoutOpticalImagePath != filePath)
                            {
                                File.Delete(settingThermalImageView.CutoutOpticalImagePath);
                            }
                        }

                        ThermalImageViewModel.CurrentOptImagePath = copyTargetFilePath;
                        // Only the file name is kept in SensorInfo, not the folder.
                        SensorInfo.ImageFileName = Path.GetFileName(copyTargetFilePath);
                        CurrentOptImage = settingThermalImageView.CutoutOpticalImage;
                        ThermalImageViewModel.CurrentOptImage = settingThermalImageView.CutoutOpticalImage;
                    }

                    // Forces a full collection and runs pending finalizers, so objects left by the
                    // closed dialog are released before the handler returns.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }
            catch (Exception)
            {
                // An exception at any step ends the handler; the path, file name and images are
                // updated only after the copy has succeeded.
                return;
            }
        }

        /// <summary>
        /// Stops monitoring and drops the cyclic connection, waits one second, then registers the
        /// position using cancelID.
        /// </summary>
        private async void OnLocationRegistrationClicked()
        {
            try
            {
                ChangeButtonsState(false);
                CancelAll();

                await Task.Delay(1000);
                var results = await k6pmCommunicationService.RegisterSensorPosition(k6pm.IpAddress, k6pm.CurrentSensorNoInt, cancelID);
                // A cancelled registration shows no error popup.
                if (results.IsAnyErrorOccured && !results.IsCanceled)
                {
                    modalPopupService.ShowModalPopup(this, new CommunicationErrorViewModel(results));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ObjectDisposedException)
            {
                // キャンセルが働いた時点で終了する必要があるので何もしない
            }
            catch (Exception)
            {
            }
            finally
            {
                // The buttons are re-enabled here, but the Onloaded call below disables them again
                // until the restarted loop reads successfully; that call runs after every outcome,
                // since all exceptions are caught.
                ChangeButtonsState(true);
            }
            // 場所登録処理が終わったら、ファイルを再度読み込みして表示する
            Onloaded();
        }
        /// <summary>
        /// Stops monitoring before asking to close, so neither the read loop nor its connection
        /// outlives the popup.
        /// </summary>
        private void OnCloseClicked()
        {

            try
            {
                ChangeButtonsState(false);
                CancelAll();
                RaiseCloseRequest();
            }
            catch (OperationCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (Exception) { }
            finally
            {
                ChangeButtonsState(true);
            }
        }
        /// <summary>
        /// An exception ends the remaining steps but is swallowed, so closing and registration
        /// always go on.
        /// </summary>
        private void CancelAll()
        {

            try
            {
                // Cancelling the token before disconnecting lets the loop see the stop at its next
                // check instead of reconnecting.
                cancelTokenForMonitoring?.Cancel();
                modbusCommunicationService.Cancel(cancelIdForCyclicReading);
                modbusCommunicationService.Disconnect(k6pm.IpAddress, cancelIdForCyclicReading);
                isConnectedForCyclicReading = false;
                k6pmCommunicationService.CancelRepetitionProcess(cancelID);
                // Disposed last; Onloaded creates a new source before the next run.
                cancelTokenForMonitoring?.Dispose();
            }
            catch (OperationCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (Exception) { }
        }
    }
}
