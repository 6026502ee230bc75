/*
 * Owns the current project and moves it to and from its XML file: opening, creating, saving and
 * renaming. Open and save raise pre and post events and hold CanOperate at false in between, which
 * the other services read to block edits. Each operation reports failure as false instead of
 * throwing, and Project is replaced only after a successful open or create.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.Config;

namespace DDTool.Application.Project
{
    public class ProjectService : IProjectService
    {
        private readonly IXmlSerializer serializer;

        private readonly Version applicationVersion;

        public ProjectService(string applicationName, Version applicationVersion, IXmlSerializer serializer, IUserConfigService userConfigService)
        {
            ApplicationName = applicationName;
            this.applicationVersion = applicationVersion;
            this.serializer = serializer;
        }

        public event EventHandler? ProjectOpenPreExecute;

        public event EventHandler? ProjectOpenPostExecute;

        public event EventHandler? ProjectSavePreExecute;

        public event EventHandler<bool>? ProjectSavePostExecute;

        public string ApplicationName { get; }

        public string ApplicationVersionText => $"Ver. {applicationVersion.ToString(3)}";

        public Project Project { get; private set; } = new();

        public bool CanOperate { get; private set; } = true;

        public bool OpenProject(string filePath)
        {
            // A missing file returns false before any event, so the pre and post events are raised
            // only for an existing file.
            if (!File.Exists(filePath)) { return false; }
            ProjectOpenPreExecute?.Invoke(this, EventArgs.Empty);
            CanOperate = false;
            try
            {
                var project = serializer.Deserialize<Project>(filePath);
                // For example, "C:\Work\Plant\Line1.ddt" gives FolderLocation "C:\Work",
                // FolderName "Plant" and Name "Line1". The folder name may differ from the project
                // name. A file opened with the k_dd extension still gets a FilePath ending in
                // .ddt, so saving writes a new file beside it.
                var folderPath = Path.GetDirectoryName(Path.GetFullPath(filePath))!;
                project.FolderLocation = Path.GetDirectoryName(folderPath) ?? string.Empty;
                project.FolderName = Path.GetFileName(folderPath);
                // The file name wins over a name stored inside, so that Save writes the same file.
                project.Name = Path.GetFileNameWithoutExtension(filePath);
                Project = project;
                return true;
            }
            catch (Exception)
            {
                // On failure Project stays the previous one.
                return false;
            }
            finally
            {
                // Runs on success and on failure, so listeners always get the post event.
                CanOperate = true;
                ProjectOpenPostExecute?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanSave()
        {
            // An empty name means no project has been opened or created yet.
            return CanOperate && Project.Name != string.Empty;
        }

        /// <summary>
        /// Save does not check CanSave. The events fire even when Write fails, and the post event
        /// carries the result.
        /// </summary>
        public bool Save()
        {
            ProjectSavePreExecute?.Invoke(this, EventArgs.Empty);
            CanOperate = false;
            var result = Write();
            CanOperate = true;
            ProjectSavePostExecute?.Invoke(this, result);
            return result;
        }

        public bool ExistsSameNameProjectFolder(string folderLocation, string projectName)
        {
            // An empty name is rejected because combining "" would name folderLocation itself,
            // which exists.
            return projectName != string.Empty && Directory.Exists(Path.Combine(folderLocation, projectName));
        }

        public bool CanCreateNewProject(string folderLocation, string projectName)
        {
            // The parent folder must exist, and no folder named after the project may be in it.
            return projectName != string.Empty && Directory.Exists(folderLocation) && !ExistsSameNameProjectFolder(folderLocation, projectName);
        }

        public bool CreateNewProject(string folderLocation, string projectName)
        {
            if (!CanCreateNewProject(folderLocation, projectName)) { return false; }
            // The project folder is named after the project. For example, "C:\Work" and "Line1"
            // give "C:\Work\Line1\Line1.ddt".
            var project = new Project { Name = projectName, FolderLocation = folderLocation, FolderName = projectName };
            try
            {
                Directory.CreateDirectory(project.FolderPath);
                serializer.Serialize(project.FilePath, project);
            }
            catch (Exception)
            {
                // Project is not replaced, though the folder may already have been created.
                return false;
            }
            Project = project;
            return true;
        }

        public bool CanChangeProjectName(string newName, bool alsoProjectFolderName)
        {
            if (!CanOperate || newName == string.Empty || Project.Name == string.Empty) { return false; }
            // A clash of folder names matters only when the folder is renamed too.
            return !alsoProjectFolderName || !ExistsSameNameProjectFolder(Project.FolderLocation, newName);
        }

        /// <summary>
        /// Renames the project file and, when asked, the project folder, then saves.
        /// </summary>
        public bool ChangeProjectName(string newName, bool alsoProjectFolderName)
        {
            if (!CanChangeProjectName(newName, alsoProjectFolderName)) { return false; }
            var oldFilePath = Project.FilePath;
            try
            {
                if (alsoProjectFolderName)
                {
                    // The move comes first, and the old file path is rebased into the moved
                    // folder. Otherwise the later delete would target a path that no longer
                    // exists. For example, Plant/Line1.ddt renamed to Line2 moves the folder to
                    // Line2, writes Line2/Line2.ddt, then deletes Line2/Line1.ddt.
                    Directory.Move(Project.FolderPath, Path.Combine(Project.FolderLocation, newName));
                    Project.FolderName = newName;
                    oldFilePath = Path.Combine(Project.FolderPath, Path.GetFileName(oldFilePath));
                }
                Project.Name = newName;
                serializer.Serialize(Project.FilePath, Project);
                // The new file is written before the old one is deleted, so a failed write leaves
                // the old file in place. Changes already made to the folder and FolderName stay.
                if (oldFilePath != Project.FilePath) { File.Delete(oldFilePath); }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Write()
        {
            // Nothing is written while no project is open.
            if (Project.Name == string.Empty) { return false; }
            try
            {
                serializer.Serialize(Project.FilePath, Project);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
