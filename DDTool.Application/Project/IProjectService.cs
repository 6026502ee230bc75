namespace DDTool.Application.Project
{
    public interface IProjectService
    {
        event EventHandler? ProjectOpenPreExecute;

        event EventHandler? ProjectOpenPostExecute;

        event EventHandler? ProjectSavePreExecute;

        /// <summary>
        /// The argument is whether the save succeeded.
        /// </summary>
        event EventHandler<bool>? ProjectSavePostExecute;

        string ApplicationName { get; }

        string ApplicationVersionText { get; }

        /// <summary>
        /// The current project; before any project is open, an empty one whose name is "".
        /// </summary>
        Project Project { get; }

        /// <summary>
        /// False while a project is being opened or saved.
        /// </summary>
        bool CanOperate { get; }

        bool OpenProject(string filePath);

        bool CanSave();

        bool Save();

        bool ExistsSameNameProjectFolder(string folderLocation, string projectName);

        bool CanCreateNewProject(string folderLocation, string projectName);

        bool CreateNewProject(string folderLocation, string projectName);

        bool CanChangeProjectName(string newName, bool alsoProjectFolderName);

        bool ChangeProjectName(string newName, bool alsoProjectFolderName);
    }
}
