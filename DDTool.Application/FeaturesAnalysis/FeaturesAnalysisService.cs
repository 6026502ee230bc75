/*
 * Runs the features analysis of abnormal conditions. It pairs the machine's normal
 * machine-condition data with the condition's abnormal data, feature by feature, to score each
 * feature, preselect it and set its alarm levels. The abnormal data comes from one of three
 * sources, chosen by the condition's classification: a capture, minimum and maximum values
 * memorized in the device, or an application setting file. The last two are also written as CSV
 * files in the condition's folder. Registering or clearing a source, and the data events of
 * IMachineConditionDataService, lead to AnalyzeManually, which rebuilds the results and resets the
 * completion flags.
 */
using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.FeaturesAnalysis
{
    public class FeaturesAnalysisService : IFeaturesAnalysisService
    {
        /// <summary>
        /// The change rate (Score, percent) from which a feature can be selected.
        /// </summary>
        public const double StandardChangeRate = 10;

        /// <summary>
        /// The default alarm timing.
        /// </summary>
        public const AlarmTimings AlarmTiming = AlarmTimings.FiveTimesAnalysisData;

        private readonly IDataFileService dataFileService;

        private readonly IProjectService projectService;

        private readonly IMachineConditionDataService machineConditionDataService;

        /// <summary>
        /// Analyses again the conditions whose machine-condition data changed.
        /// </summary>
        public FeaturesAnalysisService(IDataFileService dataFileService, IProjectService projectService, IMachineConditionDataService machineConditionDataService)
        {
            this.dataFileService = dataFileService;
            this.projectService = projectService;
            this.machineConditionDataService = machineConditionDataService;
            // All three events go to one handler; the event's AbnormalConditionId tells whether
            // the normal data (null) or one condition's capture changed.
            machineConditionDataService.NormalAndAbnormalDataRegistered += (s, e) => OnMachineConditionDataChanged(e);
            machineConditionDataService.NormalDataUnregistered += (s, e) => OnMachineConditionDataChanged(e);
            machineConditionDataService.AbnormnalDataUnregistered += (s, e) => OnMachineConditionDataChanged(e);
        }

        public bool CanStartFeaturesAnalysis(Guid machineAndDeviceId)
        {
            // True only while the project can be operated on and the id names a pair whose device
            // is a K7DD; an unknown id gives false.
            return projectService.CanOperate && projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice is K7dd;
        }

        public bool NeedDataChangeConfirmation(Machine.Machine machine, Guid abnormalConditionId, bool forNormalData)
        {
            // For normal data this asks whether the machine already has normal data; for abnormal
            // data it asks whether that condition has abnormal data, and an unknown condition id
            // gives false.
            return forNormalData
                ? machine.IsNormalDataRegistered
                : machine.AbnormalConditions.GetItem(abnormalConditionId)?.IsAbnormalDataRegistered == true;
        }

        /// <summary>
        /// One result per feature of the normal data, with the values of the same feature (Symbol)
        /// in the abnormal data. A result whose Score reaches StandardChangeRate is selected.
        /// </summary>
        public void AnalyzeManually(AbnormalCondition abnormalCondition)
        {
            var pair = GetPair(abnormalCondition);
            var normal = pair.Machine.NormalMachineConditionData;
            var abnormal = GetAbnormalData(pair, abnormalCondition);
            var results = abnormalCondition.FeaturesAnalysisResults;
            // Every normal feature gets a result even without matching abnormal values, and the
            // condition's own AlarmTiming is used for the thresholds. Missing normal or abnormal
            // data gives an empty list, which also drops any earlier results.
            results.Items = normal == null || abnormal == null
                ? []
                : normal.Items.Select(n => NewResult(n, abnormal.FirstOrDefault(a => a.Features.Symbol == n.Features.Symbol), results.AlarmTiming)).ToList();
            // Data registration counts as complete only with at least one result; the later two
            // steps always start over because the results were rebuilt.
            results.IsDataRegistrationCompleted = results.Items.Count > 0;
            results.IsFeaturesSelectionCompleted = false;
            results.IsAlarmThresholdCalculationCompleted = false;
        }

        public void RegisterValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition, List<double> maxValues, List<double> minValues)
        {
            // The lists are stored as given; GetMemorizedValues later pairs them by index with the
            // device's features.
            abnormalCondition.MaxValues = maxValues;
            abnormalCondition.MinValues = minValues;
            // The ! holds because both lists were just set. A feature beyond the shorter list is
            // left out of the file.
            dataFileService.WriteMaxMinValuesFile(GetFilePathOfValuesMemorizedInMonitoringDevice(abnormalCondition), GetMemorizedValues(GetPair(abnormalCondition), abnormalCondition)!);
            // Re-analysis runs only if the condition currently uses channel values; otherwise only
            // the stored values and the file change.
            AnalyzeIfClassification(abnormalCondition, AbnormalDataClassifications.ChannelValue);
        }

        public void ClearValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition)
        {
            // With both lists null, GetMemorizedValues returns null, so a re-analysis under
            // channel values leaves an empty result list.
            abnormalCondition.MaxValues = null;
            abnormalCondition.MinValues = null;
            DeleteFile(GetFilePathOfValuesMemorizedInMonitoringDevice(abnormalCondition));
            AnalyzeIfClassification(abnormalCondition, AbnormalDataClassifications.ChannelValue);
        }

        public string GetFilePathOfValuesMemorizedInMonitoringDevice(AbnormalCondition abnormalCondition)
        {
            return GetFilePath(abnormalCondition, "ChannelValues");
        }

        public void RegisterApplicationSettingFile(AbnormalCondition abnormalCondition, string filePath)
        {
            // Reading first means that a file which is not a minimum and maximum file, or which
            // names an unknown feature, throws before anything is copied or stored.
            var data = dataFileService.ReadMaxMinValuesFile(filePath);
            // The data is written again to the condition's own ApplicationSetting file, so the
            // condition keeps a copy apart from the file the user picked.
            dataFileService.WriteMaxMinValuesFile(GetApplicationSettingFilePath(abnormalCondition), data);
            abnormalCondition.ApplicationSettingFileData = data;
            AnalyzeIfClassification(abnormalCondition, AbnormalDataClassifications.ApplicationSetting);
        }

        public void DeleteApplicationSettingFile(AbnormalCondition abnormalCondition)
        {
            abnormalCondition.ApplicationSettingFileData = null;
            DeleteFile(GetApplicationSettingFilePath(abnormalCondition));
            AnalyzeIfClassification(abnormalCondition, AbnormalDataClassifications.ApplicationSetting);
        }

        public string GetApplicationSettingFilePath(AbnormalCondition abnormalCondition)
        {
            return GetFilePath(abnormalCondition, "ApplicationSetting");
        }

        public void CompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId)
        {
            // These flags only record progress: they neither run nor undo an analysis. An unknown
            // condition id fails at the ! in GetResults.
            GetResults(machine, abnormalConditionId).IsFeaturesSelectionCompleted = true;
        }

        public void CompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId)
        {
            GetResults(machine, abnormalConditionId).IsAlarmThresholdCalculationCompleted = true;
        }

        public void DiscompleteFeaturesSelection(Machine.Machine machine, Guid abnormalConditionId)
        {
            GetResults(machine, abnormalConditionId).IsFeaturesSelectionCompleted = false;
        }

        public void DiscompleteAlarmThresholdCalculation(Machine.Machine machine, Guid abnormalConditionId)
        {
            GetResults(machine, abnormalConditionId).IsAlarmThresholdCalculationCompleted = false;
        }

        /// <summary>
        /// The change rate of the abnormal data against the normal data, in percent:
        /// |mean(abnormal) − mean(normal)| / |mean(normal)| × 100; 0 when both means are 0 and
        /// infinity when only the normal mean is 0.
        /// </summary>
        private static double GetChangeRate(List<double> normalData, List<double> abnormalData)
        {
            // Example: normal 10 and 12 (mean 11) and abnormal 13.2 and 13.2 give a change of 2.2
            // and 2.2 / 11 × 100 = 20, which reaches StandardChangeRate. Average throws on an
            // empty list, so the caller passes only non-empty data.
            var normalMean = normalData.Average();
            var change = Math.Abs(abnormalData.Average() - normalMean);
            // An infinite score is above StandardChangeRate, so a feature whose normal mean is 0
            // but whose abnormal mean differs is selected.
            if (normalMean == 0) { return change == 0 ? 0 : double.PositiveInfinity; }
            // Taking the absolute value of the mean keeps the rate positive for negative means:
            // normal −4 and abnormal −5 give 1 / 4 × 100 = 25.
            return change / Math.Abs(normalMean) * 100;
        }

        private static FeaturesAnalysisResult NewResult(FeaturesData normal, FeaturesData? abnormal, AlarmTimings alarmTiming)
        {
            // The spreads copy the values into new lists, so the result shares no list with the
            // data sets. Features that are not K7DD features get DecimalPlace 0.
            var result = new FeaturesAnalysisResult
            {
                Features = normal.Features,
                NormalData = [.. normal.Values],
                AbnormalData = abnormal == null ? null : [.. abnormal.Values],
                DecimalPlace = (normal.Features as K7ddFeatures)?.DecimalPlace ?? 0,
            };
            // Without both normal and abnormal values, the result keeps Score 0, IsSelected false
            // and the default AlarmClassification value.
            if (result.NormalData.Count > 0 && result.AbnormalData?.Count > 0)
            {
                result.Score = GetChangeRate(result.NormalData, result.AbnormalData);
                result.IsSelected = result.Score >= StandardChangeRate;
                // Equal means count as UpperLimit.
                result.AlarmClassification = result.AbnormalData.Average() >= result.NormalData.Average() ? AlarmClassifications.UpperLimit : AlarmClassifications.LowerLimit;
            }
            // Thresholds are set for unscored results too; AdjustAlarmThresholds itself leaves
            // them unchanged when there is no normal data.
            result.AdjustAlarmThresholds(alarmTiming);
            return result;
        }

        /// <summary>
        /// The abnormal data of the condition's classification, or null when it is not registered.
        /// </summary>
        private static List<FeaturesData>? GetAbnormalData(MachineAndMonitoringDevice pair, AbnormalCondition abnormalCondition)
        {
            // Any classification other than the first two, ApplicationSetting included, uses the
            // application setting file data, which is null when no file is registered.
            return abnormalCondition.AbnormalDataClassification switch
            {
                AbnormalDataClassifications.MachineCondition => abnormalCondition.Data?.Items,
                AbnormalDataClassifications.ChannelValue => GetMemorizedValues(pair, abnormalCondition),
                _ => abnormalCondition.ApplicationSettingFileData,
            };
        }

        /// <summary>
        /// The memorized minimum and maximum of each feature of the device's wiring method.
        /// </summary>
        private static List<FeaturesData>? GetMemorizedValues(MachineAndMonitoringDevice pair, AbnormalCondition abnormalCondition)
        {
            if (abnormalCondition.MinValues == null || abnormalCondition.MaxValues == null) { return null; }
            // The pair's device must be a K7DD here, or the cast throws.
            var features = K7ddFeaturesSource.GetFeatures(((K7dd)pair.MonitoringDevice).WiringMethod);
            // Features are matched to values by position and only up to the shorter list. For
            // example, 10 features with 8 minima and 9 maxima give 8 items, each holding [min,
            // max].
            return features.Select((f, i) => (f, i))
                .Where(x => x.i < abnormalCondition.MinValues.Count && x.i < abnormalCondition.MaxValues.Count)
                .Select(x => new FeaturesData(x.f, [abnormalCondition.MinValues[x.i], abnormalCondition.MaxValues[x.i]]))
                .ToList();
        }

        private void OnMachineConditionDataChanged(MachineConditionDataEventArgs e)
        {
            // The ! makes an id missing from the project fail here.
            var conditions = projectService.Project.MachineAndMonitoringDevices.GetItem(e.MachineAndDeviceId)!.Machine.AbnormalConditions.Items;
            foreach (var condition in conditions.Where(c => e.AbnormalConditionId == null || c.Id == e.AbnormalConditionId).ToList())
            {
                // A change of normal data re-analyses every condition, whatever its
                // classification. A change of one condition's capture re-analyses that condition
                // only if it uses machine-condition data.
                if (e.AbnormalConditionId == null) { AnalyzeManually(condition); }
                else { AnalyzeIfClassification(condition, AbnormalDataClassifications.MachineCondition); }
            }
        }

        private void AnalyzeIfClassification(AbnormalCondition abnormalCondition, AbnormalDataClassifications classification)
        {
            if (abnormalCondition.AbnormalDataClassification == classification) { AnalyzeManually(abnormalCondition); }
        }

        private MachineAndMonitoringDevice GetPair(AbnormalCondition abnormalCondition)
        {
            // Finds the pair by searching every machine for the condition id; First throws when no
            // pair holds the condition, so it must belong to the current project.
            return projectService.Project.MachineAndMonitoringDevices.Items.First(i => i.Machine.AbnormalConditions.GetItem(abnormalCondition.Id) != null);
        }

        private string GetFilePath(AbnormalCondition abnormalCondition, string fileName)
        {
            // The folder comes from the project by pair id and condition id, so the ChannelValues
            // and ApplicationSetting files of a condition lie side by side.
            var folder = projectService.Project.GetAbnormalFolderPath(GetPair(abnormalCondition).Id, abnormalCondition.Id);
            return Path.Combine(folder, fileName + "." + DataFileService.dataFileExtension);
        }

        private static FeaturesAnalysisResults GetResults(Machine.Machine machine, Guid abnormalConditionId)
        {
            return machine.AbnormalConditions.GetItem(abnormalConditionId)!.FeaturesAnalysisResults;
        }

        private static void DeleteFile(string path)
        {
            // A file that does not exist is skipped.
            if (File.Exists(path)) { File.Delete(path); }
        }
    }
}
