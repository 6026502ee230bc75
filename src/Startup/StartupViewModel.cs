/*
 * Backs the startup screen and ends startup by raising StartupFinished. Opening a project raises
 * it at once when the project service reports success. Creating a project goes through the
 * creation popup and then the tutorial popup, and raises it only when the tutorial requests close.
 * Both popup view models are built once and reused every time they are shown.
 */
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Startup
{
    internal class StartupViewModel : PropertyChangeNotifier
    {
        private readonly IModalPopupService modalPopupService;
        private readonly IProjectService projectService;
        private readonly ModalPopup.ProjectCreationViewModel projectCreationViewModel;
        /// <summary>
        /// A single tutorial instance, so its one CloseRequested subscription covers every time it
        /// is shown.
        /// </summary>
        private readonly ModalPopup.TutorialViewModel tutorialViewModel = new();

        /// <summary>
        /// 起動が完了(CreateNewProjectまたはLoadProjectした)ときに発火するイベント
        /// </summary>
        public event EventHandler? StartupFinished;


        public string SoftwareName => projectService.ApplicationName;
        public string Version => projectService.ApplicationVersionText;



        internal StartupViewModel(SharedInstanceContainer serviceContainer)
        {
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            projectService = serviceContainer.GetItem<IProjectService>();

            projectCreationViewModel = new(serviceContainer);

            RegisterModalPopupViewModelEvent();
        }

        private void RegisterModalPopupViewModelEvent()
        {
            projectCreationViewModel.Created += (s, e) =>
            {
                // The tutorial is requested as soon as a project is created, with this startup
                // view model as the requester.
                modalPopupService.ShowModalPopup(this, tutorialViewModel);
            };

            tutorialViewModel.CloseRequested += (s, e) =>
            {
                // Any close request from the tutorial finishes startup, whatever its reason.
                StartupFinished?.Invoke(this, EventArgs.Empty);
            };
        }


        #region Commands

        #region CreateProjectCommand
        public DelegateCommand CreateProjectCommand
        {
            get
            {
                createProjectCommand ??= new(
                    () => OnCreateProjectClicked(),
                    () => true);
                return createProjectCommand;
            }
        }
        private DelegateCommand? createProjectCommand;

        private void OnCreateProjectClicked()
        {
            // The watcher is registered again before showing, because OK or Cancel disposed the
            // previous one. The constructor registered the first one.
            projectCreationViewModel.RegisterFileSystemHandler();
            modalPopupService.ShowModalPopup(this, projectCreationViewModel);
        }
        #endregion


        #region OpenProjectCommand
        public DelegateCommand OpenProjectCommand
        {
            get
            {
                openProjectCommand ??= new(
                    () => OnOpenProjectClicked(),
                    () => true);
                return openProjectCommand;
            }
        }
        private DelegateCommand? openProjectCommand;

        private void OnOpenProjectClicked()
        {
            // The chosen path goes straight to OpenProject. On a false result the startup screen
            // stays and nothing is raised.
            string filePath = CommonDialog.OpenProjecFileDialog();
            if (projectService.OpenProject(filePath))
            {
                StartupFinished?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
        #endregion
    }
}
