/*
 * Backs the logging screen. It keeps the list of machine and device pairs that can be logged and
 * tracks the selected pair in one typed field per model (K7DD, K7TM, K7GE, K6CM, K6PM) together
 * with deviceModel. From the selected device and the project's LoggingInfo it builds collections
 * of feature, sensor and status items, and it sends at most two features and two statuses to
 * LoggingChartViewModel. Control arrives through the constructor, the selection setter, the
 * command handlers and the logging service's data-updated event. Each chart rebuild holds
 * lockObjectForChartUpdating while the service's CanContinue flag for the device is false, and
 * sets the flag back to true afterwards.
 */
using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.FeaturesPicking;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.FeaturesPicking;
using DDTool.UI.Logging.Chart;
using DDTool.UI.Logging.ModalPopup;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// ロギング現在値の表示を行うViewModelのクラス
    /// </summary>
    internal class LoggingViewModel : PropertyChangeNotifier
    {
        #region field
        /// <summary>
        /// キャンセルトークン
        /// </summary>
        private readonly Guid communicationCancelId = Guid.NewGuid();

        /// <summary>
        /// メモリ使用量スロー判定用lock
        /// </summary>
        private readonly object lockObjectForMemoryUsage = new();

        /// <summary>
        /// グラフ表示更新用lock
        /// </summary>
        private readonly object lockObjectForChartUpdating = new();

        /// <summary>
        /// ポップアップウィンドウ表示に使用するService
        /// </summary>
        private readonly IModalPopupService modalPopupService;

        /// <summary>
        /// プロジェクト情報を操作するServerice
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// ロギング操作に使用するService
        /// </summary>
        private readonly ILoggingService loggingService;

        /// <summary>
        /// データファイルを操作するService
        /// </summary>
        private readonly IDataFileService dataFileService;
        #endregion

        /// <summary>
        /// メモリ使用量の例外が発生しているかどうか
        /// </summary>
        private bool isMemoryException;

        /// <summary>
        /// プロジェクトで設定してあるロギング情報
        /// </summary>
        private LoggingInfo loggingInfo;

        /// <summary>
        /// プロジェクトで設定してある特徴量抽出設定情報
        /// </summary>
        private FeaturesPickingInfo featuresPickingInfo;

        /// <summary>
        /// ロギング対象の機械情報
        /// </summary>
        private Machine targetMachine;

        /// <summary>
        /// ロギング対象のデバイス情報
        /// </summary>
        private IMonitoringDevice targetMonitoringDevice;

        /// <summary>
        /// ロギング対象がK7DDだった場合のK7DD情報
        /// </summary>
        private K7dd? targetK7dd;

        /// <summary>
        /// ロギング対象がK7TMだった場合のK7TM情報
        /// </summary>
        private K7tm? targetK7tm;

        /// <summary>
        /// ロギング対象がK7GEだった場合のK7GE情報
        /// </summary>
        private K7ge? targetK7ge;

        /// <summary>
        /// ロギング対象がK6CMだった場合のK6CM情報
        /// </summary>
        private K6cm? targetK6cm;

        /// <summary>
        /// ロギング対象がK6PMだった場合のK6PM情報
        /// </summary>
        private K6pm? targetK6pm;

        /// <summary>
        /// UIスレッドで動作させているDispacher
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher currentDispatcher;

        /// <summary>
        /// 特徴量抽出設定画面のViewModel
        /// </summary>
        private FeaturesPickingViewModel? featuresPickingViewModel;

        /// <summary>
        /// ロギング対象Deviceのモデル情報 [K6CM, K6PM, K7DD, K7GE, K7TM]
        /// </summary>
        private Models deviceModel;

        #region ClickTargetLogging
        /// <summary>
        /// 特徴量抽出項目選びを行うコマンド
        /// </summary>
        private DelegateCommand allFeaturesClickedCommand;
        /// <summary>
        /// 特徴量抽出結果から選びを行うコマンド
        /// </summary>
        private DelegateCommand featuresAnalysisResultsClickedCommand;
        /// <summary>
        /// アラーム設定をロギングする設定を行うコマンド
        /// </summary>
        private DelegateCommand alarmSettingsClickedCommand;
        #endregion

        #region controller
        /// <summary>
        /// ロギング開始を行うコマンド
        /// </summary>
        private DelegateCommand startLoggingClickedCommand;
        /// <summary>
        /// ロギング終了を行うコマンド
        /// </summary>
        private DelegateCommand stopLoggingClickedCommand;
        /// <summary>
        /// 選択されているロギング対象機械Indexを保持する
        /// </summary>
        private int selectedLoggingTargetMachineIndex;
        /// <summary>
        /// ロギングディレクトリを開くを行うコマンド
        /// </summary>
        private DelegateCommand openLoggingFileLocationClickedCommand;
        /// <summary>
        /// ロギングの目玉を押下時のコマンド
        /// </summary>
        private DelegateCommand eyeExpanderClickedCommand;

        /// <summary>
        /// K6CM表示用
        /// </summary>
        public K6cmModels K6cmModel { get; private set; }

        /// <summary>
        /// ロギング対象Deviceのモデル情報
        /// </summary>
        public Models DeviceModel
        {
            get => this.deviceModel;
            // ChangeLoggingTargetSources assigns through this setter, so the view is notified of
            // the model change. The constructor writes the backing field directly and raises no
            // notification.
            set => this.SetProperty(ref this.deviceModel, value);
        }

        /// <summary>
        /// Title表示用
        /// </summary>
        public string TargetName => this.targetMachine.Name;

        /// <summary>
        /// Title表示用
        /// </summary>
        public string TargetMonitoringDeviceName => this.targetMonitoringDevice.ModelName;

        /// <summary>
        /// ロギング中かどうか
        /// </summary>
        public bool IsLogging => this.loggingService.IsProcessing;

        /// <summary>
        /// 「ログファイルを保存した場所を開く」を１度も選択
        /// </summary>
        public bool CanOpenLoggingDataFileLocation => !this.IsLogging && this.loggingService.LoggingDataLocationExisted(this.targetMonitoringDevice);

        /// <summary>
        /// 特徴量抽出項目選びを行うコマンド
        /// </summary>
        public DelegateCommand AllFeaturesClickedCommand => this.allFeaturesClickedCommand ??= new(() => this.OnAllFeaturesClicked(), () => !this.IsLogging);

        /// <summary>
        /// 特徴量抽出結果から選びを行うコマンド
        /// </summary>
        public DelegateCommand FeaturesAnalysisResultsClickedCommand => this.featuresAnalysisResultsClickedCommand ??= new(() => this.OnFeaturesAnalysisResultsClicked(), () => (!this.IsLogging) && this.targetMachine.AbnormalConditions.Items.Any(i => i.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted));

        /// <summary>
        /// アラーム設定をロギングする設定を行うコマンド
        /// </summary>
        public DelegateCommand AlarmSettingsClickedCommand => this.alarmSettingsClickedCommand ??= new(() => this.OnAlarmSettingsClicked(), () => (!this.IsLogging) && (this.targetK7dd?.IsAlarmSettingsCompleted ?? false));

        /// <summary>
        /// 選択されているロギングIntervalを保持する（K7DD用）
        /// </summary>
        public K7ddLoggingIntervals SelectedLoggingIntervalK7dd
        {
            // When the selected device is not a K7DD, the typed field is null and the getter
            // returns the enum's default value.
            get => this.targetK7dd?.LoggingInterval ?? default;
            set
            {
                // The value is dropped without a notification when the selected device is not a
                // K7DD, so a binding cannot write an interval into a device of another model.
                if (this.targetK7dd is null)
                {
                    return;
                }

                this.targetK7dd.LoggingInterval = value;
                // The new interval is stored before this check, so the precaution popup only
                // informs the user and does not undo the choice. Of the five interval setters,
                // only the K7DD and K6CM setters ask the service about a precaution.
                if (this.loggingService.NeedLoggingIntervalPrecaution(this.targetK7dd.LoggingInterval))
                {
                    this.modalPopupService.ShowModalPopup(this, new LoggingIntervalPrecautionViewModel());
                }

                // The notification is raised after any precaution popup, so the view shows the
                // stored interval.
                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7dd));
            }
        }

        /// <summary>
        /// 選択されているロギングIntervalを保持する（K7GE用）
        /// </summary>
        public K7geLoggingIntervals SelectedLoggingIntervalK7ge
        {
            // Works like the K7DD property but never shows a precaution popup. It returns the enum
            // default when no K7GE is selected.
            get => this.targetK7ge?.LoggingInterval ?? default;
            set
            {
                if (this.targetK7ge is null)
                {
                    return;
                }

                this.targetK7ge.LoggingInterval = value;
                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7ge));
            }
        }

        /// <summary>
        /// 選択されているロギングIntervalを保持する（K7TM用）
        /// </summary>
        public K7tmLoggingIntervals SelectedLoggingIntervalK7tm
        {
            // Same pattern as the K7GE property, reading and writing the K7TM target. It returns
            // the default value and ignores writes when the selected device is not a K7TM.
            get => this.targetK7tm?.LoggingInterval ?? default;
            set
            {
                if (this.targetK7tm is null)
                {
                    return;
                }

                this.targetK7tm.LoggingInterval = value;
                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7tm));
            }
        }

        /// <summary>
        /// 選択されているロギングIntervalを保持する（K6CM用）
        /// </summary>
        public K6cmLoggingIntervals SelectedLoggingIntervalK6cm
        {
            get => this.targetK6cm?.LoggingInterval ?? default;
            set
            {
                if (this.targetK6cm is null)
                {
                    return;
                }

                this.targetK6cm.LoggingInterval = value;
                // Like the K7DD setter, this stores the K6CM interval first and then may show the
                // precaution popup returned by the service's check.
                if (this.loggingService.NeedLoggingIntervalPrecaution(this.targetK6cm.LoggingInterval))
                {
                    this.modalPopupService.ShowModalPopup(this, new LoggingIntervalPrecautionViewModel());
                }

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK6cm));
            }
        }

        /// <summary>
        /// 選択されているロギングIntervalを保持する（K6PM用）
        /// </summary>
        public K6pmLoggingIntervals SelectedLoggingIntervalK6pm
        {
            // Same pattern without a precaution check. Writes are ignored unless the selected
            // device is a K6PM.
            get => this.targetK6pm?.LoggingInterval ?? default;
            set
            {
                if (this.targetK6pm is null)
                {
                    return;
                }

                this.targetK6pm.LoggingInterval = value;
                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK6pm));
            }
        }

        /// <summary>
        /// ロギング開始を行うコマンド
        /// </summary>
        public DelegateCommand StartLoggingClickedCommand => this.startLoggingClickedCommand ??= new(() => this.OnStartLoggingClicked(), () => this.CanStartLogging());

        /// <summary>
        /// ロギング終了を行うコマンド
        /// </summary>
        public DelegateCommand StopLoggingClickedCommand => this.stopLoggingClickedCommand ??= new(() => this.OnStopLoggingClicked(), () => this.IsLogging);

        /// <summary>
        /// 選択されているロギング対象機械Indexを保持する
        /// </summary>
        public int SelectedLoggingTargetMachineIndex
        {
            get => this.selectedLoggingTargetMachineIndex;
            set
            {
                try
                {
                    // The index is stored first because ChangeLoggingTargetSources reads it to
                    // pick the new machine and device pair from the service.
                    this.selectedLoggingTargetMachineIndex = value;

                    // A plain lock waits for a chart redraw that is in progress. UpdateChartUI
                    // uses TryEnter and gives up instead, so a selection change always gets its
                    // rebuild, while data updates that arrive during the rebuild are skipped.
                    lock (this.lockObjectForChartUpdating)
                    {
                        this.ChangeLoggingTargetSources();

                        // この中で動作
                        this.loggingService.CanContinue = (this.targetMonitoringDevice, false);

                        // Rebuilds the item collections and the chart for the new device while
                        // CanContinue is false for that device. The finally block below sets the
                        // flag back to true, even when this call throws.
                        this.PrepareLoggingTargetItems(); // この中で再度グラフ更新が行われる
                    }

                    // These notifications are raised after the lock is released. TargetName,
                    // TargetMonitoringDeviceName and DateTimeRangeText are computed from the
                    // fields that ChangeLoggingTargetSources has just replaced.
                    this.RaisePropertyChanged(nameof(this.SelectedLoggingTargetMachineIndex));
                    this.RaisePropertyChanged(nameof(this.TargetName));
                    this.RaisePropertyChanged(nameof(this.DateTimeRangeText));
                    this.RaisePropertyChanged(nameof(this.K6cmModel));
                    this.RaisePropertyChanged(nameof(this.TargetMonitoringDeviceName));
                }
                catch (Exception)
                {
                    // Any exception in the switch is swallowed. The new index stays stored and the
                    // notifications above are skipped, so the view can show the old target until
                    // something else raises a change.
                    return;
                }
                finally
                {
                    // This uses targetMonitoringDevice as it is now. That is the new device if
                    // ChangeLoggingTargetSources got past its assignments, and the previous device
                    // otherwise.
                    this.loggingService.CanContinue = (this.targetMonitoringDevice, true);
                }
            }
        }

        /// <summary>
        /// ロギングディレクトリを開くを行うコマンド
        /// </summary>
        public DelegateCommand OpenLoggingFileLocationClickedCommand => this.openLoggingFileLocationClickedCommand ??= new(() => this.OnOpenLoggingFileLocationClicked(), () => this.CanOpenLoggingDataFileLocation);
        #endregion

        #region Graph
        /// <summary>
        /// ロギングでのXAxisのDateTimeの幅を文字列で取得する
        /// </summary>
        public string DateTimeRangeText => this.GetDateTimeRange();

        /// <summary>
        /// The constructor fills this list once, in the order the service returns.
        /// ChangeLoggingTargetSources indexes a new call to GetLoggingTargetMachineAndDevices with
        /// the same index, so the two lists are expected to stay in the same order.
        /// </summary>
        public List<LoggingTargetMachineAndDevice> LoggingTargetMachineAndDevices { get; set; } = new();

        /// <summary>
        /// The chart view model is created once and never replaced. Every rebuild resets and
        /// refills its Features1, Features2, Status1 and Status2 series.
        /// </summary>
        public LoggingChartViewModel LoggingChartViewModel { get; } = new();

        /// <summary>
        /// Starts at All. In this class the value is only stored and notified through
        /// SelectedNumberOfShownData.
        /// </summary>
        private NumberOfShownData selectedNumberOfShownData = NumberOfShownData.All;

        /// <summary>
        /// 選択されているデータ数を取得/設定する
        /// </summary>
        public NumberOfShownData SelectedNumberOfShownData
        {
            get => this.selectedNumberOfShownData;
            set => this.SetProperty(ref this.selectedNumberOfShownData, value);
        }

        /// <summary>
        /// Holds the feature items for every model except K6PM. For K6PM the features live as
        /// segments inside LoggingTargetSensorItems.
        /// </summary>
        public ObservableCollection<LoggingTargetFeatureItem> LoggingTargetFeatureItems { get; set; } = new();

        /// <summary>
        /// Filled only for K6PM. Each sensor item's ListSegment holds the feature items that can be
        /// shown.
        /// </summary>
        public ObservableCollection<LoggingTargetSensorItem> LoggingTargetSensorItems { get; set; } = new();

        /// <summary>
        /// Status items of the selected device. LoadLoggingTargetStatusItems clears and refills
        /// this collection on every load.
        /// </summary>
        public ObservableCollection<LoggingTargetStatusItem> LoggingTargetStatusItems { get; set; } = new();

        /// <summary>
        /// プロジェクトで設定してあるロギング対象が「全特徴量抽出数」の場合
        /// </summary>
        public bool IsFromAllFeatures => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.AllFeatures;

        /// <summary>
        /// プロジェクトで設定してあるロギング対象が「特徴量抽出結果から選ぶ」の場合
        /// </summary>
        public bool IsFromFeaturesAnalysisResults => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.FeaturesAnalysisResults;

        /// <summary>
        /// プロジェクトで設定してあるロギング対象が「アラーム設定から表示」の場合
        /// </summary>
        public bool IsFromAlarmSettings => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.AlarmSettings;

        /// <summary>
        /// ロギングで表示する特徴量の設定が最大値かどうか
        /// </summary>
        public bool IsMaxFeaturesShown
        {
            get
            {
                // The limit of two matches SetFeaturesChartData, which draws no more than two
                // features. For K6PM the shown segments of all sensors are counted together. For
                // example, one shown segment in each of two sensors counts as 2 and returns true.
                if (this.DeviceModel == Models.K6PM)
                {
                    int shownSegmentCount = 0;

                    foreach (var sensor in this.LoggingTargetSensorItems)
                    {
                        foreach (var item in sensor.ListSegment)
                        {
                            if (item.IsShown)
                            {
                                shownSegmentCount++;
                            }
                        }
                    }

                    return shownSegmentCount >= 2;
                }
                else
                {
                    // For the other models, the shown flags of the flat feature list are counted
                    // against the same limit of two.
                    return this.LoggingTargetFeatureItems.Count(x => x.IsShown) >= 2;
                }
            }
        }

        /// <summary>
        /// ロギングで表示するステータスの設定が最大値かどうか
        /// </summary>
        public bool IsMaxStatusesShown => this.LoggingTargetStatusItems.Count(x => x.IsShown) >= 2;

        /// <summary>
        /// ロギングの目玉を押下時のコマンド
        /// </summary>
        public DelegateCommand EyeExpanderClickedCommand => this.eyeExpanderClickedCommand ??= new(() => this.OnEyeExpanderClicked(), () => !this.IsLogging);
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer"></param>
        internal LoggingViewModel(SharedInstanceContainer serviceContainer)
        {
            // UIスレッドで動作するDispatcher
            this.currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // Serviceの取得
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            // The services come from the shared container. The logging service is also the source
            // of the machine list and of the live data events.
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.loggingService = serviceContainer.GetItem<ILoggingService>();
            // A change in the service's processing state raises PropertyChanged with a null name,
            // which refreshes every binding, including IsLogging and the values that depend on it.
            this.loggingService.OnIsProcessingChenged += (s, e) => { this.RaisePropertyChanged(null); };
            // Each data update from the service arrives in UpdateLoggingData. That handler
            // refreshes the matching list row and may redraw the chart.
            this.loggingService.OnLoggingDataUpdated += this.UpdateLoggingData;
            this.dataFileService = serviceContainer.GetItem<IDataFileService>();

            // Each pair is wrapped in order. The wrapper's Source, Machine and MonitoringDevice
            // are read below for the first selection.
            List<MachineAndMonitoringDevice> machineAndDevices = this.loggingService.GetLoggingTargetMachineAndDevices();
            foreach (MachineAndMonitoringDevice machineAndMonitoringDevice in machineAndDevices)
            {
                this.LoggingTargetMachineAndDevices.Add(new LoggingTargetMachineAndDevice(machineAndMonitoringDevice));
            }

            // Each pass tries the five models in a fixed order and stops at the first cast that
            // succeeds. A device of none of these types leaves every field unchanged.
            // ClearTypedTargets does not touch K6cmModel, so it keeps the model of the last K6CM
            // seen here.
            foreach (var machineAndDevice in this.LoggingTargetMachineAndDevices)
            {
                K7dd? tempK7dd = machineAndDevice.MonitoringDevice as K7dd;
                if (tempK7dd is not null)
                {
                    this.targetK7dd = tempK7dd;
                    this.deviceModel = Models.K7DD;
                    continue;
                }

                K7tm? tempK7tm = machineAndDevice.MonitoringDevice as K7tm;
                if (tempK7tm is not null)
                {
                    this.targetK7tm = tempK7tm;
                    this.deviceModel = Models.K7TM;
                    continue;
                }

                K7ge? tempK7ge = machineAndDevice.MonitoringDevice as K7ge;
                if (tempK7ge is not null)
                {
                    this.targetK7ge = tempK7ge;
                    this.deviceModel = Models.K7GE;
                    continue;
                }

                K6cm? tempK6cm = machineAndDevice.MonitoringDevice as K6cm;
                if (tempK6cm is not null)
                {
                    this.targetK6cm = tempK6cm;
                    this.deviceModel = Models.K6CM;
                    this.K6cmModel = tempK6cm.Model;
                    continue;
                }

                K6pm? tempK6pm = machineAndDevice.MonitoringDevice as K6pm;
                if (tempK6pm is not null)
                {
                    this.targetK6pm = tempK6pm;
                    this.deviceModel = Models.K6PM;
                    continue;
                }
            }

            // Only the device at the selected index is applied to the per-model target fields and
            // to DeviceModel here. The loop above visits every machine and leaves the target field
            // of each model filled with the last device of that model, so those fields are cleared
            // first: only the typed target of the selected device is set. With an empty list
            // this indexer throws, because the index starts at zero.
            this.ClearTypedTargets();
            var first = this.LoggingTargetMachineAndDevices[this.SelectedLoggingTargetMachineIndex];
            {
                // Uses the same cast order as ChangeLoggingTargetSources but writes the
                // deviceModel field directly, so no DeviceModel notification is raised from the
                // constructor.
                K7dd? tempK7dd = first.MonitoringDevice as K7dd;
                if (tempK7dd is not null)
                {
                    this.targetK7dd = tempK7dd;
                    this.deviceModel = Models.K7DD;
                }
                else
                {
                    K7tm? tempK7tm = first.MonitoringDevice as K7tm;
                    if (tempK7tm is not null)
                    {
                        this.targetK7tm = tempK7tm;
                        this.deviceModel = Models.K7TM;
                    }
                    else
                    {
                        K7ge? tempK7ge = first.MonitoringDevice as K7ge;
                        if (tempK7ge is not null)
                        {
                            this.targetK7ge = tempK7ge;
                            this.deviceModel = Models.K7GE;
                        }
                        else
                        {
                            K6cm? tempK6cm = first.MonitoringDevice as K6cm;
                            if (tempK6cm is not null)
                            {
                                this.targetK6cm = tempK6cm;
                                this.deviceModel = Models.K6CM;
                                this.K6cmModel = tempK6cm.Model;
                            }
                            else
                            {
                                K6pm? tempK6pm = first.MonitoringDevice as K6pm;
                                if (tempK6pm is not null)
                                {
                                    this.targetK6pm = tempK6pm;
                                    this.deviceModel = Models.K6PM;
                                }
                            }
                        }
                    }
                }
            }

            // These four fields must be set before PrepareLoggingTargetItems. Its loaders read
            // loggingInfo, featuresPickingInfo and targetMachine, and the CanContinue calls use
            // targetMonitoringDevice.
            this.loggingInfo = first.Source.LoggingInfo;
            this.featuresPickingInfo = first.Source.FeaturesPickingInfo;
            this.targetMachine = first.Machine;
            this.targetMonitoringDevice = first.MonitoringDevice;

            // この中で動作
            this.loggingService.CanContinue = (this.targetMonitoringDevice, false);

            // The same rebuild as a selection change, framed by CanContinue false and true. There
            // is no try block here, so an exception propagates out of the constructor and the
            // closing assignment is not reached.
            this.PrepareLoggingTargetItems(); // この中で再度グラフ更新が行われる

            this.loggingService.CanContinue = (this.targetMonitoringDevice, true);
        }

        internal void ShowLoggingPrecaution()
        {
            // The chart is redrawn for the current device when the precaution popup closes,
            // whatever the close reason. It goes through UpdateChartUI, so the redraw is skipped
            // if another rebuild holds the chart lock at that moment.
            LoggingPrecautionViewModel viewModel = new();
            viewModel.CloseRequested += (s, e) =>
            {
                this.UpdateChartUI((this.targetMonitoringDevice, true));
            };
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// モニタリングデバイスの更新情報発火イベントハンドラー
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">モニタリングデバイス更新情報</param>
        private async void UpdateLoggingData(object? sender, (IMonitoringDevice targetDevice, bool isUpdated) e)
        {
            // The list row whose device Id matches the update is refreshed on the UI thread for
            // every update, whatever the value of isUpdated and whichever device is selected. The
            // rest of the method continues only after that dispatcher call has completed.
            await this.currentDispatcher
                .BeginInvoke(() =>
                {
                    // ロギング対象機械一覧にロギングデータのモニタリングデバイスと同じ機械IDが含まれていたら、ロギング時刻プロパティ変更通知を送信する
                    this.LoggingTargetMachineAndDevices
                        .FirstOrDefault(x => x.MonitoringDevice.Id == e.targetDevice.Id)
                        ?.RaiseMonitoringDeviceChanged();
                });

            // ロギングでのグラフ更新が行われていなかったらここで強制終了する
            if (e.isUpdated is false)
            {
                // An update that carries no new chart data only refreshes the row above.
                return;
            }

            // ロギング対象の機械が更新された機械と異なる場合も強制終了する
            if (e.targetDevice.Id != this.targetMonitoringDevice.Id)
            {
                // Updates for devices other than the selected one never reach the chart. They only
                // refresh their row in the machine list.
                return;
            }

            // Only an update for the selected device with isUpdated true reaches UpdateChartUI.
            this.UpdateChartUI(e);
        }

        private void UpdateChartUI((IMonitoringDevice targetDevice, bool isUpdated) e)
        {
            // TryEnter without a timeout returns at once. If a selection change or another redraw
            // holds the lock, this update is dropped and not queued. CanContinue is not changed on
            // this path, because the holder of the lock sets it back to true when it finishes.
            if (Monitor.TryEnter(this.lockObjectForChartUpdating) is false)
            {
                // グラフ更新中は更新ができないので、これ以降の処理をスキップする
                // =グラフが高速で更新しないようにしている
                return;
            }

            try
            {
                // フラグを一旦オフにし、最新の命令されたデータを処理するように変更
                this.loggingService.CanContinue = (e.targetDevice, false);

                // The redraw runs while CanContinue is false for the updated device. Any exception
                // is swallowed and the chart keeps whatever was assigned before the failure.
                this.UpdateChartData();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // The lock is released before CanContinue becomes true again, so the next update
                // that the service sends can take the lock.
                Monitor.Exit(this.lockObjectForChartUpdating);

                // LoggingService内のプロパティをtrueにすることで、LoggingServiceがデータ取得命令を投げれる判定とする
                this.loggingService.CanContinue = (e.targetDevice, true);
            }
        }

        private void UpdateChartData()
        {
            // 特徴量情報が更新されていたら、グラフの再描画を行う 
            this.SetFeaturesChartData();

            // ステータス情報が更新されていたら、グラフの再描画を行う
            this.SetStatusChartData();

            // 表示判定用の日付を取得
            this.SetDatesForViewArea();

            this.LoggingChartViewModel.UpdateFeaturesCharts();
            this.LoggingChartViewModel.UpdateStatusChart();

            this.RaisePropertyChanged(nameof(this.DateTimeRangeText));
        }

        /// <summary>
        /// ロギング対象デバイスの特徴量情報から<see cref="LoggingTargetFeatureItems"/>（K6PMは<see cref="LoggingTargetSensorItems"/>）に格納する
        /// </summary>
        private void LoadAllLoggingTargetFeatureItems()
        {
            ////// 特徴量情報を読み込む

            if (this.deviceModel == Models.K7DD && this.targetK7dd is not null)
            {
                // 特徴量情報を元に、ロギング表示対象情報のコレクションに、上記で取得したItemを追加
                foreach (K7ddFeatures feature in this.targetK7dd.LoggingTargetK7ddFeaturesInfo)
                {
                    // Items are appended without clearing the collection. LoadLoggingTargetItems
                    // clears both collections first. deviceModel and the matching typed field must
                    // agree, otherwise nothing is added.
                    this.LoggingTargetFeatureItems.Add(new(feature));
                }
            }
            else if (this.deviceModel == Models.K7TM && this.targetK7tm is not null)
            {
                foreach (K7tmFeatures feature in this.targetK7tm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new(feature));
                }
            }
            else if (this.deviceModel == Models.K7GE && this.targetK7ge is not null)
            {
                foreach (K7geFeatures feature in this.targetK7ge.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new(feature));
                }
            }
            else if (this.deviceModel == Models.K6CM && this.targetK6cm is not null)
            {
                foreach (K6cmFeatures feature in this.targetK6cm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new(feature));
                }
            }
            else if (this.deviceModel == Models.K6PM && this.targetK6pm is not null)
            {
                foreach (K6pmSensorSource sensor in this.targetK6pm.LoggingTargetFeaturesInfo)
                {
                    // K6PM fills the sensor collection instead of the flat feature list. Its
                    // features appear as segments of each sensor item.
                    this.LoggingTargetSensorItems.Add(new(sensor));
                }
            }
        }

        /// <summary>
        /// <see cref="LoggingService.GetLoggingTargetMachineAndDevices"/> で取得した情報から<see cref="LoggingTargetStatusItems"/>に格納します
        ///
        /// <see cref="LoggingTargetStatusItems"/>:(ロギング対象機械の選択状態、ロギング時刻)情報すべて
        /// </summary>
        private void LoadLoggingTargetStatusItems()
        {
            // Unlike the feature loader, this method clears its own collection, so it can be
            // called on its own.
            this.LoggingTargetStatusItems.Clear();

            if (this.deviceModel == Models.K7DD && this.targetK7dd is not null)
            {
                // ステータス情報を元に、ロギング表示対象情報のコレクションに、上記で取得したItemを追加

                foreach (string statusName in this.targetK7dd.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new(statusName));
                }
            }
            else if (this.deviceModel == Models.K7TM && this.targetK7tm is not null)
            {
                foreach (var status in this.targetK7tm.GetLoggingTargetStatus())
                {
                    // K7TM items carry a key and a channel index, and SetStatusChartData uses them
                    // to look up K7TM status values. The other models look up status values by
                    // name only.
                    this.LoggingTargetStatusItems.Add(new(status.Name, status.Key, status.ChannelIndex));
                }
            }
            else if (this.deviceModel == Models.K7GE && this.targetK7ge is not null)
            {
                foreach (string statusName in this.targetK7ge.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new(statusName));
                }
            }
            else if (this.deviceModel == Models.K6CM && this.targetK6cm is not null)
            {
                // The K6CM status names depend on K6cmModel, which ChangeLoggingTargetSources and
                // the constructor set from the selected K6CM.
                foreach (string statusName in this.targetK6cm.GetLoggingTargetStatusNames(this.K6cmModel))
                {
                    this.LoggingTargetStatusItems.Add(new(statusName));
                }
            }
            else if (this.deviceModel == Models.K6PM && this.targetK6pm is not null)
            {
                foreach (string statusName in this.targetK6pm.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new(statusName));
                }
            }
        }

        /// <summary>
        /// ロギング対象の機械情報を取得し、ロギング画面に表示する機械一覧のコレクションを作成する
        /// </summary>
        private void LoadLoggingTargetItems()
        {
            // コレクション初期化
            this.LoggingTargetFeatureItems.Clear();
            // Both collections are cleared so that stale items of the previous device or of the
            // previous target type cannot remain.
            this.LoggingTargetSensorItems.Clear();

            if (this.IsFromAllFeatures)
            {
                this.LoadAllLoggingTargetFeatureItems();
            }
            else if (this.IsFromFeaturesAnalysisResults)
            {
                // Each entry maps an abnormal condition Id to indexes that count only the selected
                // analysis results. For example, with results A (selected), B (not selected) and C
                // (selected), index 1 gives C. An index past the end gives null and is skipped.
                foreach ((var key, var indexes) in this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId)
                {
                    AbnormalCondition? targetAbnormalCondition = this.targetMachine.AbnormalConditions.Items.FirstOrDefault(i => i.Id == key);
                    if (targetAbnormalCondition is null)
                    {
                        // Picked indexes whose abnormal condition no longer exists on the machine
                        // are ignored.
                        continue;
                    }

                    foreach (int i in indexes)
                    {
                        FeaturesAnalysisResult? result = targetAbnormalCondition.FeaturesAnalysisResults.Items.Where(x => x.IsSelected).ElementAtOrDefault(i);
                        if (result is not null)
                        {
                            this.LoggingTargetFeatureItems.Add(new(result));
                        }
                    }
                }
            }
            else if (this.IsFromAlarmSettings && this.targetK7dd is not null)
            {
                // The items follow the order of the K7DD logging features, not the order of
                // AlarmInfos. Each feature adds the first alarm with the same Symbol, and features
                // without an alarm are left out. Only a K7DD is handled, so other models get no
                // feature items for this target type.
                foreach (K7ddFeatures features in this.targetK7dd.LoggingTargetK7ddFeaturesInfo)
                {
                    foreach (AlarmInfo alarmInfo in this.targetK7dd.AlarmInfos)
                    {
                        if (features.Symbol == alarmInfo.Features.Symbol)
                        {
                            this.LoggingTargetFeatureItems.Add(new(alarmInfo));
                            break;
                        }
                    }
                }
            }

            // Status items are reloaded whatever the target type, because statuses do not depend
            // on how the features were picked.
            this.LoadLoggingTargetStatusItems();
        }

        /// <summary>
        /// プロジェクトで設定されているロギングの表示条件を読み込み、表示コレクションのステータスを設定する
        /// </summary>
        private void LoadShownItemsCondition()
        {
            // Restores the project's saved shown flags onto the newly loaded items. For K6PM each
            // pair is a sensor index and a segment index: the pair (1, 0) marks the first segment
            // of the second sensor. Indexes past the end are ignored. Flags are only ever set to
            // true here.
            if (this.DeviceModel == Models.K6PM)
            {
                if (this.loggingInfo.ShownSensorIndexs is not null)
                {
                    foreach (var shownSensorIndex in this.loggingInfo.ShownSensorIndexs)
                    {
                        LoggingTargetSensorItem? targetSensor = this.LoggingTargetSensorItems.ElementAtOrDefault(shownSensorIndex.Key);
                        if (targetSensor is not null)
                        {
                            LoggingTargetFeatureItem? targetFeature = targetSensor.ListSegment.ElementAtOrDefault(shownSensorIndex.Value);
                            if (targetFeature is not null)
                            {
                                targetFeature.IsShown = true;
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.loggingInfo.ShownFeaturesIndexes is not null)
                {
                    foreach (int index in this.loggingInfo.ShownFeaturesIndexes)
                    {
                        LoggingTargetFeatureItem? item = this.LoggingTargetFeatureItems.ElementAtOrDefault(index);
                        if (item is not null)
                        {
                            item.IsShown = true;
                        }
                    }
                }
            }

            // Status flags are restored the same way for every model, from ShownStatusesIndexes.
            if (this.loggingInfo.ShownStatusesIndexes is not null)
            {
                foreach (int index in this.loggingInfo.ShownStatusesIndexes)
                {
                    LoggingTargetStatusItem? item = this.LoggingTargetStatusItems.ElementAtOrDefault(index);
                    if (item is not null)
                    {
                        item.IsShown = true;
                    }
                }
            }
        }

        private void PrepareLoggingTargetItems()
        {
            // The order matters. Items are loaded before their shown flags are restored. The chart
            // is reset before it is refilled, because SetFeaturesChartData returns early when
            // nothing is shown and alarm levels are only assigned in some branches, so the
            // previous device's series would otherwise stay on screen.
            this.LoadLoggingTargetItems();
            this.LoadShownItemsCondition();

            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            this.LoggingChartViewModel.SetStatusDefaultValues();

            this.SetFeaturesChartData();
            this.SetStatusChartData();

            // 表示判定用の日付を取得
            this.SetDatesForViewArea();

            this.LoggingChartViewModel.UpdateFeaturesCharts();
            this.LoggingChartViewModel.UpdateStatusChart();
        }

        #region ClickTargetLogging
        /// <summary>
        /// 特徴量抽出項目選びを行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnAllFeaturesClicked()
        {
            // Only a K7DD can be picked from all features. For other models the command does
            // nothing, even though its CanExecute checks only IsLogging.
            if (this.targetK7dd is null)
            {
                return;
            }

            // The new dialog view model is stored in the field, and the handler reads the field
            // when the dialog closes, so it sees the picks made in this dialog.
            this.featuresPickingViewModel = new(this.targetK7dd.WiringMethod, this.targetK7dd.LoggingTargetK7ddFeaturesInfo);
            void handler(object? s, PopupWindowCloseEvnetArgs e)
            {
                // Only an OK close applies the picks. Any other close leaves the project and the
                // chart unchanged.
                if (e?.CloseReason is CloseReasons.Ok)
                {
                    // The target type is switched as soon as OK is pressed, even if one of the
                    // groups below turns out to be missing.
                    this.loggingInfo.LoggingTargetType = LoggingTargetTypes.AllFeatures;

                    // 特徴量抽出項目選びのモーダルウィンドウで選択されている特徴量抽出IDを取得
                    // 電圧
                    var pickedAllVoltageFeatureItems = this.featuresPickingViewModel.VoltageFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features) ?? [];

                    // 電流
                    var pickedAllCurrentFeatureItems = this.featuresPickingViewModel.CurrentFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);

                    // 電力＆周波数
                    var pickedAllPowerAndFrequencyFeatureItems = this.featuresPickingViewModel.PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);

                    // A missing group (no voltage group with Delta wiring) counts as no picked
                    // features. Either way, the chart is reset and rebuilt after OK.
                    if (pickedAllVoltageFeatureItems is not null && pickedAllCurrentFeatureItems is not null && pickedAllPowerAndFrequencyFeatureItems is not null)
                    {
                        // 新たに取得した特徴量で更新する
                        this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedAllVoltageFeatureItems, pickedAllCurrentFeatureItems, pickedAllPowerAndFrequencyFeatureItems);

                        // ロギングの際の表示内容を調べる
                        this.LoadLoggingTargetItems();
                    }

                    // チャートを再構築する
                    // 特徴量データの更新
                    this.LoggingChartViewModel.SetFeaturesDefaultValues();
                    this.LoggingChartViewModel.SetStatusDefaultValues();

                    // This repeats the rebuild steps of PrepareLoggingTargetItems except
                    // LoadShownItemsCondition, so the saved shown indexes are not applied again to
                    // the reloaded items.
                    this.SetFeaturesChartData();
                    this.SetStatusChartData();

                    this.SetDatesForViewArea();
                    this.LoggingChartViewModel.UpdateFeaturesCharts();
                    this.LoggingChartViewModel.UpdateStatusChart();

                    // A null property name refreshes every binding, including IsFromAllFeatures
                    // and the other target-type flags that just changed.
                    this.RaisePropertyChanged(null);
                }
            }
            // The handler is attached before the modal popup is shown. Each click creates a new
            // dialog view model, so handlers do not pile up on one instance.
            this.featuresPickingViewModel.CloseRequested += handler;
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// 特徴量抽出結果から選びを行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnFeaturesAnalysisResultsClicked()
        {
            if (this.targetK7dd is null)
            {
                return;
            }

            // The candidates are the machine's abnormal conditions, and the earlier picks come
            // from featuresPickingInfo. The K7DD decimal-place method is passed as a delegate for
            // formatting.
            this.featuresPickingViewModel = new(this.targetMachine.AbnormalConditions.Items, this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId, null, null, this.targetK7dd.GetDecimalPlace);
            void handler(object? s, PopupWindowCloseEvnetArgs e)
            {
                if (e?.CloseReason is CloseReasons.Ok)
                {
                    // Unlike the other two handlers, this one always asks the dialog for the
                    // picked indexes, stores them through the service and reloads the items,
                    // without checking for a missing group.
                    this.loggingInfo.LoggingTargetType = LoggingTargetTypes.FeaturesAnalysisResults;

                    // 特徴量抽出項目選びのモーダルウィンドウで選択されている特徴量抽出IDを取得
                    var pickedFeatureAnalysisIndexes = this.featuresPickingViewModel.MemoryPickedFeatureAnalysisIndexes(this.featuresPickingInfo);

                    // 新たに取得した特徴量で更新する
                    this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedFeatureAnalysisIndexes);

                    // ロギングの際の表示内容を調べる
                    // ・選択結果を機械IDに変えて保存する
                    // ・選択切り替え時に機械IDから選択状況を復元する
                    this.LoadLoggingTargetItems();

                    // チャートを再構築する
                    // 特徴量データの更新
                    this.LoggingChartViewModel.SetFeaturesDefaultValues();
                    // The chart is rebuilt the same way as after picking from all features, again
                    // without restoring the saved shown indexes.
                    this.LoggingChartViewModel.SetStatusDefaultValues();

                    this.SetFeaturesChartData();
                    this.SetStatusChartData();

                    this.SetDatesForViewArea();
                    this.LoggingChartViewModel.UpdateFeaturesCharts();
                    this.LoggingChartViewModel.UpdateStatusChart();

                    this.RaisePropertyChanged(null);
                }
            }
            this.featuresPickingViewModel.CloseRequested += handler;
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// アラーム設定をロギングする設定を行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnAlarmSettingsClicked()
        {
            if (this.targetK7dd is null)
            {
                return;
            }

            // The dialog is built from the K7DD alarm infos and its logging features. The
            // command's CanExecute only enables it after the K7DD alarm settings are complete.
            this.featuresPickingViewModel = new(this.targetK7dd.AlarmInfos, this.targetK7dd.LoggingTargetK7ddFeaturesInfo, this.targetK7dd.GetDecimalPlace);
            void handler(object? s, PopupWindowCloseEvnetArgs e)
            {
                if (e?.CloseReason is CloseReasons.Ok)
                {
                    this.loggingInfo.LoggingTargetType = LoggingTargetTypes.AlarmSettings;

                    // アラーム設定でチェックされているアラーム一覧を取得
                    var itemByAlarmSettings = this.featuresPickingViewModel.ItemsByAlarmSettings.FirstOrDefault();
                    // Only the first alarm-settings group is read. pickedAlarmInfo is null only
                    // when the dialog has no such group.
                    var pickedAlarmInfo = itemByAlarmSettings?.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);

                    // Without a group, the service is not updated and the items are not reloaded,
                    // but the chart below is still rebuilt from the current items.
                    if (pickedAlarmInfo is not null)
                    {
                        // 新たに取得した特徴量で更新する
                        this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedAlarmInfo);

                        // ロギングの際の表示内容を調べる
                        this.LoadLoggingTargetItems();
                    }

                    // チャートを再構築する
                    // 特徴量データの更新
                    this.LoggingChartViewModel.SetFeaturesDefaultValues();
                    this.LoggingChartViewModel.SetStatusDefaultValues();

                    this.SetFeaturesChartData();
                    this.SetStatusChartData();

                    this.SetDatesForViewArea();
                    this.LoggingChartViewModel.UpdateFeaturesCharts();
                    this.LoggingChartViewModel.UpdateStatusChart();

                    this.RaisePropertyChanged(null);
                }
            }
            this.featuresPickingViewModel.CloseRequested += handler;
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }
        #endregion

        private bool CanStartLogging()
        {
            // This predicate does more than answer: it refreshes the two max-shown flags, writes
            // the current shown indexes into loggingInfo and refreshes
            // CanOpenLoggingDataFileLocation. The project's saved flags follow the check boxes
            // whenever this predicate is evaluated.
            this.RaisePropertyChanged(nameof(this.IsMaxFeaturesShown));
            this.RaisePropertyChanged(nameof(this.IsMaxStatusesShown));
            this.MemoryShownItemIndexes();

            this.RaisePropertyChanged(nameof(this.CanOpenLoggingDataFileLocation));

            // Logging can be started whenever the service reports that it is not already
            // processing.
            return !this.IsLogging;
        }

        /// <summary>
        /// ロギング開始を行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnStartLoggingClicked()
        {
            // 登録してある全ての機械を取得する
            var targetDevices = this.loggingService.GetLoggingTargetDevices();
            // Without any registered device, nothing is prepared and no task is started.
            if (targetDevices.Count == 0)
            {
                return;
            }

            //// ロギングで必要なオブジェクトを用意しておく（入力されたタイマ情報から判定するためここから）
            this.loggingService.PrepareBeforeLogging(targetDevices);

            // The flag is reset before the tasks start, so each new run can raise one memory alert
            // again.
            this.isMemoryException = false;
            foreach (var targetDevice in targetDevices)
            {
                // The interval stays TimeSpan.Zero for a device that matches none of the five
                // cases.
                TimeSpan inverval = TimeSpan.Zero;
                switch (targetDevice)
                {
                    case K7dd k7dd:
                        // Each model stores its interval in its own enum type, converted here by
                        // the matching LoggingInterval.ToTimeSpan overload.
                        inverval = LoggingInterval.ToTimeSpan(k7dd.LoggingInterval);
                        break;

                    case K7tm k7tm:
                        inverval = LoggingInterval.ToTimeSpan(k7tm.LoggingInterval);
                        break;

                    case K7ge k7ge:
                        inverval = LoggingInterval.ToTimeSpan(k7ge.LoggingInterval);
                        break;

                    case K6pm k6pm:
                        inverval = LoggingInterval.ToTimeSpan(k6pm.LoggingInterval);
                        break;

                    case K6cm k6cm:
                        inverval = LoggingInterval.ToTimeSpan(k6cm.LoggingInterval);
                        break;
                }

                // K7-DD、K7-TM、K7-GEは並列で通信処理を行うので、Taskでスレッドを作成して処理を行っている
                // 1台ずつの通信要求を送っているが、ReadTimerなどあるので、それらの待機時間を設けている
                _ = Task.Run(async () =>
                {
                    // Each device is logged in its own thread-pool task. The task is discarded, so
                    // this method returns without waiting for any device. When StartLogging
                    // returns, the chart's IsLogging flag is refreshed from the service and the
                    // result is checked for a memory error.
                    var results = await this.loggingService.StartLogging(targetDevice, inverval);
                    this.LoggingChartViewModel.IsLogging = this.IsLogging;

                    // Results from all tasks go through the same lock in HandleMemoryUsageError,
                    // so only the first out-of-memory result shows the alert.
                    this.HandleMemoryUsageError(results);
                });
            }

            // Reads the service's state right after the tasks have been queued. Each task
            // refreshes the flag again when its own StartLogging call returns.
            this.LoggingChartViewModel.IsLogging = this.IsLogging;
        }

        /// <summary>
        /// This can be called from a device logging task, which is a thread-pool thread, through
        /// HandleMemoryUsageError, so the popup is shown on the UI thread.
        /// </summary>
        private void ShowMemoryUsageAlart()
        {
            MemoryUsageAlartViewModel viewModel = new();
            // Invoke blocks the logging task until the popup call returns on the UI thread. It
            // runs while HandleMemoryUsageError holds lockObjectForMemoryUsage, so other tasks
            // that reach that lock wait meanwhile.
            this.currentDispatcher.Invoke(() => this.modalPopupService.ShowModalPopup(this, viewModel));

            return;
        }

        /// <summary>
        /// ロギング終了を行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnStopLoggingClicked()
        {
            // The chart is reset and redrawn after stopping, so the series are rebuilt with
            // IsLogging false, which the GetLimitedData and GetValidData calls receive.
            this.loggingService.StopLogging();

            // グラフの表示を元に戻す
            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            this.LoggingChartViewModel.SetStatusDefaultValues();

            this.UpdateChartData();

            // The chart's flag is copied from the service after the stop, so it reflects whatever
            // state StopLogging left.
            this.LoggingChartViewModel.IsLogging = this.IsLogging;
        }

        /// <summary>
        /// ロギング対象の機械情報を取得し、ロギング画面に表示する機械一覧のコレクションを作成する
        /// </summary>
        private void ChangeLoggingTargetSources()
        {
            // The service's list is read again at the selected index. An index out of range throws
            // here, and the selection setter's catch absorbs it before any field has changed.
            var machineAndDevice = this.loggingService.GetLoggingTargetMachineAndDevices()[this.SelectedLoggingTargetMachineIndex];
            this.loggingInfo = machineAndDevice.LoggingInfo;
            this.targetMachine = machineAndDevice.Machine;
            this.featuresPickingInfo = machineAndDevice.FeaturesPickingInfo;
            this.targetMonitoringDevice = machineAndDevice.MonitoringDevice;
            // The typed fields are cleared so that a target of the previously selected model
            // cannot remain set next to the new one.
            this.ClearTypedTargets();

            // targetPropertyName stays empty when the device matches none of the five models. Then
            // no interval notification is raised, all typed fields are null and DeviceModel keeps
            // its previous value.
            string targetPropertyName = string.Empty;

            K7dd? tempK7dd = machineAndDevice.MonitoringDevice as K7dd;
            if (tempK7dd is not null)
            {
                this.targetK7dd = tempK7dd;
                // Assigning through the property raises the DeviceModel notification, which the
                // constructor's direct field writes do not.
                this.DeviceModel = Models.K7DD;
                targetPropertyName = nameof(this.SelectedLoggingIntervalK7dd);
            }
            else
            {
                K7tm? tempK7tm = machineAndDevice.MonitoringDevice as K7tm;
                if (tempK7tm is not null)
                {
                    this.targetK7tm = tempK7tm;
                    this.DeviceModel = Models.K7TM;
                    targetPropertyName = nameof(this.SelectedLoggingIntervalK7tm);
                }
                else
                {
                    K7ge? tempK7ge = machineAndDevice.MonitoringDevice as K7ge;
                    if (tempK7ge is not null)
                    {
                        this.targetK7ge = tempK7ge;
                        this.DeviceModel = Models.K7GE;
                        targetPropertyName = nameof(this.SelectedLoggingIntervalK7ge);
                    }
                    else
                    {
                        K6cm? tempK6cm = machineAndDevice.MonitoringDevice as K6cm;
                        if (tempK6cm is not null)
                        {
                            this.targetK6cm = tempK6cm;
                            this.DeviceModel = Models.K6CM;
                            this.K6cmModel = tempK6cm.Model;
                            targetPropertyName = nameof(this.SelectedLoggingIntervalK6cm);
                        }
                        else
                        {
                            K6pm? tempK6pm = machineAndDevice.MonitoringDevice as K6pm;
                            if (tempK6pm is not null)
                            {
                                this.targetK6pm = tempK6pm;
                                this.DeviceModel = Models.K6PM;
                                targetPropertyName = nameof(this.SelectedLoggingIntervalK6pm);
                            }
                        }
                    }
                }
            }

            // Only the interval property of the newly selected model is notified, so its selector
            // shows that device's stored interval.
            if (targetPropertyName != string.Empty)
            {
                this.RaisePropertyChanged(targetPropertyName);
            }
        }

        /// <summary>
        /// Clears the per-model target fields, so that only the selected device's model has one.
        /// </summary>
        private void ClearTypedTargets()
        {
            // deviceModel and K6cmModel are not reset here; callers assign them when the cast
            // succeeds.
            this.targetK7dd = null;
            this.targetK7tm = null;
            this.targetK7ge = null;
            this.targetK6cm = null;
            this.targetK6pm = null;
        }

        #region controller
        /// <summary>
        /// ロギングディレクトリを開くを行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnOpenLoggingFileLocationClicked()
        {
            // The device is captured before the popup opens, and the handler uses this captured
            // device rather than the field.
            var device = this.targetMonitoringDevice;
            LoggingDataFilePrecautionViewModel viewModel = new();

            void handler(object? s, PopupWindowCloseEvnetArgs e)
            {
                // Explorer is opened for any close reason of the precaution popup, not only OK.
                this.dataFileService.OpenFileOnWindowsExplorer(this.loggingService.GetLoggingDataLocation(device), false);
            }
            viewModel.CloseRequested += handler;
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// ロギング設定を実行している機械のロギング開始・終了日時の情報取得/日付情報の幅を文字列でを取得します
        /// </summary>
        /// <returns></returns>
        private string GetDateTimeRange()
        {
            // XAxisの数としてDateTimeListを宣言する
            var dateTimes = new List<DateTime>();
            // With no matching case the list stays empty. A null typed field makes dateTimes null.
            // Both cases fall through to today's date.
            switch (this.deviceModel)
            {
                case Models.K7TM:
                    dateTimes = this.targetK7tm?.TimeStamps;
                    break;

                case Models.K7DD:
                    dateTimes = this.targetK7dd?.TimeStamps;
                    break;

                case Models.K7GE:
                    dateTimes = this.targetK7ge?.TimeStamps;
                    break;

                case Models.K6CM:
                    dateTimes = this.targetK6cm?.TimeStamps;
                    break;

                case Models.K6PM:
                    dateTimes = this.targetK6pm?.TimeStamps;
                    break;
            }

            // The list's first and last entries are used, not its minimum and maximum. For
            // example, one stamp shows only its date, and three stamps from two days show "first -
            // last" in culture short-date form.
            if (dateTimes?.Count == 1)
            {
                return dateTimes.FirstOrDefault().ToShortDateString();
            }
            else if (dateTimes?.Count > 1)
            {
                return dateTimes.FirstOrDefault().ToShortDateString() + " - " + dateTimes.LastOrDefault().ToShortDateString();
            }

            // The fallback uses a fixed "yyyy/MM/dd" pattern, while the other branches use the
            // culture's short date format.
            return DateTime.Today.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// <see cref="LoggingTargetFeatureItems"/>と<see cref="LoggingTargetStatusItems"/>から、表示中の項目のインデックスをロギング情報に記録する
        /// </summary>
        private void MemoryShownItemIndexes()
        {
            // This is the inverse of LoadShownItemsCondition. For K6PM, a shown first segment in
            // the second sensor is saved as the pair (1, 0). Each write replaces the saved list.
            // K6PM writes only ShownSensorIndexs and the other models write only
            // ShownFeaturesIndexes, so the list for the other kind is left as it was.
            if (this.DeviceModel == Models.K6PM)
            {
                List<KeyValuePair<int, int>> itemAndSegments = new();

                for (int sensorIndex = 0; sensorIndex < this.LoggingTargetSensorItems.Count; sensorIndex++)
                {
                    for (int segmentIndex = 0; segmentIndex < this.LoggingTargetSensorItems[sensorIndex].ListSegment.Count; segmentIndex++)
                    {
                        if (this.LoggingTargetSensorItems[sensorIndex].ListSegment[segmentIndex].IsShown)
                        {
                            itemAndSegments.Add(new(sensorIndex, segmentIndex));
                        }
                    }
                }

                this.loggingInfo.ShownSensorIndexs = itemAndSegments;
            }
            else
            {
                List<int> shownIndexes = new();

                for (int index = 0; index < this.LoggingTargetFeatureItems.Count; index++)
                {
                    if (this.LoggingTargetFeatureItems[index].IsShown)
                    {
                        shownIndexes.Add(index);
                    }
                }

                this.loggingInfo.ShownFeaturesIndexes = shownIndexes;
            }

            //ステータス情報に使用するコレクション
            List<int> statusIndexes = new();

            // Status indexes are saved for every model, with the same positions that
            // LoadShownItemsCondition reads back.
            for (int index = 0; index < this.LoggingTargetStatusItems.Count; index++)
            {
                if (this.LoggingTargetStatusItems[index].IsShown)
                {
                    statusIndexes.Add(index);
                }
            }

            this.loggingInfo.ShownStatusesIndexes = statusIndexes;
        }

        /// <summary>
        /// 表示に使う特徴量情報を登録する
        /// </summary>
        private void SetFeaturesChartData()
        {
            try
            {
                // The first two shown items in collection order are drawn, and later shown items
                // are ignored. For example, shown flags false, true, true, true select the items
                // at positions 1 and 2. For K6PM the sensors are walked in order and their
                // segments in order.
                List<LoggingTargetFeatureItem> shownTargets = new();

                if (this.DeviceModel == Models.K6PM)
                {
                    foreach (LoggingTargetSensorItem item in this.LoggingTargetSensorItems)
                    {
                        foreach (LoggingTargetFeatureItem segment in item.ListSegment)
                        {
                            // グラフ表示が２つになったらここで打ち切り
                            if (segment.IsShown)
                            {
                                shownTargets.Add(segment);
                                if (shownTargets.Count == 2)
                                {
                                    break;
                                }
                            }
                        }

                        // グラフ表示が２つになったらここで打ち切り
                        if (shownTargets.Count == 2)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in this.LoggingTargetFeatureItems)
                    {
                        // グラフ表示が２つになったらここで打ち切り
                        if (item.IsShown)
                        {
                            shownTargets.Add(item);
                            if (shownTargets.Count == 2)
                            {
                                break;
                            }
                        }
                    }
                }

                // With nothing shown the chart is left untouched, which is why every caller resets
                // the defaults before calling here.
                if (shownTargets.Count == 0)
                {
                    return;
                }

                AlarmInfo? firstAlarmInfo = null;
                AlarmInfo? secondAlarmInfo = null;
                switch (this.deviceModel)
                {
                    case Models.K7DD:
                        // A K7DD takes alarm levels from the items themselves, which carry
                        // thresholds when they come from analysis results or alarm settings. With
                        // all features the levels are not assigned here. The warning level becomes
                        // the lower line and the critical level the upper line.
                        if (this.IsFromFeaturesAnalysisResults
                            || this.IsFromAlarmSettings)
                        {
                            // 1希望波は下限と上限あり
                            this.LoggingChartViewModel.Features1.LowerAlarmLevel = shownTargets.ElementAtOrDefault(0)?.AlarmThresholds?.WarningLevel;
                            this.LoggingChartViewModel.Features1.HigherAlarmLevel = shownTargets.ElementAtOrDefault(0)?.AlarmThresholds?.CriticalLevel;
                            // 2希望波は下限と上限あり
                            this.LoggingChartViewModel.Features2.LowerAlarmLevel = shownTargets.ElementAtOrDefault(1)?.AlarmThresholds?.WarningLevel;
                            this.LoggingChartViewModel.Features2.HigherAlarmLevel = shownTargets.ElementAtOrDefault(1)?.AlarmThresholds?.CriticalLevel;
                        }

                        // 特徴量データの取得
                        this.SetFeaturesChartDataOnAllFeatures(shownTargets, this.targetK7dd);
                        break;

                    case Models.K7TM:
                        // K7TM, K7GE and K6CM look up the alarm info for each shown feature on the
                        // device, and only after their alarm settings are complete. A null result
                        // leaves that series' levels unchanged.
                        if (this.targetK7tm?.IsAlarmSettingsCompleted ?? false)
                        {
                            // 1希望波は下限と上限あり
                            firstAlarmInfo = this.targetK7tm.GetAlarmInfo(shownTargets.ElementAtOrDefault(0)?.Features); // ログ表示Itemのリストから取得すする
                            if (firstAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features1.LowerAlarmLevel = firstAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features1.HigherAlarmLevel = firstAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                            // 2希望波は下限と上限あり
                            secondAlarmInfo = this.targetK7tm.GetAlarmInfo(shownTargets.ElementAtOrDefault(1)?.Features);
                            if (secondAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features2.LowerAlarmLevel = secondAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features2.HigherAlarmLevel = secondAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                        }

                        // 特徴量データの取得
                        this.SetFeaturesChartDataOnAllFeatures(shownTargets, this.targetK7tm);
                        break;

                    case Models.K7GE:
                        if (this.targetK7ge?.IsAlarmSettingsCompleted ?? false)
                        {
                            // 1希望波は下限と上限あり
                            firstAlarmInfo = this.targetK7ge.GetAlarmInfo(shownTargets.ElementAtOrDefault(0)?.Features);
                            if (firstAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features1.LowerAlarmLevel = firstAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features1.HigherAlarmLevel = firstAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                            // 2希望波は下限と上限あり
                            secondAlarmInfo = this.targetK7ge.GetAlarmInfo(shownTargets.ElementAtOrDefault(1)?.Features);
                            if (secondAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features2.LowerAlarmLevel = secondAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features2.HigherAlarmLevel = secondAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                        }

                        // 特徴量データの取得
                        this.SetFeaturesChartDataOnAllFeatures(shownTargets, this.targetK7ge);
                        break;

                    case Models.K6CM:
                        if (this.targetK6cm?.IsAlarmSettingsCompleted ?? false)
                        {
                            // 1希望波は下限と上限あり
                            firstAlarmInfo = this.targetK6cm.GetAlarmInfo((K6cmFeatures?)shownTargets.ElementAtOrDefault(0)?.Features);
                            if (firstAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features1.LowerAlarmLevel = firstAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features1.HigherAlarmLevel = firstAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                            // 2希望波は下限と上限あり
                            secondAlarmInfo = this.targetK6cm.GetAlarmInfo((K6cmFeatures?)shownTargets.ElementAtOrDefault(1)?.Features);
                            if (secondAlarmInfo is not null)
                            {
                                this.LoggingChartViewModel.Features2.LowerAlarmLevel = secondAlarmInfo?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features2.HigherAlarmLevel = secondAlarmInfo?.AlarmThresholds?.CriticalLevel;
                            }
                        }

                        // 特徴量データの取得
                        this.SetFeaturesChartDataOnAllFeatures(shownTargets, this.targetK6cm);
                        break;

                    case Models.K6PM:
                        // For K6PM every alarm info is compared by Symbol with both shown items.
                        // When several alarm infos match the same item, the last one wins.
                        if ((this.targetK6pm?.IsAlarmSettingsCompleted ?? false) && this.targetK6pm.AlarmInfos is not null && this.targetK6pm.AlarmInfos.Any())
                        {
                            // 1希望波は下限と上限あり
                            foreach (var alarmInfo in this.targetK6pm.AlarmInfos)
                            {
                                if (alarmInfo.Features.Symbol == shownTargets.ElementAtOrDefault(0)?.Features.Symbol) // ログで表示する項目にアラーム設定あり
                                {
                                    this.LoggingChartViewModel.Features1.LowerAlarmLevel = alarmInfo.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features1.HigherAlarmLevel = alarmInfo.AlarmThresholds?.CriticalLevel;
                                }

                                // 2希望波は下限と上限あり
                                if (alarmInfo.Features.Symbol == shownTargets.ElementAtOrDefault(1)?.Features.Symbol) // ログで表示する項目にアラーム設定あり
                                {
                                    this.LoggingChartViewModel.Features2.LowerAlarmLevel = alarmInfo.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features2.HigherAlarmLevel = alarmInfo.AlarmThresholds?.CriticalLevel;
                                }
                            }
                        }

                        // 特徴量データの取得
                        this.SetFeaturesChartDataOnAllFeatures(shownTargets, this.targetK6pm);
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure resets all feature series to their defaults, which also drops values
                // assigned earlier in this call.
                this.LoggingChartViewModel.SetFeaturesDefaultValues();
                return;
            }
        }

        /// <summary>
        /// <see cref="LoggingChartViewModel"/>のステータス情報を設定する
        /// </summary>
        private void SetStatusChartData()
        {
            try
            {
                // The Where query is deferred and runs again for each ElementAtOrDefault call
                // below.
                var shownStatuses = this.LoggingTargetStatusItems.Where(x => x.IsShown);

                // With no shown status, the status series keep their previous values. Callers
                // reset them before calling when needed.
                if (shownStatuses == null || !shownStatuses.Any())
                {
                    return;
                }

                switch (this.deviceModel)
                {
                    case Models.K7DD: // 2ステータス
                        if (this.targetK7dd is null)
                        {
                            return;
                        }

                        // For a K7DD both status series use the device's full timestamp list,
                        // trimmed by GetLimitedData. The values of each series are looked up by
                        // the status name. With one shown status, the second lookup is made with a
                        // null name.
                        this.LoggingChartViewModel.Status1.Name = shownStatuses.ElementAtOrDefault(0)?.Name;
                        this.LoggingChartViewModel.Status1.Values = this.targetK7dd.K7ddStatuses.GetValues(shownStatuses.ElementAtOrDefault(0)?.Name).GetLimitedData(isLogging: this.IsLogging);
                        this.LoggingChartViewModel.Status1.TimeStamps = this.targetK7dd.TimeStamps.GetLimitedData(isLogging: this.IsLogging);

                        this.LoggingChartViewModel.Status2.Name = shownStatuses.ElementAtOrDefault(1)?.Name;
                        this.LoggingChartViewModel.Status2.Values = this.targetK7dd.K7ddStatuses.GetValues(shownStatuses.ElementAtOrDefault(1)?.Name).GetLimitedData(isLogging: this.IsLogging);
                        this.LoggingChartViewModel.Status2.TimeStamps = this.targetK7dd.TimeStamps.GetLimitedData(isLogging: this.IsLogging);
                        break;

                    case Models.K7TM:
                        if (this.targetK7tm is null)
                        {
                            return;
                        }

                        // K7TM values are looked up by key and channel index, and they come with
                        // their own timestamp indexes. Status2 is assigned only when a second
                        // status is shown, otherwise it keeps its previous values.
                        var status1 = shownStatuses.ElementAtOrDefault(0);
                        if (status1 != null)
                        {
                            this.LoggingChartViewModel.Status1.Name = status1.Name;
                            var statusValue1 = this.targetK7tm.Statuses.GetValues(status1.Key, status1.ChannelIndex);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK7tm?.TimeStamps, statusValue1.timeStampIndexes, statusValue1.values);
                        }

                        var status2 = shownStatuses.ElementAtOrDefault(1);
                        if (status2 != null)
                        {
                            this.LoggingChartViewModel.Status2.Name = status2.Name;
                            var statusValue2 = this.targetK7tm.Statuses.GetValues(status2.Key, status2.ChannelIndex);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK7tm?.TimeStamps, statusValue2.timeStampIndexes, statusValue2.values);
                        }

                        break;

                    case Models.K7GE:
                        if (this.targetK7ge is null)
                        {
                            return;
                        }

                        this.LoggingChartViewModel.Status1.Name = shownStatuses.ElementAtOrDefault(0)?.Name;
                        // K7GE, like K6PM below, returns timestamp indexes with the values, so
                        // SetStatusTimeStampsAndValues pairs them with the device's timestamps.
                        var status1value = this.targetK7ge.K7geStatuses.GetValues(shownStatuses.ElementAtOrDefault(0)?.Name);
                        this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK7ge?.TimeStamps, status1value.timeStampIndexes, status1value.values);

                        this.LoggingChartViewModel.Status2.Name = shownStatuses.ElementAtOrDefault(1)?.Name;
                        var status2value = this.targetK7ge.K7geStatuses.GetValues(shownStatuses.ElementAtOrDefault(1)?.Name);
                        this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK7ge?.TimeStamps, status2value.timeStampIndexes, status2value.values);
                        break;

                    case Models.K6CM:
                        // K6CM has no null guard. A null target gives null Values and TimeStamps
                        // through the null-conditional operators instead of an early return.
                        this.LoggingChartViewModel.Status1.Name = shownStatuses.ElementAtOrDefault(0)?.Name;
                        this.LoggingChartViewModel.Status1.Values = this.targetK6cm?.K6cmStatuses.GetValues(shownStatuses.ElementAtOrDefault(0)?.Name).GetLimitedData(isLogging: this.IsLogging);
                        this.LoggingChartViewModel.Status1.TimeStamps = this.targetK6cm?.TimeStamps.GetLimitedData(isLogging: this.IsLogging);

                        this.LoggingChartViewModel.Status2.Name = shownStatuses.ElementAtOrDefault(1)?.Name;
                        this.LoggingChartViewModel.Status2.Values = this.targetK6cm?.K6cmStatuses.GetValues(shownStatuses.ElementAtOrDefault(1)?.Name).GetLimitedData(isLogging: this.IsLogging);
                        this.LoggingChartViewModel.Status2.TimeStamps = this.targetK6cm?.TimeStamps.GetLimitedData(isLogging: this.IsLogging);
                        break;

                    case Models.K6PM:
                        if (this.targetK6pm is null)
                        {
                            return;
                        }

                        this.LoggingChartViewModel.Status1.Name = shownStatuses.ElementAtOrDefault(0)?.Name;
                        var k6pmStatus1Value = this.targetK6pm.K6pmStatuses.GetValues(shownStatuses.ElementAtOrDefault(0)?.Name);
                        this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK6pm?.TimeStamps, k6pmStatus1Value.timeStampIndexes, k6pmStatus1Value.values);

                        this.LoggingChartViewModel.Status2.Name = shownStatuses.ElementAtOrDefault(1)?.Name;
                        var k6pmStatus2Value = this.targetK6pm.K6pmStatuses.GetValues(shownStatuses.ElementAtOrDefault(1)?.Name);
                        this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK6pm?.TimeStamps, k6pmStatus2Value.timeStampIndexes, k6pmStatus2Value.values);
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure resets both status series to their defaults.
                this.LoggingChartViewModel.SetStatusDefaultValues();
                return;
            }
        }

        private void SetDatesForViewArea()
        {
            // The shared view window is the earliest first stamp and the latest last stamp across
            // Features1, Features2 and Status1. Each series is assumed to be in time order. For
            // example, Features1 from 10:00 to 10:05 and Status1 from 09:58 to 10:03, without
            // Features2, give 09:58 to 10:05.
            DateTime firstDate = new();
            DateTime lastDate = new();

            // Without Features1 timestamps, no window is changed.
            if (this.LoggingChartViewModel.Features1.TimeStamps is null || !this.LoggingChartViewModel.Features1.TimeStamps.Any())
            {
                return;
            }

            if (this.LoggingChartViewModel.Status1.TimeStamps is not null && this.LoggingChartViewModel.Status1.TimeStamps.Any())
            {
                // ローカル変数にセット
                if (this.LoggingChartViewModel.Features2.TimeStamps is not null && this.LoggingChartViewModel.Features2.TimeStamps.Any())
                {
                    firstDate = this.LoggingChartViewModel.Features1.TimeStamps.First() < this.LoggingChartViewModel.Features2.TimeStamps.First() ? this.LoggingChartViewModel.Features1.TimeStamps.First() : this.LoggingChartViewModel.Features2.TimeStamps.First();
                    lastDate = this.LoggingChartViewModel.Features1.TimeStamps.Last() > this.LoggingChartViewModel.Features2.TimeStamps.Last() ? this.LoggingChartViewModel.Features1.TimeStamps.Last() : this.LoggingChartViewModel.Features2.TimeStamps.Last();

                    firstDate = firstDate < this.LoggingChartViewModel.Status1.TimeStamps.First() ? firstDate : this.LoggingChartViewModel.Status1.TimeStamps.First();
                    lastDate = lastDate > this.LoggingChartViewModel.Status1.TimeStamps.Last() ? lastDate : this.LoggingChartViewModel.Status1.TimeStamps.Last();
                }
                else
                {
                    firstDate = this.LoggingChartViewModel.Features1.TimeStamps.First() < this.LoggingChartViewModel.Status1.TimeStamps.First() ? this.LoggingChartViewModel.Features1.TimeStamps.First() : this.LoggingChartViewModel.Status1.TimeStamps.First();
                    lastDate = this.LoggingChartViewModel.Features1.TimeStamps.Last() > this.LoggingChartViewModel.Status1.TimeStamps.Last() ? this.LoggingChartViewModel.Features1.TimeStamps.Last() : this.LoggingChartViewModel.Status1.TimeStamps.Last();
                }
            }
            else
            {
                if (this.LoggingChartViewModel.Features2.TimeStamps is not null && this.LoggingChartViewModel.Features2.TimeStamps.Any())
                {
                    firstDate = this.LoggingChartViewModel.Features1.TimeStamps.First() < this.LoggingChartViewModel.Features2.TimeStamps.First() ? this.LoggingChartViewModel.Features1.TimeStamps.First() : this.LoggingChartViewModel.Features2.TimeStamps.First();
                    lastDate = this.LoggingChartViewModel.Features1.TimeStamps.Last() > this.LoggingChartViewModel.Features2.TimeStamps.Last() ? this.LoggingChartViewModel.Features1.TimeStamps.Last() : this.LoggingChartViewModel.Features2.TimeStamps.Last();
                }
                else
                {
                    // With only Features1 present, only Status1's window is set to Features1's
                    // span, and the feature windows are left as they were. Status2 never gets a
                    // window from this method.
                    this.LoggingChartViewModel.Status1.FirstDateOfViewArea = this.LoggingChartViewModel.Features1.TimeStamps.First();
                    this.LoggingChartViewModel.Status1.LastDateOfViewArea = this.LoggingChartViewModel.Features1.TimeStamps.Last();
                    return;
                }
            }

            // ローカル変数からセット
            this.LoggingChartViewModel.Features1.FirstDateOfViewArea = firstDate;
            this.LoggingChartViewModel.Features1.LastDateOfViewArea = lastDate;

            this.LoggingChartViewModel.Features2.FirstDateOfViewArea = firstDate;
            this.LoggingChartViewModel.Features2.LastDateOfViewArea = lastDate;

            this.LoggingChartViewModel.Status1.FirstDateOfViewArea = firstDate;
            this.LoggingChartViewModel.Status1.LastDateOfViewArea = lastDate;
        }

        /// <summary>
        /// 最後にモニタリングできたデータを呼び出し、LoggingChartを更新する(Features)
        /// </summary>
        /// <param name="monitoringDevice"></param>
        private void SetFeaturesChartDataOnAllFeatures(List<LoggingTargetFeatureItem> shownTargets, IMonitoringDevice? monitoringDevice)
        {
            // The device's logging features are matched by Symbol to the first and second shown
            // items. A symbol that is not found leaves that series unchanged.
            var firstTarget = monitoringDevice?.LoggingTargetFeatures.FirstOrDefault(x => x.Features.Symbol == shownTargets.ElementAtOrDefault(0)?.Features?.Symbol);
            var secondTarget = monitoringDevice?.LoggingTargetFeatures.FirstOrDefault(x => x.Features.Symbol == shownTargets.ElementAtOrDefault(1)?.Features?.Symbol);

            if (firstTarget is not null)
            {
                // For K6PM the display name is taken from the sensor's own feature list with the
                // same Symbol. If several sensors list the symbol, the last match wins.
                if (monitoringDevice is K6pm && monitoringDevice is K6pm k6pm) // センサ
                {
                    foreach (var sensor in k6pm.LoggingTargetFeaturesInfo)
                    {
                        foreach (var feture in sensor.ListFeature)
                        {
                            if (firstTarget.Features.Symbol == feture.Symbol)
                            {
                                this.LoggingChartViewModel.Features1.Name = feture?.Name;
                            }
                        }
                    }
                }
                else
                {
                    this.LoggingChartViewModel.Features1.Name = firstTarget?.Features.Name;
                }

                this.LoggingChartViewModel.DeviceModel = this.deviceModel; // ログ対象Deviceのモデル情報設定
                this.LoggingChartViewModel.Features1.Features = firstTarget?.Features;

                // K6CM uses the device's full timestamp list and the value list, each trimmed by
                // GetLimitedData, so the two lists are assumed to line up one to one. The other
                // models pair each value with its timestamp index through GetValidData.
                if (monitoringDevice is K6cm) // リストのデータを使用する場合
                {
                    this.LoggingChartViewModel.Features1.TimeStamps = monitoringDevice?.TimeStamps.GetLimitedData(isLogging: this.IsLogging) ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features1.Values = firstTarget?.Values.GetLimitedData(isLogging: this.IsLogging) ?? new List<double>();
                }
                else // サンプリングデータを使用する場合
                {
                    (ICollection<DateTime>? validateTimeStamps, ICollection<double>? validateValues) = monitoringDevice?.TimeStamps.GetValidData(firstTarget?.TimeStampIndexes, firstTarget?.Values, this.IsLogging) ?? default;
                    // A null device or a null result gives nulls here, which are replaced by empty
                    // lists so that the chart never gets null.
                    this.LoggingChartViewModel.Features1.TimeStamps = validateTimeStamps ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features1.Values = validateValues ?? new List<double>();
                }
            }

            if (secondTarget is not null)
            {
                // The second series repeats the first series' steps for the item at position 1.
                if (monitoringDevice is K6pm && monitoringDevice is K6pm k6pm2) // センサ
                {
                    foreach (var sensor in k6pm2.LoggingTargetFeaturesInfo)
                    {
                        foreach (var feture in sensor.ListFeature)
                        {
                            if (secondTarget.Features.Symbol == feture.Symbol)
                            {
                                this.LoggingChartViewModel.Features2.Name = feture?.Name;
                            }
                        }
                    }
                }
                else
                {
                    this.LoggingChartViewModel.Features2.Name = secondTarget?.Features.Name;
                }

                this.LoggingChartViewModel.DeviceModel = this.deviceModel; // ログ対象Deviceのモデル情報設定
                this.LoggingChartViewModel.Features2.Features = secondTarget?.Features;

                if (monitoringDevice is K6cm) // リストのデータを使用する場合
                {
                    this.LoggingChartViewModel.Features2.TimeStamps = monitoringDevice?.TimeStamps.GetLimitedData(isLogging: this.IsLogging) ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features2.Values = secondTarget?.Values.GetLimitedData(isLogging: this.IsLogging) ?? new List<double>();
                }
                else
                {
                    (ICollection<DateTime>? validateTimeStamps, ICollection<double>? validateValues) = monitoringDevice?.TimeStamps.GetValidData(secondTarget?.TimeStampIndexes, secondTarget?.Values, this.IsLogging) ?? default;
                    this.LoggingChartViewModel.Features2.TimeStamps = validateTimeStamps ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features2.Values = validateValues ?? new List<double>();
                }
            }
        }

        private void SetStatusTimeStampsAndValues(LoggingChartViewModel.StatusChartItem item, List<DateTime>? timeStamps, IEnumerable<int> timeStampIndexes, IEnumerable<int> values)
        {
            // Without values, both lists are set to empty and the timestamps are ignored.
            if (values.Any() == false)
            {
                item.TimeStamps = new List<DateTime>();
                item.Values = new List<int>();
                return;
            }

            // With timestamp indexes, GetValidData pairs each value with the stamp at its index.
            // Without them, the timestamp and value lists are trimmed separately and are assumed
            // to be aligned by position.
            if (timeStampIndexes.Any())
            {
                (ICollection<DateTime>? validateTimeStamps, ICollection<int>? validateValues) = timeStamps.GetValidData(timeStampIndexes, values, this.IsLogging);
                item.TimeStamps = validateTimeStamps ?? new List<DateTime>();
                item.Values = validateValues ?? new List<int>();
            }
            else
            {
                item.TimeStamps = timeStamps.GetLimitedData(isLogging: this.IsLogging) ?? new List<DateTime>();
                item.Values = values.GetLimitedData(isLogging: this.IsLogging) ?? new List<int>();
            }
        }

        /// <summary>
        /// ロギングの目玉を押下時のコマンドを行うコマンドが押された時に実行される操作
        /// </summary>
        private void OnEyeExpanderClicked()
        {
            // グラフの表示を元に戻す
            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            // The reset clears series that are no longer shown, and UpdateChartData then refills
            // only the current selection.
            this.LoggingChartViewModel.SetStatusDefaultValues();

            this.UpdateChartData();
        }

        private bool HandleMemoryUsageError(CommunicationResults<Exception> results)
        {
            // メモリ積み上げ例外はどのスレッドから発生しても1回だけアラートを出したい
            lock (this.lockObjectForMemoryUsage)
            {
                // The check and the set happen together under the lock, so when several device
                // tasks report out-of-memory, only the first one shows the alert until the next
                // start resets the flag.
                if (this.isMemoryException is false && results.Option is OutOfMemoryException)
                {
                    this.isMemoryException = true;
                    this.ShowMemoryUsageAlart();
                    return true;
                }
            }

            // The flag is read outside the lock and is true if any earlier result already raised
            // the alert.
            return this.isMemoryException;
        }
        #endregion
    }
}
