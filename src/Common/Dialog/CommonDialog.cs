/*
 * Shows Windows Forms file and folder pickers and returns the chosen path as a string. The public
 * and internal helpers either open a folder browser or pass a caption and extensions to a private
 * overload, which builds the filter and optionally sets the starting folder. Every method returns
 * an empty string when the user cancels or when showing the dialog throws, so callers must treat
 * an empty result as "nothing chosen".
 */
using DDTool.Application.DataFile;
using DDTool.Application.Project;
using DDTool.UI.Common.Resources;

namespace DDTool.UI.Common.Dialog
{
    internal static class CommonDialog
    {
        internal static string OpenProjecFileDialog()
        {
            // The caption comes from the application resource string "ProjectFile", and the two
            // project extensions become the two filter entries, starting in the default project
            // folder.
            return OpenFileDialog(
                ResourceManagers.GetApplicationString("ProjectFile"),
                Project.Extension,
                Project.Extension_k_dd,
                Project.DefaultProjectFolderLocation);
        }

        /// <summary>
        /// Opens in the default project folder and returns the selected folder, or an empty string
        /// on cancel or failure.
        /// </summary>
        internal static string OpenProjectFolderBrowserDialog()
        {
            try
            {
                using var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog() { InitialDirectory = Project.DefaultProjectFolderLocation, AutoUpgradeEnabled = true };
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception) { }
            // Reached both on cancel and after any exception, which the empty catch swallows, so
            // the two cases look the same to the caller.
            return string.Empty;
        }

        internal static string OpenFeaturesFileDialog()
        {
            // The same data-file extension is passed for both filter entries, and the caption is
            // "*." plus that extension; no starting folder is given.
            return OpenFileDialog(
                "*." + DataFileService.dataFileExtension,
                DataFileService.dataFileExtension,
                DataFileService.dataFileExtension);
        }

        /// <summary>
        /// The filter must already be in the Windows Forms "caption|pattern" form, and only one
        /// file can be picked.
        /// </summary>
        public static string OpenFileDialog(string title, string filter)
        {
            try
            {
                using var openFileDialog = new System.Windows.Forms.OpenFileDialog() { AutoUpgradeEnabled = true, Multiselect = false, Title = title, Filter = filter };
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return openFileDialog.FileName;
                }
            }
            catch (Exception) { }
            return string.Empty;
        }

        private static string OpenFileDialog(string filename, string extension, string extension_k_dd, string? initialDirectory = null)
        {
            try
            {
                // With a caption "Project", extension "a" and extension_k_dd "b", the filter
                // becomes "Project (.a)|*.a|(.b)|*.b", and DefaultExt becomes ".a".
                using var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    AutoUpgradeEnabled = true,
                    Multiselect = false,
                    DefaultExt = "." + extension,
                    Filter = $"{filename} (.{extension})|*.{extension}|(.{extension_k_dd})|*.{extension_k_dd}"
                };
                // A null folder leaves the dialog's own default starting folder in place.
                if (initialDirectory != null) { openFileDialog.InitialDirectory = initialDirectory; }
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return openFileDialog.FileName;
                }
            }
            catch (Exception) { }
            // Empty on cancel and on any swallowed exception.
            return string.Empty;
        }
    }
}
