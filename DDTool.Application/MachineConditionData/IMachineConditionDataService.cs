namespace DDTool.Application.MachineConditionData
{
    /// <summary>
    /// Keeps the normal data of each machine and the abnormal machine-condition data of each
    /// abnormal condition, in the project and in data files. A machineAndDeviceId is the Id of a
    /// machine-and-device pair (the Id of its machine).
    /// </summary>
    public partial interface IMachineConditionDataService
    {
        /// <summary>
        /// Raised after a registration when the normal data of the pair and the abnormal data of a
        /// condition of its machine are both registered.
        /// </summary>
        event EventHandler<MachineConditionDataEventArgs>? NormalAndAbnormalDataRegistered;

        event EventHandler<MachineConditionDataEventArgs>? NormalDataUnregistered;

        event EventHandler<MachineConditionDataEventArgs>? AbnormnalDataUnregistered;

        /// <summary>
        /// The path of the normal data file, whether it exists or not.
        /// </summary>
        string GetNormalMachineConditionDataPath(Guid machineAndDeviceId);

        /// <summary>
        /// The path of the abnormal data file of the condition, whether it exists or not.
        /// </summary>
        string GetAbnormalMachineConditionDataPath(Guid machineAndDeviceId, Guid abnormalConditionId);

        /// <summary>
        /// Registers a features capture of the pair's K7DD as the normal data, replacing any, and
        /// writes its data file. The i-th list holds the raw values of the i-th feature of
        /// K7ddFeaturesSource.GetFeatures(wiring method of the device).
        /// </summary>
        void RegisterNormalData(Guid machineAndDeviceId, List<List<short>> data, DateTime capturedAt);

        /// <summary>
        /// As RegisterNormalData, for the abnormal data of the condition.
        /// </summary>
        void RegisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId, List<List<short>> data, DateTime capturedAt);

        /// <summary>
        /// Registers the normal data read from a data file; throws when the file cannot be read.
        /// </summary>
        void RegisterNormalDataFromFile(Guid machineAndDeviceId, string filePath);

        /// <summary>
        /// Registers the abnormal data read from a data file; throws when the file cannot be read.
        /// </summary>
        void RegisterAbnormalDataFromFile(Guid machineAndDeviceId, Guid abnormalConditionId, string filePath);

        /// <summary>
        /// Removes the normal data and deletes its data file.
        /// </summary>
        void UnregisterNormalData(Guid machineAndDeviceId);

        /// <summary>
        /// Removes the abnormal data of the condition and deletes its data file.
        /// </summary>
        void UnregisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId);
    }
}
