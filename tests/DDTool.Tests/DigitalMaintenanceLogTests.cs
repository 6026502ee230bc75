/*
 * Tests the digital maintenance log, which places each capture of a machine between its normal
 * data and the abnormal data of its condition. The constructor creates a project with two K7dd
 * machines, each with a "Bearing/Wear" condition, and wires all services over one shared
 * ProjectService. RegisterCaptures loads normal data of 100 and four abnormal captures out of date
 * order. The tests then read the log, edit memos, delete a capture, save and reopen the project,
 * or list the target machines.
 */
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class DigitalMaintenanceLogTests : IDisposable
    {
        /// <summary>
        /// The base date. Captures are placed whole days after it, and the tests compare day
        /// offsets.
        /// </summary>
        private static readonly DateTime Day0 = new(2024, 5, 1);
        private readonly TempFolder folder = new();
        private readonly UserConfigService userConfigService;
        private readonly DataFileService dataFileService = new(new CsvReader(), new CsvWriter());
        private readonly ProjectService projectService;
        private readonly MachineService machineService;
        private readonly MachineConditionDataService machineConditionDataService;
        private readonly DigitalMaintenanceLogService logService;
        private readonly Guid machineId;
        private readonly Guid otherMachineId;

        public DigitalMaintenanceLogTests()
        {
            userConfigService = new UserConfigService(new XmlSerializer(), folder.Path);
            projectService = NewProjectService();
            machineService = new MachineService(projectService);
            machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            _ = new FeaturesAnalysisService(dataFileService, projectService, machineConditionDataService);
            logService = new DigitalMaintenanceLogService(projectService, dataFileService, machineService, machineConditionDataService);
            projectService.CreateNewProject(folder.Path, "Line1");
            var pairs = new MachineAndMonitoringDevicesService(projectService, machineService);
            // Three-phase three-wire wiring fixes the feature list that Data builds one series
            // for.
            pairs.AddNewItem("Pump", new K7dd(K7ddModels.Model01) { WiringMethod = WiringMethods.ThreePhaseThreeWire });
            pairs.AddNewItem("Fan", new K7dd(K7ddModels.Model01) { WiringMethod = WiringMethods.ThreePhaseThreeWire });
            machineId = projectService.Project.MachineAndMonitoringDevices.Items[0].Id;
            otherMachineId = projectService.Project.MachineAndMonitoringDevices.Items[1].Id;
            machineService.AddAbnormalCondition(machineId, "Bearing", "Wear");
            machineService.AddAbnormalCondition(otherMachineId, "Bearing", "Wear");
        }

        public void Dispose() => folder.Dispose();

        /// <summary>
        /// Also used to reopen the saved project into a separate service.
        /// </summary>
        private ProjectService NewProjectService() => new("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);

        /// <summary>
        /// The first abnormal condition of the machine, which is the one the constructor added.
        /// </summary>
        private static Guid ConditionId(ProjectService service, Guid id) => service.Project.MachineAndMonitoringDevices.GetItem(id)!.Machine.AbnormalConditions.Items[0].Id;

        /// <summary>
        /// A capture in which every feature has the raw value <paramref name="value"/>.
        /// </summary>
        private static List<List<short>> Data(short value) =>
            K7ddFeaturesSource.GetFeatures(WiringMethods.ThreePhaseThreeWire).Select(_ => new List<short> { value, value }).ToList();

        /// <summary>
        /// Normal data 100 on day 0, captures 150 (day 2), 120 (day 1), 180 (day 3) and the abnormal
        /// data 200 (day 4), all registered as the abnormal data of the machine's condition.
        /// </summary>
        private void RegisterCaptures()
        {
            var conditionId = ConditionId(projectService, machineId);
            machineConditionDataService.RegisterNormalData(machineId, Data(100), Day0);
            // Registered out of date order, so the log has to sort them.
            foreach (var (value, day) in new (short, int)[] { (150, 2), (120, 1), (180, 3), (200, 4) })
            {
                machineConditionDataService.RegisterAbnormalData(machineId, conditionId, Data(value), Day0.AddDays(day));
            }
        }

        [Fact]
        public void CapturesMovingTowardTheAbnormalDataGiveRisingProgressInDateOrder()
        {
            RegisterCaptures();
            var log = logService.GetDigitalMaintenanceLog(machineId);
            // Sorted by capture date. The normal data on day 0 is not an entry in the log.
            Assert.Equal([1, 2, 3, 4], log.CaptureDateTimes.Select(d => (d - Day0).Days));
            // Each progress equals (capture − 100) / (200 − 100): 120 gives 0.2, 150 gives 0.5,
            // 180 gives 0.8 and 200 gives 1.0. Rounding drops floating-point noise.
            Assert.Equal([0.2, 0.5, 0.8, 1.0], log.Progresses.Select(p => Math.Round(p, 9)));
            Assert.Equal(["", "", "", ""], log.Memos);
        }

        [Fact]
        public void MemoEditIsKeptAfterSaveAndReopen()
        {
            RegisterCaptures();
            // The memo is written into the list the log returns, and Save must keep that edit.
            logService.GetDigitalMaintenanceLog(machineId).Memos[1] = "Greased";
            Assert.True(projectService.Save());

            var reopened = NewProjectService();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            // New services over the reopened project, so nothing carries over in memory.
            var reopenedData = new MachineConditionDataService(reopened, dataFileService);
            var log = new DigitalMaintenanceLogService(reopened, dataFileService, new MachineService(reopened), reopenedData).GetDigitalMaintenanceLog(machineId);
            Assert.Equal(["", "Greased", "", ""], log.Memos);
            Assert.Equal(0.5, log.Progresses[1], 9);
        }

        [Fact]
        public void DeletingACaptureRemovesItWithItsMemo()
        {
            RegisterCaptures();
            logService.GetDigitalMaintenanceLog(machineId).Memos[2] = "Last check";
            // Index 1 is the day 2 capture. The memo at index 2 (day 3) moves to index 1 together
            // with its capture.
            logService.DeleteData(machineId, 1);
            var log = logService.GetDigitalMaintenanceLog(machineId);
            Assert.Equal([1, 3, 4], log.CaptureDateTimes.Select(d => (d - Day0).Days));
            Assert.Equal(["", "Last check", ""], log.Memos);
            Assert.Equal(3, log.Progresses.Count);
        }

        [Fact]
        public void TargetsAreOnlyMachinesWithNormalAndAbnormalData()
        {
            // Nothing is registered yet, so there are no targets.
            Assert.Empty(logService.GetTargets());
            // The other machine gets normal data only, which is not enough to make it a target.
            machineConditionDataService.RegisterNormalData(otherMachineId, Data(100), Day0);
            RegisterCaptures();
            Assert.Equal([machineId], logService.GetTargets().Select(m => m.Id));
        }
    }
}
