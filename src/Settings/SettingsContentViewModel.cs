/*
 * Drives page-by-page navigation through one device's settings pages. A model-specific
 * ISettingPageByModel supplies the pages, their view models and name plates. ShownPage holds the
 * current page, whose integer value is its index, and setting it swaps PageViewModel and refreshes
 * the title. Back and forward step that index through GetPageFromIndex, raise Finished when
 * stepping past either end and run the left page's post hook after the move. Read, write and
 * default commands delegate to the current page's view model, and events from some pages re-check
 * the forward command or toggle EnableUIControl.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.UI.Settings
{
    internal class SettingsContentViewModel : Infrastructure.Utilities.PropertyChangeNotifier
    {
        private BasicSettings.ISettingPageByModel settingPage;
        private readonly Common.PopupWindow.IModalPopupService modalPopupService;
        private readonly Domain.Communication.IModbusCommunicationService modbusCommunicationService;
        /// <summary>
        /// Dispatcher of the thread that built this object; OnStateButtonCompletedChanged queues
        /// command re-evaluation onto it.
        /// </summary>
        private System.Windows.Threading.Dispatcher currentDispatch;
        private object shownPage;
        private Models currentModel;
        private ISettingsPageViewModel pageViewModel;
        private Common.Binding.DelegateCommand? setDefaultValueClickedCommand;
        private Common.Binding.DelegateCommand? readClickedCommand;
        private Common.Binding.DelegateCommand? writeClickedCommand;
        private Common.Binding.DelegateCommand? backClickedCommand;
        private Common.Binding.DelegateCommand? forwardClickedCommand;
        private bool enableUIControl = true;

        internal event EventHandler? Finished;

        internal event EventHandler<bool>? EnableUIControlChanged;

        public bool IsBasicSettings { get; }
        /// <summary>
        /// Recomputed on every read from the current page, so the plates and PageTitle follow
        /// ShownPage.
        /// </summary>
        public List<Common.PageView.NamePlate> NamePlates => settingPage.GetNamePlates(IsBasicSettings, ShownPage);

        public object ShownPage
        {
            get { return this.shownPage; }
            set
            {
                this.SetProperty(ref this.shownPage, value);
                // PageViewModel is replaced only after the page itself changes, so bindings see
                // the new page's view model; PageTitle is raised by hand because it is derived
                // from ShownPage.
                this.PageViewModel = this.settingPage.GetSettingsPageViewModel(IsBasicSettings, this.shownPage);
                this.RaisePropertyChanged(nameof(PageTitle));
            }
        }

        public Models CurrentModel
        {
            get { return this.currentModel; }
            set { this.SetProperty(ref this.currentModel, value); }
        }

        private IMonitoringDevice MonitoringDevice { get; set; }

        /// <summary>
        /// Convert.ToInt32 turns the page value into its index, so a page with value 1 shows the
        /// second plate's name; an index past the plates makes ElementAtOrDefault return null and
        /// the title empty.
        /// </summary>
        public string PageTitle => NamePlates.ElementAtOrDefault(Convert.ToInt32(ShownPage))?.Name ?? string.Empty;

        public bool EnableUIControl
        {
            get => this.enableUIControl;
            set
            {
                this.enableUIControl = value;
                this.RaisePropertyChanged(nameof(this.EnableUIControl));
            }
        }

        public ISettingsPageViewModel PageViewModel
        {
            get { return this.pageViewModel; }
            set { this.SetProperty(ref this.pageViewModel, value); }
        }

        public Common.Binding.DelegateCommand SetDefaultValueClickedCommand
        {
            get
            {
                // These commands ask settingPage for the current page's view model at execution
                // time rather than reading PageViewModel.
                this.setDefaultValueClickedCommand ??= new Common.Binding.DelegateCommand(
                                                            () => { settingPage.GetSettingsPageViewModel(IsBasicSettings, this.ShownPage).SetDefaultValues(); },
                                                            () => true);
                return this.setDefaultValueClickedCommand;
            }
        }

        public Common.Binding.DelegateCommand ReadClickedCommand
        {
            get
            {
                this.readClickedCommand ??= new Common.Binding.DelegateCommand(
                                            () => { settingPage.GetSettingsPageViewModel(IsBasicSettings, this.ShownPage).OnReadClicked(); },
                                            () => true);
                return this.readClickedCommand;
            }
        }

        public Common.Binding.DelegateCommand WriteClickedCommand
        {
            get
            {
                // Enablement comes from CanWrite, which inspects PageViewModel.
                this.writeClickedCommand ??= new Common.Binding.DelegateCommand(
                                            () => { settingPage.GetSettingsPageViewModel(IsBasicSettings, this.ShownPage).OnWriteClicked(); },
                                            CanWrite);
                return this.writeClickedCommand;
            }
        }

        public Common.Binding.DelegateCommand BackClickedCommand
        {
            get
            {
                this.backClickedCommand ??= new Common.Binding.DelegateCommand(
                                            () => { this.OnBackClicked(); },
                                            () => true);
                return this.backClickedCommand;
            }
        }

        public Common.Binding.DelegateCommand ForwardClickedCommand
        {
            get
            {
                // Forward is enabled by the current page's CanForward; the event handlers below
                // call InvalidateCommand so this is read again when that state changes.
                this.forwardClickedCommand ??= new Common.Binding.DelegateCommand(
                                                () => { this.OnProgressClicked(); },
                                                () => settingPage.GetSettingsPageViewModel(IsBasicSettings, this.ShownPage).CanForward);
                return this.forwardClickedCommand;
            }
        }

        internal SettingsContentViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer, BasicSettings.ISettingPageByModel settingPage, Models currentModel, Guid machineAndDeviceId, bool isBasicSettings)
        {
            this.modbusCommunicationService = serviceContainer.GetItem<Domain.Communication.IModbusCommunicationService>();
            this.modalPopupService = serviceContainer.GetItem<Common.PopupWindow.IModalPopupService>();
            var projectService = serviceContainer.GetItem<Application.Project.IProjectService>();
            MonitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;
            this.currentDispatch = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            this.settingPage = settingPage;
            // Page view models are initialised before the event wiring below, which reads them
            // back from settingPage.
            this.settingPage.InitializePageViewModel(serviceContainer, machineAndDeviceId);

            this.IsBasicSettings = isBasicSettings;
            this.CurrentModel = currentModel;

            //state button completedの制御用
            switch (this.settingPage)
            {
                case BasicSettings.K6pmSettingPage k6pmSettingPage:
                    // For K6PM, the alarm page's hyperlink jumps one page ahead, and completion
                    // changes on two pages re-check the forward button.
                    k6pmSettingPage.sensorAlarmSettingsViewModel.OnClickHyperLinkSetting += this.OnClickHyperLinkSetting;
                    k6pmSettingPage.settingSensorViewModel.OnStateButtonCompletedChanged += this.OnStateButtonCompletedChanged;
                    k6pmSettingPage.sensorAlarmSettingsViewModel.OnStateButtonCompletedChanged += this.OnStateButtonCompletedChanged;
                    break;
                case BasicSettings.K7tmSettingPage k7tmSettingPage:
                    {
                        // Always looks up the basic-settings reference resistance page, whatever
                        // isBasicSettings is; if the result is not a
                        // ReferenceResistanceSettingsK7TMViewModel, nothing is wired.
                        var viewModel = this.settingPage.GetSettingsPageViewModel(true, BasicSettings.BasicSettingsPagesK7TM.ReferenceResistance) as BasicSettings.ReferenceResistanceSettingsK7TMViewModel;
                        if (viewModel != null)
                        {
                            // Mirrors the page's flag into EnableUIControl, passes it on to owners
                            // and re-checks the forward button.
                            viewModel.EnableUIControlChanged += (s, e) =>
                            {
                                this.EnableUIControl = e;
                                this.EnableUIControlChanged?.Invoke(this, e);
                                this.ForwardClickedCommand.InvalidateCommand();
                            };
                        }
                    }
                    break;
                default:
                    break;
            }


            var first = this.settingPage.GetFirstPage(isBasicSettings);
            // The fields are set directly, so no change notifications are raised and PageViewModel
            // comes from GetFirstPage rather than GetSettingsPageViewModel.
            this.shownPage = first.Key;
            this.pageViewModel = first.Value;
        }

        private void OnStateButtonCompletedChanged(object? sender, EventArgs e)
        {
            // BeginInvoke queues the invalidation onto the captured dispatcher's thread, so it
            // runs after the raising code returns.
            this.currentDispatch?.BeginInvoke(() =>
            {
                this.ForwardClickedCommand.InvalidateCommand();
            });
        }

        private void OnClickHyperLinkSetting(object? sender, EventArgs e)
        {
            // Moves ahead by exactly one page without UpdateSettingState or the PreExecute and
            // PostExecute hooks that the forward button uses; index 2 becomes index 3.
            var newIndex = Convert.ToInt32(this.ShownPage) + 1;
            this.ShownPage = settingPage.GetPageFromIndex(this.IsBasicSettings, newIndex);
            // With no argument this refreshes every binding.
            this.RaisePropertyChanged();
        }

        private bool CanWrite()
        {
            if (this.IsBasicSettings)
            {
                switch (this.PageViewModel)
                {
                    case BasicSettings.CommunicationSettingsK6ViewModel vm:
                        //エラー時は書き込み自体できなくするガード
                        return vm.VisibleBodySetting == System.Windows.Visibility.Visible &&
                           !vm.AddressBytes.SequenceEqual(System.Net.IPAddress.Any.GetAddressBytes()) &&
                           !vm.WritingIpAddressDuplicated;
                    default:
                        return true;
                }
            }
            else
            {
                return settingPage.CanWrite;
            }
        }

        private void OnBackClicked()
        {
            // Captured before the move because MoveToPreviousPage replaces PageViewModel, so the
            // hook runs on the page that was left, even when the move raised Finished instead.
            var previousViewModel = PageViewModel;

            this.MoveToPreviousPage();

            previousViewModel.PostExecuteOnBack();
        }

        private async void OnProgressClicked()
        {
            // Captured before awaiting, so PreExecuteOnProgress and PostExecuteOnProgress both go
            // to the page being left.
            var currentPageViewModel = this.PageViewModel;

            var canMove = await currentPageViewModel.PreExecuteOnProgress();
            // A false result keeps the current page and skips both UpdateSettingState and the post
            // hook.
            if (!canMove)
            {
                return;
            }

            this.MoveToNextPage();

            currentPageViewModel.PostExecuteOnProgress();
            return;
        }

        private void MoveToPreviousPage()
        {
            // From index 2 this shows index 1; from index 0 it gives -1, which raises Finished
            // instead of changing page.
            var newIndex = Convert.ToInt32(this.ShownPage) - 1;

            if (newIndex < 0)
            {
                //戻れるページがなければ家に帰る
                this.Finished?.Invoke(this, EventArgs.Empty);
                return;
            }

            this.ShownPage = settingPage.GetPageFromIndex(this.IsBasicSettings, newIndex);
            this.RaisePropertyChanged();
        }

        private void MoveToNextPage()
        {
            //橙色のボタンのための処理
            settingPage.UpdateSettingState(this.IsBasicSettings, this.ShownPage);

            // UpdateSettingState above runs before the bounds check, so the page's state is
            // recorded even when this is the last page and Finished is raised.
            var newIndex = Convert.ToInt32(this.ShownPage) + 1;

            //進めるページがなければ家に帰る
            var length = settingPage.GetPageLength(this.IsBasicSettings);

            // With a page length of 4, the indexes run from 0 to 3; leaving index 3 gives 4 > 3
            // and raises Finished.
            if (newIndex > length - 1)
            {
                this.Finished?.Invoke(this, EventArgs.Empty);
                return;
            }

            this.ShownPage = settingPage.GetPageFromIndex(this.IsBasicSettings, newIndex);
            this.RaisePropertyChanged();
        }
    }
}
