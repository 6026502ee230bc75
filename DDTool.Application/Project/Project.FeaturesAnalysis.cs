namespace DDTool.Application.Project
{
    public partial class Project
    {
        /// <summary>
        /// The folder that holds the normal data of a machine, beside the folders of its abnormal
        /// conditions.
        /// </summary>
        public string GetNormalFolderPath(Guid machineId)
        {
            return Path.Combine(FolderPath, machineId.ToString(), "Normal");
        }
    }
}
