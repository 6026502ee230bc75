using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// One sensor of a K6pm, kept in the project file.
    /// </summary>
    public partial class SensorInfo
    {
        /// <summary>
        /// For the project file.
        /// </summary>
        public SensorInfo()
        {
        }

        public SensorInfo(string no)
        {
            No = no;
        }

        /// <summary>
        /// The sensor number as text, from "1".
        /// </summary>
        public string No { get; set; } = string.Empty;

        public int NoInt => int.Parse(No);

        public string Title => string.Format(Resources.SensorTitle, No);

        /// <summary>
        /// The file name of the sensor's photo in its sensor folder; empty while there is none.
        /// </summary>
        public string ImageFileName { get; set; } = string.Empty;

        /// <summary>
        /// The photo's path in the given sensor folder; with no photo, the folder itself.
        /// </summary>
        public string GetSensorImagePath(string folderPath) => Path.Combine(folderPath, ImageFileName);
    }
}
