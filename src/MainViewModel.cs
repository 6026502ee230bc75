/*
 * Coordinates the main window: which view model fills the content area, up to two stacked modal
 * popups, and the title bar text. The startup and home view models are built once in the
 * constructor. The settings, analysis, logging and maintenance-log view models are built anew on
 * each request from home, and their Finished events or the home command switch back. Project open
 * and save events set a status text that is appended to the title, and a timer clears the saved
 * message after three seconds. Most menu commands are disabled while the project service forbids
 * them or a logging run is active.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using System.IO;
using System.Windows.Threading;

namespace DDTool.UI
{
    /// <summary>
    /// Derived properties such as WindowTitleBarText, ShownView and IsModalPopupShown have no
    /// setter, so they must be raised by hand after any of their inputs change, or bound views keep
    /// showing stale values.
    /// </summary>
    public class MainViewModel : PropertyChangeNotifier
    {
        #region Fields
        /// <summary>
        /// 他ViewModel生成時にわたすためにフィールドに残しておく
        /// </summary>
        private readonly SharedInstanceContainer serviceContainer;
        private readonly IProjectService projectService;
        private readonly IModalPopupService modalPopupService;

        /// <summary>
        /// These two popup view models are replaced by a new instance on every click of their menu
        /// command.
        /// </summary>
        private Menu.ProjectNameChangeViewModel? projectNameChangeViewModel;
        private Menu.SoftwareInformationViewModel? softwareInformationViewModel;

        /// <summary>
        /// Created once in the constructor and reused for the window's lifetime, so their event
        /// subscriptions are made only once.
        /// </summary>
        private readonly Startup.StartupViewModel startupViewModel;
        private readonly Home.HomeViewModel homeViewModel;
        /// <summary>
        /// Replaced by a new instance on every basic or alarm settings request from home.
        /// </summary>
        private Settings.SettingsViewModel? settingsViewModel;
        private FeaturesAnalysis.FeaturesAnalysisViewModel? analysisViewModel;
        /// <summary>
        /// Stays null until the logging view is first opened. Every canExecute check that reads it
        /// treats null as not logging. The last instance keeps gating commands after its view is
        /// left.
        /// </summary>
        private Logging.LoggingViewModel? loggingViewModel;
        private DigitalMaintenanceLog.DigitalMaintenanceLogViewModel? digitalMaintenanceLogViewModel;
        #endregion


        #region Public properties
        /// <summary>
        /// This is derived from the runtime type of ContentViewModel; the ContentViewModel setter
        /// raises its change.
        /// </summary>
        public ViewTypes ShownView { get => GetShownView(); }
        public string WindowTitleBarText { get => GetWindowTitleBarText(); }
        #endregion




        #region Constructors and finalizer

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer"></param>
        internal MainViewModel(SharedInstanceContainer serviceContainer, bool showStartup = true)
        {
            /// Dependency Injection
            this.serviceContainer = serviceContainer;
            projectService = serviceContainer.GetItem<IProjectService>();
            // Hooks the open and save events to projectStateText. The timer these handlers use is
            // a field initializer, so it already exists at this point.
            RegisterProjectServiceEventHandler();

            modalPopupService = serviceContainer.GetItem<IModalPopupService>();

            // First view models of content
            startupViewModel = new(serviceContainer);
            homeViewModel = new(serviceContainer);
            // With showStartup false the window opens on home directly. Either way both view
            // models exist, so later switches reuse them.
            if (showStartup) contentViewModel = startupViewModel;
            else contentViewModel = homeViewModel;

            // 保存完了表示の消去タイマー
            savedStateHideTimer.Tick += (s, e) =>
            {
                // Stopping on the first tick makes the timer one-shot, so the saved message
                // disappears once, three seconds after a successful save.
                savedStateHideTimer.Stop();
                projectStateText = string.Empty;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };


            // These registrations must follow the creation of startupViewModel and homeViewModel,
            // because they subscribe to those instances.
            RegisterModalPopupServiceEventHandler();
            RegisterStartupViewModelEventHandler();
            RegisterHomeViewModelEventHandler();
        }

        /// <summary>
        /// プロジェクトの開閉の保存状態にかかわるイベントハンドラの登録
        /// </summary>
        private void RegisterProjectServiceEventHandler()
        {
            // Project Open
            projectService.ProjectOpenPreExecute += (s, e) =>
            {
                // The opening text stays until ProjectOpenPostExecute clears it. That handler
                // clears it whatever the outcome, because it ignores its argument.
                projectStateText = ResourceManagers.GetApplicationString("ProjectOpening");
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            projectService.ProjectOpenPostExecute += (s, e) =>
            {
                projectStateText = string.Empty;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            // Project Save
            projectService.ProjectSavePreExecute += (s, e) =>
            {
                // Stops a hide tick still pending from an earlier save, which would otherwise
                // erase the saving text within three seconds.
                savedStateHideTimer.Stop();
                projectStateText = ResourceManagers.GetApplicationString("ProjectSaving");
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };

            projectService.ProjectSavePostExecute += (s, e) =>
            {
                // e is the save result. True shows the saved text and starts the three-second hide
                // timer. False shows the failure text with the timer stopped, so that text stays
                // until the next project open or save event.
                if (e)
                {
                    projectStateText = ResourceManagers.GetApplicationString("ProjectSaved");
                    RaisePropertyChanged(nameof(WindowTitleBarText));
                    savedStateHideTimer.Start();
                }
                else
                {
                    savedStateHideTimer.Stop();
                    projectStateText = ResourceManagers.GetApplicationString("ProjectSaveFailed");
                    RaisePropertyChanged(nameof(WindowTitleBarText));
                }
            };
        }

        #region Project save state (field & properpties)
        private string projectStateText = string.Empty;
        /// <summary>
        /// The interval is new TimeSpan(0, 0, 3), which is three seconds. A DispatcherTimer ticks
        /// on the dispatcher thread, so its Tick handler can touch bound properties directly.
        /// </summary>
        private readonly DispatcherTimer savedStateHideTimer = new()
        { Interval = new(0, 0, 3) };

        /// <summary>
        /// ウィンドウのタイトルバーに表示する文字列を取得
        /// </summary>
        /// <returns></returns>
        private string GetWindowTitleBarText()
        {
            // Two tests, an empty project name and an empty state text, give four shapes. Take app
            // name A, project P and state S. Without a project the result is "A" or "A  - S"; with
            // a project it is "A  |  P" or "A  |  P  - S".
            if (projectService.Project.Name == string.Empty)
            {
                if (projectStateText == string.Empty)
                {
                    return projectService.ApplicationName;
                }
                else
                {
                    return $"{projectService.ApplicationName}  - {projectStateText}";
                }
            }
            else
            {
                if (projectStateText == string.Empty)
                {
                    return $"{projectService.ApplicationName}  |  {projectService.Project.Name}";
                }
                else
                {
                    return $"{projectService.ApplicationName}  |  {projectService.Project.Name}  - {projectStateText}";
                }
            }
        }
        #endregion

        /// <summary>
        /// contentViewModelからどのビューが表示されているか取得する
        /// </summary>
        /// <returns></returns>
        private ViewTypes GetShownView()
        {
            // Each test matches the runtime type of the content view model, in this order. Null or
            // any other type falls through to Startup.
            if (ContentViewModel is Startup.StartupViewModel) return ViewTypes.Startup;
            if (ContentViewModel is Home.HomeViewModel) return ViewTypes.Home;
            if (ContentViewModel is Settings.SettingsViewModel) return ViewTypes.Settings;
            if (ContentViewModel is FeaturesAnalysis.FeaturesAnalysisViewModel) return ViewTypes.Analysis;
            if (ContentViewModel is Logging.LoggingViewModel) return ViewTypes.Logging;
            if (ContentViewModel is DigitalMaintenanceLog.DigitalMaintenanceLogViewModel) return ViewTypes.DigitalMaintenanceLog;

            return ViewTypes.Startup;
        }

        /// <summary>
        /// ウィンドウの画面状態
        /// </summary>
        public enum ViewTypes
        {
            Startup,
            Home,
            Settings,
            Analysis,
            Logging,
            DigitalMaintenanceLog
        }


        /// <summary>
        /// モーダルポップアップの表示サービスのイベントハンドラの登録
        /// </summary>
        private void RegisterModalPopupServiceEventHandler()
        {
            modalPopupService.PopupWindowShowRequested += (s, e) =>
            {
                // Only the DetailSettingSensorViewModel type triggers the second slot. If any
                // other popup is in the first slot, the new one overwrites it and the earlier
                // popup leaves the view without a close event.
                if (ModalPopupViewModel is not null && ModalPopupViewModel is Settings.BasicSettings.ModalPopup.DetailSettingSensorViewModel)
                {//ModalPopupViewModelに「センサ詳細設定」があるとき、それの下に表示できるようModalPopup2を使用
                    ModalPopup2ViewModel = e.PopupWindowViewModel;
                }
                else
                {
                    ModalPopupViewModel = e.PopupWindowViewModel;
                }
                // IsModalPopupShown reads only the first slot, so filling the second slot leaves
                // it true and this raise only re-notifies.
                RaisePropertyChanged(nameof(IsModalPopupShown));

                // ポップアップのViewModelがCloseRequestedを発したときにポップアップを閉じる
                e.PopupWindowViewModel.CloseRequested += (a, d) =>
                {
                    // The handler does not check which popup raised the close. If the sensor popup
                    // is below and the second slot is filled, the second slot is emptied first; in
                    // every other state the first slot is cleared.
                    if (ModalPopup2ViewModel is not null && ModalPopupViewModel is Settings.BasicSettings.ModalPopup.DetailSettingSensorViewModel)
                    {
                        ModalPopup2ViewModel = null;//先にModalPopup2をclose
                    }
                    else
                    {
                        ModalPopupViewModel = null;//ないときはModalPopupをclose
                    }
                    RaisePropertyChanged(nameof(IsModalPopupShown));
                };
            };
        }


        /// <summary>
        /// StratupViewModelのイベント登録
        /// </summary>
        private void RegisterStartupViewModelEventHandler()
        {
            // 起動が完了([Create] or [Open] の結果、プロジェクトが作成あるいは開かれた)ときの処理
            startupViewModel.StartupFinished += (s, e) =>
            {
                // Startupを表示している状態で起動が完了して開かれた場合で、 Tutrialの表示中の場合には、tutrail画面を閉じる。
                ModalPopupViewModel = null;
                // The ContentViewModel setter raises ShownView and CanBackToHome. The title must
                // still be raised by hand, because opening or creating a project changed the
                // project name.
                ContentViewModel = homeViewModel;
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };
        }

        /// <summary>
        /// HomeViewModelのイベント登録
        /// </summary>
        private void RegisterHomeViewModelEventHandler()
        {
            // 基本設定の表示要求
            homeViewModel.BasicSettingsViewRequest += (s, e) =>
            {
                // The sender, not the event args, carries the monitoring condition id. A sender of
                // any other type leaves the view unchanged; the same holds for the alarm and
                // maintenance-log requests.
                if (s is Guid)
                {
                    Guid monitoringConditionId = (Guid)s;
                    // The third argument is true here and false for the alarm request. Only this
                    // path forwards EnableUIControlChanged into EnableUIControl.
                    settingsViewModel = new(serviceContainer, monitoringConditionId, true);
                    settingsViewModel.Finished += (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };
                    settingsViewModel.EnableUIControlChanged += (sn, ev) =>
                    {
                        EnableUIControl = ev;
                    };
                    ContentViewModel = settingsViewModel;
                }
            };

            // アラーム設定の表示要求
            homeViewModel.AlarmSettingsViewRequest += (s, e) =>
            {
                if (s is Guid)
                {
                    Guid monitoringConditionId = (Guid)s;

                    // No EnableUIControlChanged handler is attached on this path, so
                    // EnableUIControl keeps whatever value it last had.
                    settingsViewModel = new(serviceContainer, monitoringConditionId, false);
                    settingsViewModel.Finished += (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };
                    ContentViewModel = settingsViewModel;
                }
            };


            // Analysis表示要求
            homeViewModel.AnalysisViewRequest += (s, e) =>
            {
                // The sender is a pair of Guids, passed as the second and third constructor
                // arguments. The event args are passed as the fourth.
                if (s is Tuple<Guid, Guid> info)
                {
                    analysisViewModel = new(serviceContainer, info.Item1, info.Item2, e);
                    analysisViewModel.Finished += (sn, ev) =>
                    {
                        ContentViewModel = homeViewModel;
                    };
                    ContentViewModel = analysisViewModel;
                }
            };

            // Logging表示要求
            homeViewModel.LoggingViewRequest += (s, e) =>
            {
                // A fresh logging view model replaces any earlier one. It gets no Finished
                // handler, so the user returns through HomeClickedCommand.
                loggingViewModel = new(serviceContainer);
                ContentViewModel = loggingViewModel;

                // This is called after the content switch, when the logging view is already the
                // content.
                loggingViewModel.ShowLoggingPrecaution();
            };

            // 保全台帳表示要求
            homeViewModel.DigitalMaintenanceLogViewRequest += (s, e) =>
            {
                if (s is Guid)
                {
                    Guid monitoringConditionId = (Guid)s;
                    // As with logging, no Finished handler is attached, so returning to home goes
                    // through HomeClickedCommand.
                    digitalMaintenanceLogViewModel = new(serviceContainer, monitoringConditionId);
                    ContentViewModel = digitalMaintenanceLogViewModel;
                }
            };
        }

        #endregion




        #region Commands

        #region [Save project]Command

        public DelegateCommand SaveProjectClickedCommand
        {
            get
            {
                // Built once on first read and then cached. canExecute requires the project
                // service to allow saving and no active logging run.
                saveProjectClickedCommand ??= new(
                    () => OnSaveProjectClicked(),
                    () => projectService.CanSave() && loggingViewModel?.IsLogging != true);
                return saveProjectClickedCommand;
            }
        }
        private DelegateCommand? saveProjectClickedCommand;

        /// <summary>
        /// プロジェクト保存ボタン押したとき
        /// </summary>
        private void OnSaveProjectClicked()
        {
            // Title feedback comes from the ProjectSave events handled in
            // RegisterProjectServiceEventHandler, not from here.
            projectService.Save();
        }

        #endregion

        #region [ProjectNameChange]Command

        public DelegateCommand ChangeProjectNameClickedCommand
        {
            get
            {
                // Besides operability and logging, renaming is also blocked while the startup
                // screen is shown.
                changeProjectNameClickedCommand ??= new(
                    () => OnChangeProjectNameClicked(),
                    () => projectService.CanOperate is true && ShownView != ViewTypes.Startup && loggingViewModel?.IsLogging != true);
                return changeProjectNameClickedCommand;
            }
        }
        private DelegateCommand? changeProjectNameClickedCommand;

        /// <summary>
        /// プロジェクト名変更のボタンを押したとき
        /// </summary>
        private void OnChangeProjectNameClicked()
        {
            projectNameChangeViewModel = new(serviceContainer);
            // The title is re-read when the popup requests close, which picks up a name changed
            // through it.
            projectNameChangeViewModel.CloseRequested += (s, e) =>
            {
                RaisePropertyChanged(nameof(WindowTitleBarText));
            };
            modalPopupService.ShowModalPopup(this, projectNameChangeViewModel);
        }
        #endregion

        #region [Close]Command
        /// <summary>
        /// 閉じるボタンを押した時に発火するイベント
        /// </summary>
        internal Action? CloseWindow;

        public DelegateCommand CloseClickedCommand
        {
            get
            {
                closeClickedCommand ??= new(
                    action: () =>
                    {
                        // If CloseWindow is null the command does nothing, so the window has to
                        // assign the action.
                        CloseWindow?.Invoke();
                    },
                    canExecute: () => projectService.CanOperate && loggingViewModel?.IsLogging != true);
                return closeClickedCommand;
            }
        }
        private DelegateCommand? closeClickedCommand;
        #endregion

        #region [UsersManual]Command

        public DelegateCommand UsersManualClickedCommand
        {
            get
            {
                usersManualClickedCommand ??= new(
                    () => OnUsersManualClicked(),
                    () => CanOpenUsersManual());
                return usersManualClickedCommand;
            }
        }
        private DelegateCommand? usersManualClickedCommand;

        /// <summary>
        /// [ユーザーマニュアル] ボタンが押されたとき
        /// ユーザーマニュアルファイルを含むフォルダをエクスプローラで表示する
        /// </summary>
        private static void OnUsersManualClicked()
        {
            // AppContext.BaseDirectory normally ends with a separator, so GetDirectoryName only
            // drops it. For example, "C:\App\" gives "C:\App", and the manual path becomes
            // "C:\App\UsersManual.pdf".
            string? appDir = Path.GetDirectoryName(AppContext.BaseDirectory);
            if (appDir is null) return;
            string filePath = Path.Combine(appDir, "UsersManual.pdf");
            // A missing file ends the click without any message. The same existence check in
            // CanOpenUsersManual keeps the command disabled in that case.
            if (!File.Exists(filePath)) return;

            try
            {
                // The /select, switch opens Explorer with the file highlighted instead of opening
                // the PDF. Any failure to start Explorer is swallowed.
                System.Diagnostics.Process.Start("explorer.exe", "/select," + filePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ユーザーマニュアルファイルが存在するかチェック
        /// </summary>
        private static bool CanOpenUsersManual()
        {
            // This repeats the path build from OnUsersManualClicked, so a change to the file name
            // or folder must be made in both places.
            string? appDir = Path.GetDirectoryName(AppContext.BaseDirectory);
            if (appDir is null) return false;
            return File.Exists(Path.Combine(appDir, "UsersManual.pdf"));
        }
        #endregion

        #region [SoftwareInformation]Command

        public DelegateCommand SoftwareInformationClickedCommand
        {
            get
            {
                softwareInformationClickedCommand ??= new(
                    () => OnSoftwareInformationClicked(),
                    () => projectService.CanOperate && loggingViewModel?.IsLogging != true);
                return softwareInformationClickedCommand;
            }
        }
        private DelegateCommand? softwareInformationClickedCommand;

        /// <summary>
        /// バージョン情報表示ボタンを押したときのコマンドに紐づく処理
        /// </summary>
        private void OnSoftwareInformationClicked()
        {
            // The information view model receives projectService directly, not the service
            // container.
            softwareInformationViewModel = new(projectService);
            modalPopupService.ShowModalPopup(this, softwareInformationViewModel);
        }
        #endregion
        #endregion

        #region ViewModel properties

        public object? ContentViewModel
        {
            get => contentViewModel;
            set
            {
                // ShownView and CanBackToHome are raised only when SetProperty reports a change,
                // so assigning the same view model again sends nothing extra.
                if (SetProperty(ref contentViewModel, value))
                {
                    RaisePropertyChanged(nameof(ShownView));
                    RaisePropertyChanged(nameof(CanBackToHome));
                }
            }
        }
        private object? contentViewModel;

        public object? ModalPopupViewModel
        {
            get => modalPopupViewModel;
            set
            {
                // Only this slot feeds IsModalPopupShown. The second slot's setter raises nothing
                // beyond its own change.
                if (SetProperty(ref modalPopupViewModel, value)) { RaisePropertyChanged(nameof(IsModalPopupShown)); }
            }
        }
        private object? modalPopupViewModel;

        public object? ModalPopup2ViewModel
        {
            get => modalPopup2ViewModel;
            set => SetProperty(ref modalPopup2ViewModel, value);
        }
        private object? modalPopup2ViewModel;

        public bool IsModalPopupShown => ModalPopupViewModel is not null;
        #endregion





        /// <summary>
        /// 「ホーム<-戻る」ボタン
        /// </summary>
        public DelegateCommand HomeClickedCommand
        {
            get
            {
                // Enabled only away from Home and Startup and outside a logging run. Because
                // CanBackToHome is raised with every content change, bindings can re-read it.
                homeClickedCommand ??= new(
                    action: () => OnHomeClicked(),
                    canExecute: () => CanBackToHome);

                return homeClickedCommand;
            }
        }

        /// <summary>
        /// Homeへ戻れるかどうかのフラグ
        /// </summary>
        public bool CanBackToHome => ShownView is not (ViewTypes.Home or ViewTypes.Startup) && loggingViewModel?.IsLogging != true;
        private DelegateCommand? homeClickedCommand;

        /// <summary>
        /// 「ホーム<-戻る」ボタンを押したとき
        /// </summary>
        private void OnHomeClicked()
        {
            // The settings page is read before the switch because PostExecuteOnGoHome must run
            // after Home is shown. Only a settings page that is shown now is told; settingsViewModel
            // may be left over from an earlier visit.
            Settings.ISettingsPageViewModel? pageViewModel = ContentViewModel == settingsViewModel ? settingsViewModel?.SettingsContentViewModel?.PageViewModel : null;
            ContentViewModel = homeViewModel;
            pageViewModel?.PostExecuteOnGoHome();
        }




        /// <summary>
        /// UIの有効・無効の制御(SettingsViewModel,SignalIssueFilterSettingViewModel,SignalFilterInvestigateViewModelで利用)
        /// </summary>
        public bool EnableUIControl
        {
            get { return enableUIControl; }
            set
            {
                // Raises the change even when the value is the same.
                enableUIControl = value;
                RaisePropertyChanged(nameof(EnableUIControl));
            }
        }
        /// <summary>
        /// Starts true, so the UI stays enabled until a settings view model reports otherwise.
        /// </summary>
        private bool enableUIControl = true;
    }
}
