using DDTool.Application.Machine;

namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// Analyses the features of abnormal conditions against the normal data of their machine, keeps
    /// the abnormal data that are not machine-condition data and the progress of the analysis.
    /// </summary>
    public interface IFeaturesAnalysisService
    {
        /// <summary>
        /// Whether the analysis screen can open for the pair: its device is a K7DD and the project is
        /// not being opened or saved.
        /// </summary>
        bool CanStartFeaturesAnalysis(Guid machineAndDeviceId);

        /// <summary>
        /// Whether changing the normal data of the machine (forNormalData), or the abnormal data of
        /// the condition, would replace or remove registered data and so the analysis made on it.
        /// </summary>
        bool NeedDataChangeConfirmation(Machine.Machine machine, Guid abnormalConditionId, bool forNormalData);

        /// <summary>
        /// Builds the results of the condition anew from the normal data and the abnormal data of
        /// its classification; without both, the results are emptied. The steps are then not
        /// completed, and data registration is completed when there are results.
        /// </summary>
        void AnalyzeManually(AbnormalCondition abnormalCondition);

        /// <summary>
        /// Registers the values memorized in the device (one per feature of its wiring method),
        /// writes them to their file and analyses when they are the condition's abnormal data.
        /// </summary>
        void RegisterValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition, List<double> maxValues, List<double> minValues);

        /// <summary>
        /// Removes the memorized values and deletes their file.
        /// </summary>
        void ClearValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition);

        string GetFilePathOfValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition);

        /// <summary>
        /// Registers the minimum and maximum values of an application setting file, keeps a copy of
        /// them in the condition's folder and analyses when they are the condition's abnormal data;
        /// throws when the file cannot be read.
        /// </summary>
        void RegisterApplicationSettingFile(AbnormalCondition abnormalCondition, string filePath);

        /// <summary>
        /// Removes the application setting file data and deletes the kept copy.
        /// </summary>
        void DeleteApplicationSettingFile(AbnormalCondition abnormalCondition);

        string GetApplicationSettingFilePath(AbnormalCondition abnormalCondition);

        void CompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId);

        void CompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId);

        void DiscompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId);

        void DiscompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId);
    }
}
