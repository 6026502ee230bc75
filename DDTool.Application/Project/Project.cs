using System.Xml.Serialization;
using DDTool.Application.MachineAndMonitoringDevices;

namespace DDTool.Application.Project
{
    /// <summary>
    /// The project: kept as an XML file named after the project, in the project folder
    /// FolderName under FolderLocation.
    /// </summary>
    public partial class Project
    {
        public static string DefaultProjectFolderLocation { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DDTool");

        public static string DefaultProjectName => "Project";

        /// <summary>
        /// The extension of the project file, without the dot.
        /// </summary>
        public static string Extension => "ddt";

        /// <summary>
        /// A second extension that is opened too; the file format is the same.
        /// </summary>
        public static string Extension_k_dd => "k_dd";

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The folder that holds the project folder.
        /// </summary>
        [XmlIgnore]
        public string FolderLocation { get; set; } = string.Empty;

        [XmlIgnore]
        public string FolderName { get; set; } = string.Empty;

        [XmlIgnore]
        public string FolderPath => Path.Combine(FolderLocation, FolderName);

        [XmlIgnore]
        public string FilePath => Path.Combine(FolderPath, Name + "." + Extension);

        public MachineAndMonitoringDeviceCollection MachineAndMonitoringDevices { get; set; } = new();

        /// <summary>
        /// The folder that holds the data of one abnormal condition: the folder named after the
        /// condition Id in the folder named after the machine Id, in the project folder. Built from
        /// the ids alone, so it is found after the condition is deleted.
        /// </summary>
        public string GetAbnormalFolderPath(Guid machineId, Guid abnormalConditionId)
        {
            return Path.Combine(FolderPath, machineId.ToString(), abnormalConditionId.ToString());
        }
    }
}
