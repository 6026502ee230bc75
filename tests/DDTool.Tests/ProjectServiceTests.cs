/*
 * Exercises ProjectService by itself over a temporary folder. It creates, saves and reopens a
 * project through a second instance, refuses duplicate or empty names, rejects an empty path or an
 * unreadable file, and renames with or without moving the folder. A fresh service does each
 * reopen, so it reads only what is on disk.
 */
using DDTool.Application.Config;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class ProjectServiceTests : IDisposable
    {
        private readonly TempFolder folder = new();

        private ProjectService NewProjectService()
        {
            return new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), new UserConfigService(new XmlSerializer(), folder.Path));
        }

        public void Dispose() => folder.Dispose();

        [Fact]
        public void CreatedProjectIsSavedAndOpenedAgain()
        {
            var service = NewProjectService();
            var saveResults = new List<bool>();
            // The event argument is the save result, so one Save must give exactly one true.
            service.ProjectSavePostExecute += (s, e) => saveResults.Add(e);

            Assert.True(service.CreateNewProject(folder.Path, "Line1"));
            Assert.True(service.Save());
            Assert.Equal(new[] { true }, saveResults);

            var other = NewProjectService();
            // A project named Line1 under folder F is stored at F/Line1/Line1 plus the extension,
            // and FolderLocation reads back as F, not the subfolder.
            Assert.True(other.OpenProject(Path.Combine(folder.Path, "Line1", "Line1." + Project.Extension)));
            Assert.Equal("Line1", other.Project.Name);
            Assert.Equal(folder.Path, other.Project.FolderLocation);
        }

        [Fact]
        public void SameNameProjectInTheSameFolderIsRefused()
        {
            var service = NewProjectService();
            Assert.True(service.CreateNewProject(folder.Path, "Line1"));

            // The existing Line1 subfolder blocks both the check and a second create.
            Assert.True(service.ExistsSameNameProjectFolder(folder.Path, "Line1"));
            Assert.False(service.CanCreateNewProject(folder.Path, "Line1"));
            Assert.False(service.CreateNewProject(folder.Path, "Line1"));
            Assert.False(service.CanCreateNewProject(folder.Path, ""));
        }

        [Fact]
        public void EmptyPathAndBrokenFileAreNotOpened()
        {
            var service = NewProjectService();
            var broken = Path.Combine(folder.Path, "broken." + Project.Extension);
            // The XML is cut off, so reading it as a project fails.
            File.WriteAllText(broken, "<Project><Name>");

            Assert.False(service.OpenProject(""));
            Assert.False(service.OpenProject(broken));
            // A failed open leaves an empty project that cannot be saved.
            Assert.Equal(string.Empty, service.Project.Name);
            Assert.False(service.CanSave());
        }

        [Fact]
        public void RenameKeepsOrMovesTheFolder()
        {
            var service = NewProjectService();
            service.CreateNewProject(folder.Path, "Line1");

            // Without moving, only the file is renamed, inside the old Line1 folder.
            Assert.True(service.ChangeProjectName("Line2", false));
            Assert.True(File.Exists(Path.Combine(folder.Path, "Line1", "Line2." + Project.Extension)));
            Assert.False(File.Exists(Path.Combine(folder.Path, "Line1", "Line1." + Project.Extension)));

            // Moving renames the folder too, and the moved file opens in a fresh service.
            Assert.True(service.ChangeProjectName("Line3", true));
            Assert.False(Directory.Exists(Path.Combine(folder.Path, "Line1")));
            var moved = Path.Combine(folder.Path, "Line3", "Line3." + Project.Extension);
            Assert.True(NewProjectService().OpenProject(moved));

            Directory.CreateDirectory(Path.Combine(folder.Path, "Taken"));
            // An existing folder named Taken blocks a rename that moves the folder, but not one
            // that keeps it.
            Assert.False(service.CanChangeProjectName("Taken", true));
            Assert.True(service.CanChangeProjectName("Taken", false));
        }
    }
}
