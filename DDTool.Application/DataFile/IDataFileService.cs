using DDTool.Application.MachineConditionData;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.Communication;

namespace DDTool.Application.DataFile
{
    public interface IDataFileService
    {
        #region Features analysis: data files and their location

        /// <summary>
        /// Opens Windows Explorer on the path: with the file selected when selectFile, else on the
        /// folder the path names.
        /// </summary>
        void OpenFileOnWindowsExplorer(string path, bool selectFile);

        /// <summary>
        /// Writes a machine-condition data file (see DataFileService), creating its folder.
        /// </summary>
        void WriteMachineConditionDataFile(string filePath, MachineConditionDataSet dataSet);

        /// <summary>
        /// Reads a machine-condition data file; throws when it is not one.
        /// </summary>
        MachineConditionDataSet ReadMachineConditionDataFile(string filePath);

        /// <summary>
        /// Writes a file of minimum and maximum values (see DataFileService); the Values of each item
        /// are its minimum and its maximum.
        /// </summary>
        void WriteMaxMinValuesFile(string filePath, List<FeaturesData> items);

        /// <summary>
        /// Reads a file of minimum and maximum values; throws when it is not one.
        /// </summary>
        List<FeaturesData> ReadMaxMinValuesFile(string filePath);

        #endregion

        #region K7TM log data file

        /// <summary>
        /// Writes the LogRecords of the channels as a CSV file in the folder (see DataFileService);
        /// returns its path, or null when it cannot be written.
        /// </summary>
        string? ExportK7tmLogDataFile(string folderPath, K7tmChannelParameter[] channelParameters);

        #endregion

        #region Logging: data files

        /// <summary>
        /// Starts a logging data file (see DataFileService), creating its folder.
        /// </summary>
        void WriteLoggingDataFileHeader(string filePath, IEnumerable<string> columnNames);

        /// <summary>
        /// Appends the values of one logging poll to a logging data file.
        /// </summary>
        void AppendLoggingDataFileRow(string filePath, DateTime timeStamp, LoggingValues values);

        #endregion
    }
}
