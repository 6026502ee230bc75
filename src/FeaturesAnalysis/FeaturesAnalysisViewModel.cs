/*
 * Drives a three-step analysis wizard for one abnormal condition of one machine: data
 * registration, features selection and threshold calculation. The constructor resolves the machine
 * and condition from the project, builds one child view model per page and subscribes to their
 * change events, so a change on a page refreshes the navigation name plates. ShownPage picks which
 * child is exposed through PageViewModel. The Back, Forward and Complete commands step through the
 * pages by their enum values, record completion through the analysis service and raise Finished
 * when the wizard is left. For machine-condition abnormalities, features selection is stepped over
 * and its plate is collapsed.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Resources;
using DDTool.UI.FeaturesAnalysis.DataRegistration;
using DDTool.UI.FeaturesAnalysis.FeaturesSelection;
using DDTool.UI.FeaturesAnalysis.ModalPopup;
using DDTool.UI.FeaturesAnalysis.ThresholdCalculation;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis;

/// <summary>
/// FeaturesAnalysisViewでバインディングするクラス
/// </summary>
internal class FeaturesAnalysisViewModel : PropertyChangeNotifier
{
    /// <summary>
    /// Taken from the container in the constructor and used only to show the finish notification
    /// popup.
    /// </summary>
    private readonly IModalPopupService modalPopupService;
    /// <summary>
    /// Records that features selection or threshold calculation is complete when the user leaves or
    /// completes those pages.
    /// </summary>
    private readonly IFeaturesAnalysisService featuresAnalysisService;

    /// <summary>
    /// Looked up by ID in the constructor and never null afterwards; passed to the service calls,
    /// and its normal-data flag gates the Forward and Complete commands on the first page.
    /// </summary>
    private readonly Machine machine;
    /// <summary>
    /// The condition under analysis; it supplies the displayed names, the completion flags in
    /// FeaturesAnalysisResults and the classification that decides whether features selection is
    /// skipped.
    /// </summary>
    private readonly AbnormalCondition abnormalCondition;

    /// <summary>
    /// パーツ名
    /// </summary>
    public string PartsName => this.abnormalCondition.PartsName;
    /// <summary>
    /// 異常名
    /// </summary>
    public string AbnormalName => this.abnormalCondition.AbnormalName;

    /// <summary>
    /// データ登録のみかどうか
    /// </summary>
    public bool IsOnlyDataRegistration { get; }

    /// <summary>
    /// Backing list of all three plates, collapsed ones included; it stays null until NamePlates is
    /// first read, and ApplayNamePlatesChange then updates its items in place.
    /// </summary>
    private ObservableCollection<NamePlate>? namePlates;
    /// <summary>
    /// ナビゲーション表示のオブジェクトコレクション（折りたたみ要素を除く）
    /// </summary>
    public ObservableCollection<NamePlate> NamePlates
    {
        get
        {
            // Built lazily on the first read, so it takes the completion, highlight and collapse
            // state of that moment; later changes arrive through ApplayNamePlatesChange.
            this.namePlates ??= this.GetNamePlates();
            // A new filtered collection is returned on every read, so the view only sees plates
            // appear or disappear after a NamePlates change notification.
            return new ObservableCollection<NamePlate>(this.namePlates.Where(x => !x.IsCollapsed));
        }
    }

    /// <summary>
    /// Starts on data registration, which matches the PageViewModel the constructor sets.
    /// </summary>
    private AnalysisPages shownPage = AnalysisPages.DataRegistration;
    /// <summary>
    /// ページ切替の列挙型
    /// </summary>
    public AnalysisPages ShownPage
    {
        get => this.shownPage;
        set
        {
            // SetPageViewModel runs whatever SetProperty does, so assigning the same page selects
            // the same child again.
            SetProperty(ref this.shownPage, value);
            this.SetPageViewModel();
        }
    }

    #region 画面表示用プロパティ
    private readonly DataRegistrationViewModel dataRegistrationViewModel;
    private readonly FeaturesSelectionViewModel featuresSelectionViewModel;
    private readonly ThresholdCalculationViewModel thresholdCalculationViewModel;
    /// <summary>
    /// ユーザコントロール切替用のView
    /// </summary>
    public FeaturesSelectionViewModel FeaturesSelectionViewModel => this.featuresSelectionViewModel;
    /// <summary>
    /// ユーザコントロール切替用のView
    /// </summary>
    public ThresholdCalculationViewModel ThresholdCalculationViewModel => this.thresholdCalculationViewModel;

    /// <summary>
    /// Typed as object because it holds one of the three unrelated child view model types.
    /// </summary>
    private object? pageViewModel;
    /// <summary>
    /// ユーザコントロール切替用のView
    /// </summary>
    public object? PageViewModel
    {
        get => this.pageViewModel;
        set => SetProperty(ref this.pageViewModel, value);
    }
    #endregion

    #region コマンド押下後の処理に関するメソッドなど
    /// <summary>
    /// 完了イベントハンドラ
    /// </summary>
    internal event EventHandler? Finished;
    #endregion

    #region ButtonClickのCommandプロパティとメソッド
    private DelegateCommand? backClickedCommand;
    /// <summary>
    /// Back押下時に実行するコマンド
    /// </summary>
    public DelegateCommand BackClickedCommand
        => this.backClickedCommand ??= new DelegateCommand(() => this.OnBackClicked(), () => true);

    private DelegateCommand? forwardClickedCommand;
    /// <summary>
    /// 次へ押下時に実行するコマンド
    /// </summary>
    public DelegateCommand ForwardClickedCommand
        => this.forwardClickedCommand ??= new DelegateCommand(() => this.OnForwardClicked(), () => this.CanForward());

    private DelegateCommand? completeClickedCommand;
    /// <summary>
    /// 完了押下時に実行するコマンド
    /// </summary>
    public DelegateCommand CompleteClickedCommand
        => this.completeClickedCommand ??= new DelegateCommand(() => this.OnCompleteClicked(), () => this.CanForward());
    #endregion

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// <param name="serviceContainer">SharedInstanceContainerインスタンス</param>
    /// <param name="machineAndDeviceId">機械・監視デバイスID</param>
    /// <param name="abnormalConditionId">異常状態ID</param>
    /// <param name="option">DataRegistration/FeaturesExtraction</param>
    internal FeaturesAnalysisViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, Guid abnormalConditionId, string option)
    {
        this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();

        #region データ登録ページのViewMdelインスタンスを初期化
        var projectService = serviceContainer.GetItem<IProjectService>();
        var machineAndMonitoringDevices = projectService.Project.MachineAndMonitoringDevices;
        // GetItem can give null for an unknown ID, and the null-conditional chain carries that
        // into both locals instead of throwing here.
        var machine = machineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
        var abnormalCondition = machine?.AbnormalConditions.GetItem(abnormalConditionId);

        // Both lookups must succeed; a missing machine or condition stops construction with an
        // exception, so later members use the fields without null checks.
        if (machine == null || abnormalCondition == null)
        {
            throw new ArgumentNullException();
        }

        this.machine = machine;
        this.abnormalCondition = abnormalCondition;
        // Only the exact string "DataRegistration" turns on data-registration-only mode; any other
        // option value leaves the full wizard.
        this.IsOnlyDataRegistration = option == "DataRegistration";
        #endregion

        // 画面表示用インスタンスの初期化
        this.dataRegistrationViewModel = new DataRegistrationViewModel(serviceContainer, machineAndDeviceId, abnormalConditionId, this.IsOnlyDataRegistration);

        // All three children are built up front and kept for this view model's lifetime, so
        // switching pages keeps each page's state.
        this.featuresSelectionViewModel = new FeaturesSelectionViewModel(serviceContainer, machineAndDeviceId, abnormalConditionId);

        this.thresholdCalculationViewModel = new ThresholdCalculationViewModel(serviceContainer, machineAndDeviceId, abnormalConditionId);

        // 子ViewModelのイベントハンドラを登録
        this.RegisterPageViewModelEventHandler();

        // プロパティの初期化
        this.pageViewModel = this.dataRegistrationViewModel;
    }

    /// <summary>
    /// 下位ユーザコントロールの変更をActivityに反映するハンドラの登録
    /// </summary>
    private void RegisterPageViewModelEventHandler()
    {
        // データ登録ページ
        this.dataRegistrationViewModel.PropertyChanged += (s, e) =>
        {
            // Any property change on the data registration page, whichever property it is,
            // refreshes the completion and highlight state of the plates.
            this.ApplayNamePlatesChange();
        };

        // 特徴量選択ページ
        this.featuresSelectionViewModel.SelectedItemChanged += (s, e) =>
        {
            this.ApplayNamePlatesChange();
        };

        // 閾値算出ページ
        this.thresholdCalculationViewModel.AlarmLevelChanged += (s, e) =>
        {
            this.ApplayNamePlatesChange();
        };
    }

    #region NamePlates専用メソッド
    // 各ページの名称定数
    private readonly string dataRegistrationName = ResourceManagers.GetApplicationString(nameof(DataRegistration));
    /// <summary>
    /// Plate names come from the application resources and also serve as lookup keys in
    /// ApplayNamePlatesChange.
    /// </summary>
    private readonly string featuresSelectionName = ResourceManagers.GetApplicationString(nameof(FeaturesSelection));
    private readonly string thresholdCalculationName = ResourceManagers.GetApplicationString(nameof(ThresholdCalculation));

    /// <summary>
    /// 「ナビゲーションバー1要素」を初期化します。
    /// </summary>
    /// <returns>NavigationBar1要素群</returns>
    private ObservableCollection<NamePlate> GetNamePlates()
        => new()
        {
            new NamePlate(this.dataRegistrationName, abnormalCondition.FeaturesAnalysisResults.IsDataRegistrationCompleted, this.ShownPage == AnalysisPages.DataRegistration, false),
            new NamePlate(this.featuresSelectionName, abnormalCondition.FeaturesAnalysisResults.IsFeaturesSelectionCompleted, this.ShownPage == AnalysisPages.FeaturesSelection, this.IsOnlyDataRegistration || this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition), // 機械状態の場合は折りたたみ
            new NamePlate(this.thresholdCalculationName, abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted, this.ShownPage == AnalysisPages.ThresholdCalculation, this.IsOnlyDataRegistration)
        };

    /// <summary>
    /// NamePlate要素の状態を再設定後、画面に反映する
    /// </summary>
    private void ApplayNamePlatesChange()
    {
        // There is nothing to update before NamePlates has been read once, because the lazy build
        // in the getter already reads the current state.
        if (this.namePlates == null)
        {
            return;
        }

        // Plates are found by their resource name; First throws InvalidOperationException if no
        // plate has that name.
        var dataRegistrationItem = this.namePlates.First(n => n.Name == this.dataRegistrationName);
        dataRegistrationItem.IsCompleted = abnormalCondition.FeaturesAnalysisResults.IsDataRegistrationCompleted;
        dataRegistrationItem.IsHighlighted = this.ShownPage == AnalysisPages.DataRegistration;

        var featuresSelectionItem = this.namePlates.First(n => n.Name == this.featuresSelectionName);
        featuresSelectionItem.IsCompleted = abnormalCondition.FeaturesAnalysisResults.IsFeaturesSelectionCompleted;
        featuresSelectionItem.IsHighlighted = this.ShownPage == AnalysisPages.FeaturesSelection;
        // The collapse state is worked out again here by the same rule GetNamePlates uses.
        featuresSelectionItem.IsCollapsed = this.IsOnlyDataRegistration || this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition; // 機械状態の場合は折りたたみ

        var thresholdCalculationItem = this.namePlates.First(n => n.Name == this.thresholdCalculationName);
        thresholdCalculationItem.IsCompleted = abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted;
        thresholdCalculationItem.IsHighlighted = this.ShownPage == AnalysisPages.ThresholdCalculation;
        thresholdCalculationItem.IsCollapsed = this.IsOnlyDataRegistration;

        // A single notification makes the view read NamePlates again, which rebuilds the filtered
        // collection.
        this.RaisePropertyChanged(nameof(this.NamePlates));
    }
    #endregion

    #region ページ切替コントロールのプロパティ変更処理
    /// <summary>
    /// ページをスイッチ
    /// </summary>
    private void SetPageViewModel()
    {
        // A page value other than these three leaves PageViewModel unchanged.
        if (this.ShownPage == AnalysisPages.DataRegistration)
        {
            this.PageViewModel = this.dataRegistrationViewModel;
        }
        else if (this.ShownPage == AnalysisPages.FeaturesSelection)
        {
            this.PageViewModel = this.featuresSelectionViewModel;
        }
        else if (this.ShownPage == AnalysisPages.ThresholdCalculation)
        {
            this.PageViewModel = this.thresholdCalculationViewModel;
        }
    }
    #endregion

    #region ボタン押下後の挙動
    /// <summary>
    /// 「戻る」ボタンをクリックしたときの処理
    /// </summary>
    private void OnBackClicked()
    {
        // Pages are stepped by the enum's integer value, one step per page.
        var switchedPage = (int)this.ShownPage - 1;

        // 機械状態は折りたたむ
        if (this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            // For a machine-condition abnormality the step becomes two, which skips features
            // selection; with values 0 to 2, going back from 2 gives 2 - 1 - 1 = 0, and going back
            // from 0 gives -2, which leaves the wizard.
            switchedPage--;
        }

        if (switchedPage < 0)
        {
            // 異常ごとの影響度解析画面へ戻る
            this.Finished?.Invoke(this, EventArgs.Empty);
            return;
        }

        // Setting ShownPage swaps the shown child; the plates are refreshed afterwards so the
        // highlight follows the new page.
        this.ShownPage = (AnalysisPages)Enum.ToObject(typeof(AnalysisPages), switchedPage);
        this.ApplayNamePlatesChange();
    }

    /// <summary>
    /// 「次へ」ボタンをクリックしたときの処理
    /// </summary>
    private void OnForwardClicked()
    {
        // Completion is recorded for the page being left before stepping on; leaving data
        // registration records nothing here.
        if (this.ShownPage == AnalysisPages.FeaturesSelection)
        {
            this.featuresAnalysisService.CompleteFeaturesSelection(this.machine, this.abnormalCondition.Id);
        }
        else if (this.ShownPage == AnalysisPages.ThresholdCalculation)
        {
            this.featuresAnalysisService.CompleteAlarmThresholdCalculation(this.machine, this.abnormalCondition.Id);
            // The finish popup is shown before the page step, and stepping past the last page then
            // raises Finished.
            this.ShowResultNotification();
        }

        var switchedPage = (int)this.ShownPage + 1;

        // 機械状態は特徴量選択を折りたたむ
        if (this.abnormalCondition.AbnormalDataClassification == AbnormalDataClassifications.MachineCondition)
        {
            // With values 0 to 2, going forward from 0 for a machine condition gives 0 + 1 + 1 =
            // 2, which lands after features selection.
            switchedPage++;
        }

        // Going past the last page leaves the wizard rather than showing a page.
        if (switchedPage >= Enum.GetNames(typeof(AnalysisPages)).Length)
        {
            // 異常ごとの影響度解析画面へ戻る
            this.Finished?.Invoke(this, EventArgs.Empty);
            return;
        }

        this.ShownPage = (AnalysisPages)Enum.ToObject(typeof(AnalysisPages), switchedPage);
        this.ApplayNamePlatesChange();
    }

    /// <summary>
    /// 「完了」ボタンをクリックしたときの処理
    /// </summary>
    private void OnCompleteClicked()
    {
        // Only the threshold calculation page records completion here; completing from any other
        // page just refreshes the bindings and leaves the wizard.
        if (this.ShownPage == AnalysisPages.ThresholdCalculation)
        {
            this.featuresAnalysisService.CompleteAlarmThresholdCalculation(this.machine, this.abnormalCondition.Id);
            this.ShowResultNotification();
        }

        this.RaisePropertyChanged(null); // 全プロパティの変更を通知

        // 異常ごとの影響度解析画面へ戻る
        this.Finished?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// 「次へ」、「完了を」クリックできるかの可否判断
    /// </summary>
    /// <returns>クリック可能な場合はtrue</returns>
    private bool CanForward()
    {
        // Passed as the second delegate of both the Forward and Complete commands.
        if (this.ShownPage == AnalysisPages.DataRegistration)
        {
            // 機械状態の特徴量比較の場合は
            if (this.dataRegistrationViewModel.IsOnlyMachineConditionData)
            {
                // This comparison needs abnormal machine-condition data instead of general
                // abnormal data; normal data on the machine is required in both branches.
                return (this.machine.IsNormalDataRegistered && this.abnormalCondition.IsAbnormalMachineConditionDataRegistered); // 機械状態のみ判定
            }
            else
            {
                return (this.machine.IsNormalDataRegistered && this.abnormalCondition.IsAbnormalDataRegistered);
            }
            
        }
        else if (this.ShownPage == AnalysisPages.FeaturesSelection)
        {
            return this.featuresSelectionViewModel.IsAnySelected; // 選択された特徴量が0の場合は次に進めない
        }
        else if (this.ShownPage == AnalysisPages.ThresholdCalculation)
        {
            return true;
        }

        // Any other page value turns both commands off.
        return false;
    }

    /// <summary>
    /// ポップアップでユーザに解析終了を通知する
    /// </summary>
    private void ShowResultNotification()
    {
        // Called after threshold calculation has been recorded, from both the Forward and the
        // Complete handlers.
        this.modalPopupService.ShowModalPopup(this, new AnalysisFinishConfirmationViewModel());
    }
    #endregion
}
