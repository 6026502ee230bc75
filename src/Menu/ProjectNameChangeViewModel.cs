/*
 * Drives a popup that renames the current project and, optionally, its folder. Each typed name is
 * cleaned on every set. A FileSystemWatcher on the project folder re-raises every property
 * notification whenever a file or folder name changes there, so the duplicate-folder alert updates
 * while the popup is open. OK applies the rename through the project service and Cancel changes
 * nothing. Both close the popup and then dispose the watcher.
 */
using System.IO;
using DDTool.Application.Common.ExtensionMethod;
using DDTool.Application.Project;
using DDTool.Infrastructure.ExtensionMethod;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Menu;

internal class ProjectNameChangeViewModel : PopupViewModelBase
{
	private readonly IProjectService projectService;

	private FileSystemWatcher fileSystemWatcher;

	/// <summary>
	/// Name captured at construction. IsModified compares against it, so the alert stays off while
	/// the edited name still equals the starting one.
	/// </summary>
	private readonly string previousProjectName;

	private string projectName;

	/// <summary>
	/// Starts true and is passed as the second argument to both CanChangeProjectName and
	/// ChangeProjectName.
	/// </summary>
	private bool alsoProjectFolderName = true;

	private bool IsModified => previousProjectName != ProjectName;

	public string ProjectName
	{
		get
		{
			return projectName;
		}
		set
		{
			// Input goes through GetValidFileName and then GetValidItemName, so the stored name
			// can differ from what was typed.
			SetProperty(ref projectName, ItemNameValidator.GetValidItemName(value.GetValidFileName()), "ProjectName");
			// A null property name is the INotifyPropertyChanged signal that every property
			// changed, so bindings also re-read ShowProjectNameAlert.
			RaisePropertyChanged(null);
		}
	}

	public bool ShowProjectNameAlert
	{
		get
		{
			// True only when a same-named folder exists in the project location, neither the name
			// nor the location is empty, and the name differs from the starting one.
			if (projectService.ExistsSameNameProjectFolder(projectService.Project.FolderLocation, ProjectName) && !(ProjectName == string.Empty) && !(projectService.Project.FolderLocation == string.Empty))
			{
				return IsModified;
			}
			return false;
		}
	}

	public bool AlsoProjectFolderName
	{
		get
		{
			return alsoProjectFolderName;
		}
		set
		{
			SetProperty(ref alsoProjectFolderName, value, "AlsoProjectFolderName");
		}
	}

	private DelegateCommand cancelCommand;

	private DelegateCommand okCommand;

	public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(delegate
	{
		OnCancelClicked();
	}, () => true));

	public DelegateCommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(delegate
	{
		OnOkClicked();
	}, () => projectService.CanChangeProjectName(ProjectName, AlsoProjectFolderName)));

	internal ProjectNameChangeViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer)
	{
		projectService = serviceContainer.GetItem<IProjectService>();
		projectName = projectService.Project.Name;
		previousProjectName = projectService.Project.Name;
		RegisterFileSystemHandler();
	}

	internal void RegisterFileSystemHandler()
	{
		// A project without a folder location has nothing to watch.
		if (projectService.Project.FolderLocation == string.Empty) { return; }
		// FileSystemWatcher needs an existing directory for its Path, so a missing folder is
		// created before the watcher is built.
		if (!Directory.Exists(projectService.Project.FolderLocation))
		{
			Directory.CreateDirectory(projectService.Project.FolderLocation);
		}
		// The empty Filter covers all files. With subdirectories included and only name changes
		// watched, creating, deleting or renaming any file or folder beneath the location raises
		// an event.
		fileSystemWatcher = new FileSystemWatcher
		{
			Path = projectService.Project.FolderLocation,
			Filter = "",
			NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName),
			IncludeSubdirectories = true
		};
		// Every handler re-raises all properties, so ShowProjectNameAlert reflects folders that
		// appear or vanish while the popup is open.
		fileSystemWatcher.Changed += delegate
		{
			RaisePropertyChanged(null);
		};
		fileSystemWatcher.Created += delegate
		{
			RaisePropertyChanged(null);
		};
		fileSystemWatcher.Deleted += delegate
		{
			RaisePropertyChanged(null);
		};
		fileSystemWatcher.Renamed += delegate
		{
			RaisePropertyChanged(null);
		};
		fileSystemWatcher.EnableRaisingEvents = true;
	}

	private void DisposeFileSystemWatcher()
	{
		if (fileSystemWatcher != null)
		{
			fileSystemWatcher.Changed -= delegate
			{
				RaisePropertyChanged(null);
			};
			fileSystemWatcher.Created -= delegate
			{
				RaisePropertyChanged(null);
			};
			fileSystemWatcher.Deleted -= delegate
			{
				RaisePropertyChanged(null);
			};
			fileSystemWatcher.Renamed -= delegate
			{
				RaisePropertyChanged(null);
			};
			fileSystemWatcher.EnableRaisingEvents = false;
			fileSystemWatcher.Dispose();
			fileSystemWatcher = null;
		}
	}

	private void OnCancelClicked()
	{
		RaiseCloseRequest(CloseReasons.Cancel);
		DisposeFileSystemWatcher();
	}

	private void OnOkClicked()
	{
		// The rename runs before the close request, and the watcher is disposed only afterwards.
		projectService.ChangeProjectName(ProjectName, AlsoProjectFolderName);
		RaiseCloseRequest(CloseReasons.Ok);
		DisposeFileSystemWatcher();
	}
}
