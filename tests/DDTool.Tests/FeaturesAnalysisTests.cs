/*
 * Tests features analysis on one K7dd machine with a "Bearing/Wear" condition. It covers
 * registering normal and abnormal data, scoring and selecting features, computing alarm
 * thresholds, and keeping the results through save and reopen. Data comes from small CSV files
 * written by WriteDataFile, from an application setting file, or from maximum and minimum values
 * read over Modbus from a simulator. FeaturesAnalysisService is built over the same ProjectService
 * and MachineConditionDataService that the tests call, and registering abnormal data fills
 * condition.FeaturesAnalysisResults with results for features such as I_RMS1 and FREQ.
 */
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.DeviceSimulator;
using DDTool.Domain.Analysis;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class FeaturesAnalysisTests : IDisposable
    {
        private readonly TempFolder folder = new();
        private readonly UserConfigService userConfigService;
        private readonly DataFileService dataFileService = new(new CsvReader(), new CsvWriter());
        private readonly ProjectService projectService;
        private readonly MachineConditionDataService machineConditionDataService;
        private readonly FeaturesAnalysisService featuresAnalysisService;
        /// <summary>
        /// The wiring is set before the device is added to the project.
        /// </summary>
        private readonly K7dd k7dd = new(K7ddModels.Model01) { WiringMethod = WiringMethods.ThreePhaseThreeWire };
        private readonly Guid machineId;
        private readonly AbnormalCondition condition;

        public FeaturesAnalysisTests()
        {
            userConfigService = new UserConfigService(new XmlSerializer(), folder.Path);
            projectService = NewProjectService();
            var machineService = new MachineService(projectService);
            machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            featuresAnalysisService = new FeaturesAnalysisService(dataFileService, projectService, machineConditionDataService);
            projectService.CreateNewProject(folder.Path, "Line1");
            new MachineAndMonitoringDevicesService(projectService, machineService).AddNewItem("Pump", k7dd);
            machineId = projectService.Project.MachineAndMonitoringDevices.Items[0].Id;
            machineService.AddAbnormalCondition(machineId, "Bearing", "Wear");
            // Kept as a reference, and the tests read its analysis results straight from this
            // object.
            condition = Machine.AbnormalConditions.Items[0];
        }

        public void Dispose() => folder.Dispose();

        /// <summary>
        /// Looked up from the project on each access.
        /// </summary>
        private Machine Machine => projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)!.Machine;

        private ProjectService NewProjectService() => new("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);

        /// <summary>
        /// A data file with a current that is 10 ± 0.2 (normal) or shifted by currentShift, and a
        /// frequency that stays at 50.
        /// </summary>
        private string WriteDataFile(string name, double currentShift)
        {
            var path = Path.Combine(folder.Path, name + ".csv");
            // The normal current has mean 10 and population variance (0.04 + 0 + 0.04 + 0) / 4 =
            // 0.02, so σ = √0.02. A shift of 5 gives 14.8, 15, 15.2 and 15.
            var samples = new[] { 9.8, 10.0, 10.2, 10.0 }.Select(i => $"{i + currentShift},50");
            // The first line holds the capture time, the second the feature symbols, and each line
            // after that is one sample.
            File.WriteAllLines(path, ["CapturedAt,2024-05-01T10:00:00.0000000", "I_RMS1,FREQ", .. samples]);
            return path;
        }

        private void RegisterFromFiles()
        {
            machineConditionDataService.RegisterNormalDataFromFile(machineId, WriteDataFile("normal", 0));
            // The abnormal file moves the current by 5, while the frequency stays at 50.
            machineConditionDataService.RegisterAbnormalDataFromFile(machineId, condition.Id, WriteDataFile("abnormal", 5));
        }

        /// <summary>
        /// Each feature has exactly one result, found by its symbol. Single throws otherwise.
        /// </summary>
        private FeaturesAnalysisResult Result(string body) => condition.FeaturesAnalysisResults.Items.Single(i => i.Features.Symbol.Body == body);

        [Fact]
        public void DataFromFilesIsRegisteredInFilesThatGoOnUnregister()
        {
            RegisterFromFiles();
            // Registration stores the data in files of its own, separate from the source CSVs.
            var normalPath = machineConditionDataService.GetNormalMachineConditionDataPath(machineId);
            var abnormalPath = machineConditionDataService.GetAbnormalMachineConditionDataPath(machineId, condition.Id);
            Assert.True(File.Exists(normalPath) && File.Exists(abnormalPath));
            // Items[0] is the I_RMS1 column of the abnormal file.
            Assert.Equal([14.8, 15, 15.2, 15], condition.Data!.Items[0].Values);
            // Items[1], the FREQ column, is the same in memory and in the stored file.
            Assert.Equal(Machine.NormalMachineConditionData!.Items[1].Values, dataFileService.ReadMachineConditionDataFile(normalPath).Items[1].Values);
            Assert.True(condition.FeaturesAnalysisResults.IsDataRegistrationCompleted);

            // Unregistering deletes both stored files and clears the flags and the analysis
            // results.
            machineConditionDataService.UnregisterAbnormalData(machineId, condition.Id);
            machineConditionDataService.UnregisterNormalData(machineId);
            Assert.False(File.Exists(normalPath) || File.Exists(abnormalPath));
            Assert.False(Machine.IsNormalDataRegistered || condition.IsAbnormalDataRegistered);
            Assert.Empty(condition.FeaturesAnalysisResults.Items);
        }

        [Fact]
        public void FeatureWhoseAbnormalDataMovedScoresHigherAndIsSelected()
        {
            RegisterFromFiles();
            // Only the current moved between normal and abnormal data, so I_RMS1 scores 50. FREQ
            // stays unchanged, scores 0 and is not selected.
            Assert.Equal(50, Result("I_RMS1").Score, 6);
            Assert.Equal(0, Result("FREQ").Score);
            Assert.True(Result("I_RMS1").IsSelected);
            Assert.False(Result("FREQ").IsSelected);
        }

        [Fact]
        public void ThresholdsFollowTheAlarmTiming()
        {
            RegisterFromFiles();
            var thresholds = Result("I_RMS1").AdjustedAlarmThresholds;
            // Population standard deviation of the normal current, from the variance 0.02 worked
            // out in WriteDataFile.
            var sigma = Math.Sqrt(0.02);
            // The abnormal current lies above normal, so the alarm is an upper limit, with warning
            // at mean + 5σ and critical at mean + 10σ.
            Assert.Equal(AlarmClassifications.UpperLimit, Result("I_RMS1").AlarmClassification);
            Assert.Equal(10 + 5 * sigma, thresholds.WarningLevel, 9);
            Assert.Equal(10 + 10 * sigma, thresholds.CriticalLevel, 9);

            // Changing the alarm timing overwrites a manual warning level: TwoTimesAnalysisData
            // puts the warning back at 10 + 2σ.
            thresholds.WarningLevel = 11;
            condition.FeaturesAnalysisResults.AlarmTiming = AlarmTimings.TwoTimesAnalysisData;
            Assert.Equal(10 + 2 * sigma, Result("I_RMS1").AdjustedAlarmThresholds.WarningLevel, 9);
        }

        [Fact]
        public void ChannelValuesAndApplicationSettingFileAreAnalysedAndKeptInFiles()
        {
            machineConditionDataService.RegisterNormalDataFromFile(machineId, WriteDataFile("normal", 0));
            // With ApplicationSetting, the abnormal data is a min/max range taken from a setting
            // file instead of from captured data.
            condition.AbnormalDataClassification = AbnormalDataClassifications.ApplicationSetting;
            var settingFile = Path.Combine(folder.Path, "setting.csv");
            // Only I_RMS1 is listed, from 14 to 16, so FREQ gets no abnormal data.
            File.WriteAllLines(settingFile, ["Features,Min,Max", "I_RMS1,14,16"]);
            featuresAnalysisService.RegisterApplicationSettingFile(condition, settingFile);
            Assert.True(File.Exists(featuresAnalysisService.GetApplicationSettingFilePath(condition)));
            Assert.Equal([14, 16], Result("I_RMS1").AbnormalData);
            Assert.Null(Result("FREQ").AbnormalData);

            // Deleting the setting file also clears the analysis results.
            featuresAnalysisService.DeleteApplicationSettingFile(condition);
            Assert.False(File.Exists(featuresAnalysisService.GetApplicationSettingFilePath(condition)));
            Assert.Empty(condition.FeaturesAnalysisResults.Items);
        }

        [Fact]
        public void CompletionFlagsAndPickedFeaturesAreSavedAndReopened()
        {
            RegisterFromFiles();
            featuresAnalysisService.CompleteFeaturesSelection(Machine, condition.Id);
            featuresAnalysisService.CompleteAlarmThresholdCalculation(Machine, condition.Id);
            // The timing is set before the manual warning level, because changing the timing
            // afterwards would replace the 11.
            condition.FeaturesAnalysisResults.AlarmTiming = AlarmTimings.TwoTimesAnalysisData;
            Result("I_RMS1").AdjustedAlarmThresholds.WarningLevel = 11;
            // Picked analysis indexes are stored per condition id, here index 0.
            projectService.Project.MachineAndMonitoringDevices.Items[0].FeaturesPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId = new() { [condition.Id] = [0] };
            Assert.True(projectService.Save());

            var reopened = NewProjectService();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            // Everything below comes from the reopened project, not from objects in memory.
            var pair = reopened.Project.MachineAndMonitoringDevices.GetItem(machineId)!;
            var results = pair.Machine.AbnormalConditions.GetItem(condition.Id)!.FeaturesAnalysisResults;
            Assert.True(results.IsDataRegistrationCompleted && results.IsFeaturesSelectionCompleted && results.IsAlarmThresholdCalculationCompleted);
            Assert.Equal(AlarmTimings.TwoTimesAnalysisData, results.AlarmTiming);
            var current = results.Items.Single(i => i.IsSelected);
            Assert.Equal(new Symbol("I_RMS1"), current.Features.Symbol);
            Assert.Equal(11, current.AdjustedAlarmThresholds.WarningLevel);
            Assert.Equal([0], pair.FeaturesPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId![condition.Id]);
            Assert.True(pair.Machine.IsNormalDataRegistered);
        }

        [Fact]
        public async Task ValuesMemorizedInTheDeviceAreReadRegisteredAndCleared()
        {
            // Port 0, with the real port read back through simulator.Port after Start.
            using var simulator = new ModbusDeviceSimulator(0);
            simulator.Start();
            userConfigService.ModbusTcpPort = simulator.Port;
            var k7ddCommunicationService = new K7ddCommunicationService(new ModbusCommunicationService(new ModbusTcpClient(userConfigService)));
            // The device's slave address is also the Modbus unit id that the registers are set on.
            var slave = (byte)k7dd.SlaveAddress.Value;
            // One maximum and one minimum per channel of K7ddFeaturesSource.AllFeatures (I_RMS1 is
            // channel 4, in 1/100 A).
            simulator.SetRegister(slave, K7ddCommunicationService.MaxValuesAddress + 4, 1600);
            simulator.SetRegister(slave, K7ddCommunicationService.MinValuesAddress + 4, 1400);
            machineConditionDataService.RegisterNormalDataFromFile(machineId, WriteDataFile("normal", 0));
            // With ChannelValue, the abnormal data comes from the maximum and minimum memorized in
            // the device.
            condition.AbnormalDataClassification = AbnormalDataClassifications.ChannelValue;

            var results = await k7ddCommunicationService.ReadMaxMinValues(k7dd.IpAddress, slave, k7dd, Guid.NewGuid());
            Assert.False(results.IsAnyErrorOccured);
            featuresAnalysisService.RegisterValuesMemorizedInMonitoringDevice(condition, results.Option.maxValues, results.Option.minValues);
            Assert.True(File.Exists(featuresAnalysisService.GetFilePathOfValuesMemorizedInMonitoringDevice(condition)));
            // The range is stored as minimum, then maximum.
            Assert.Equal([14, 16], Result("I_RMS1").AbnormalData);

            // Clearing must write 1 to ClearMaxMinValuesAddress, which is checked on the
            // simulator.
            Assert.False((await k7ddCommunicationService.ClearMaxMinValues(k7dd.IpAddress, slave, Guid.NewGuid())).IsAnyErrorOccured);
            Assert.Equal(1, simulator.GetRegister(slave, K7ddCommunicationService.ClearMaxMinValuesAddress));
        }
    }
}
