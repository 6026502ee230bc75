/*
 * Backs the new-project popup, holding a project name and a target folder that start from project
 * defaults. It shows alerts when the folder is missing or already holds a project folder of that
 * name. A FileSystemWatcher on the folder sends notifications whenever file or folder names change
 * beneath it, so the alerts follow the disk. OK asks the project service to create the project
 * and, on success, releases the watcher and raises Created. Cancel releases the watcher and
 * closes. Both paths drop the watcher, so RegisterFileSystemHandler must run again before the
 * popup is reused.
 */
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Project;
using DDTool.Infrastructure.ExtensionMethod;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using System.IO;

namespace DDTool.UI.Startup.ModalPopup
{
    internal class ProjectCreationViewModel : PopupViewModelBase
    {
        private readonly IProjectService projectService;
        /// <summary>
        /// Null when the location is empty, and again after OK or Cancel. The folder setter and the
        /// dispose method both check for null.
        /// </summary>
        private FileSystemWatcher? fileSystemWatcher;

        /// <summary>
        /// プロジェクト作成後に発火するイベント
        /// </summary>
        internal event EventHandler? Created;




        #region ViewModel properties

        public string ProjectName
        {
            get => projectName;
            set
            {
                // The typed text passes through GetValidFileName and then GetValidItemName before
                // it is stored, so the bound value may differ from what was typed. The alert is
                // raised even when nothing changed.
                SetProperty(ref projectName, value.GetValidFileName().GetValidItemName());
                RaisePropertyChanged(nameof(ShowProjectNameAlert));
            }
        }
        private string projectName;


        /// <summary>
        /// そのプロジェクト名のプロジェクトが既に存在するとき、併記を出す。
        /// </summary>
        public bool ShowProjectNameAlert =>
            projectService.ExistsSameNameProjectFolder(ProjectFolderLocation, ProjectName)
            && ProjectName != string.Empty
            && ProjectFolderLocation != string.Empty;



        public string ProjectFolderLocation
        {
            get => projectFolderLocation;
            set
            {
                // 保存先のフォルダを変更したとき
                SetProperty(ref projectFolderLocation, value);
                // A running watcher follows the new folder.
                if (fileSystemWatcher is not null && Directory.Exists(value)) { fileSystemWatcher.Path = value; }
                // If the new folder does not exist, the watcher stays on its old path, but both
                // alerts are still re-evaluated for the new value.
                RaisePropertyChanged(nameof(ShowProjectNameAlert));
                RaisePropertyChanged(nameof(ShowProjectFolderAlert));
            }
        }
        private string projectFolderLocation;

        /// <summary>
        /// 指定フォルダが存在しないとき、併記を出す
        /// </summary>
        public bool ShowProjectFolderAlert => !Directory.Exists(ProjectFolderLocation);



        /// <summary>
        /// 既定の保存場所を使用するかどうか
        /// </summary>
        public bool UseDefaultLacation
        {
            get => useDefaultLacation;
            set
            {
                SetProperty(ref useDefaultLacation, value);
                // Only turning the option on changes the location, back to the project default.
                // Turning it off keeps the current folder.
                if (UseDefaultLacation)
                {
                    ProjectFolderLocation = Project.DefaultProjectFolderLocation;
                }
            }
        }
        private bool useDefaultLacation = true;
        #endregion




        #region Commands

        #region CancelCommand
        public DelegateCommand CancelCommand
        {
            get
            {
                cancelCommand ??= new(
                    () => OnCancelClicked(),
                    () => true);
                return cancelCommand;
            }
        }
        private DelegateCommand? cancelCommand;

        private void OnCancelClicked()
        {
            // The watcher is released before closing, so it raises nothing once the popup is gone.
            DisposeFileSystemWatcher();
            RaiseCloseRequest(CloseReasons.Cancel);
        }
        #endregion


        #region OkCommand
        public DelegateCommand OkCommand
        {
            get
            {
                // canExecute reads the field, which always equals ProjectFolderLocation, and
                // leaves it to the project service to decide whether the name and folder are
                // usable.
                okCommand ??= new(
                    () => OnOkClicked(),
                    () => projectService.CanCreateNewProject(projectFolderLocation, ProjectName));
                return okCommand;
            }
        }
        private DelegateCommand? okCommand;

        private void OnOkClicked()
        {
            // A failed creation returns early, leaving the popup open with its watcher running so
            // the user can retry.
            if (!projectService.CreateNewProject(ProjectFolderLocation, ProjectName)) { return; }

            DisposeFileSystemWatcher();

            // Created does not close the popup; the listener decides what is shown next.
            Created?.Invoke(this, EventArgs.Empty);
        }
        #endregion


        #region FolderReferCommand
        public DelegateCommand FolderReferCommand
        {
            get
            {
                folderReferCommand ??= new(
                    () => OnFolderReferClicked(),
                    () => true);
                return folderReferCommand;
            }
        }
        private DelegateCommand? folderReferCommand;

        private void OnFolderReferClicked()
        {
            string folderPath = CommonDialog.OpenProjectFolderBrowserDialog();

            // An empty path, as from a cancelled dialog, keeps the current location.
            if (!string.IsNullOrEmpty(folderPath))
            {
                ProjectFolderLocation = folderPath;
            }
        }
        #endregion

        #endregion




        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal ProjectCreationViewModel(SharedInstanceContainer serviceContainer)
        {
            projectService = serviceContainer.GetItem<IProjectService>();

            // The fields are set directly, which skips the setters' name cleanup and alert
            // notifications, before the watcher is registered on the default folder.
            projectName = Project.DefaultProjectName;
            projectFolderLocation = Project.DefaultProjectFolderLocation;

            RegisterFileSystemHandler();
        }


        /// <summary>
        /// 保存先のフォルダを監視するためのイベント登録
        /// </summary>
        internal void RegisterFileSystemHandler()
        {
            // An empty location gets no watcher, and the field is left as it was.
            if (projectFolderLocation == string.Empty)
            {
                return;
            }

            if (!Directory.Exists(projectFolderLocation))
            {
                // The folder is created on disk if it is missing, because FileSystemWatcher needs
                // an existing path. This happens even if the user later cancels.
                Directory.CreateDirectory(projectFolderLocation);
            }

            // Each call assigns a fresh watcher to the field. An empty Filter watches every name.
            // With FileName and DirectoryName filters plus subdirectories, creating, renaming or
            // deleting any file or folder below the location fires an event.
            fileSystemWatcher = new()
            {
                Path = projectFolderLocation,
                Filter = "",
                NotifyFilter = NotifyFilters.FileName |
                               NotifyFilters.DirectoryName,
                IncludeSubdirectories = true,
            };

            fileSystemWatcher.Changed += (s, e) =>
            {
                // These handlers run on a thread-pool thread. A default (null) name is passed
                // instead of a single property, so the notification is not tied to one binding;
                // this is how changes on disk reach ShowProjectNameAlert.
                RaisePropertyChanged(default);
            };
            fileSystemWatcher.Created += (s, e) =>
            {
                RaisePropertyChanged(default);
            };
            fileSystemWatcher.Deleted += (s, e) =>
            {
                RaisePropertyChanged(default);
            };
            fileSystemWatcher.Renamed += (s, e) =>
            {
                RaisePropertyChanged(default);
            };
            // Events start only once this is set, after all handlers are attached.
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// 保存先のフォルダを監視するためのファイルシステムウォッチャを開放し、イベント消去
        /// </summary>
        private void DisposeFileSystemWatcher()
        {
            if (fileSystemWatcher is not null)
            {
                fileSystemWatcher.Changed -= (s, e) =>
                {
                    RaisePropertyChanged(default);
                };
                fileSystemWatcher.Created -= (s, e) =>
                {
                    RaisePropertyChanged(default);
                };
                fileSystemWatcher.Deleted -= (s, e) =>
                {
                    RaisePropertyChanged(default);
                };
                fileSystemWatcher.Renamed -= (s, e) =>
                {
                    RaisePropertyChanged(default);
                };
                // Events are turned off before Dispose, and the field is nulled afterwards. This
                // stops the setter from retargeting and lets a later RegisterFileSystemHandler
                // start over. A second call does nothing because of the null check.
                fileSystemWatcher.EnableRaisingEvents = false;
                fileSystemWatcher.Dispose();
                fileSystemWatcher = null;
            }
        }
    }
}
