/*
 * Tests three features over one project created in a temporary folder: reading and exporting a
 * K7tm log, finding logging targets, and finding digital maintenance log targets. The constructor
 * wires the machine, device pair, condition data and logging services over a single
 * ProjectService. The K7tm test reads the log from a Modbus simulator and checks the exported CSV
 * line by line. The other two tests change the project state one step at a time and check the
 * target list after each step.
 */
using System.Net;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.DeviceSimulator;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class HomeTests : IDisposable
    {
        private readonly TempFolder folder = new();
        private readonly UserConfigService userConfigService;
        private readonly DataFileService dataFileService = new(new CsvReader(), new CsvWriter());
        private readonly ProjectService projectService;
        private readonly MachineService machineService;
        private readonly MachineAndMonitoringDevicesService machineAndMonitoringDevicesService;
        private readonly MachineConditionDataService machineConditionDataService;
        private readonly LoggingService loggingService;

        public HomeTests()
        {
            userConfigService = new UserConfigService(new XmlSerializer(), folder.Path);
            projectService = new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);
            machineService = new MachineService(projectService);
            machineAndMonitoringDevicesService = new MachineAndMonitoringDevicesService(projectService, machineService);
            machineConditionDataService = new MachineConditionDataService(projectService, dataFileService);
            // The logging service gets an empty CommunicationServiceContainer, and the test that
            // talks to a device builds its own communication service.
            loggingService = new LoggingService(projectService, userConfigService, new CommunicationServiceContainer(), dataFileService);
            projectService.CreateNewProject(folder.Path, "Line1");
        }

        public void Dispose() => folder.Dispose();

        [Fact]
        public async Task K7tmLogIsReadAndExportedToACsvInTheDeviceLoggingFolder()
        {
            using var sim = new ModbusDeviceSimulator(0);
            sim.Start();
            userConfigService.ModbusTcpPort = sim.Port;
            // Loopback, so the read reaches the simulator. Unit 1 is used both for the registers
            // and for the read.
            var k7tm = new K7tm(K7tmModels.Model01) { IpAddress = IPAddress.Loopback };
            machineAndMonitoringDevicesService.AddNewItem("Oven", k7tm);
            // CH1: two records, CH2: one; time (Unix seconds, high word first), 0.01 Ω, 0.1 %.
            sim.SetRegisters(1, K7tmCommunicationService.LogCh1Address, 2, 0x6600, 0x0000, 12345, 15, 0x6600, 0x003C, 12400, 20);
            // CH2 starts one LogChannelStride after CH1.
            sim.SetRegisters(1, K7tmCommunicationService.LogCh1Address + K7tmCommunicationService.LogChannelStride, 1, 0x6600, 0x0000, 5000, 3);

            var service = new K7tmCommunicationService(new ModbusCommunicationService(new ModbusTcpClient(userConfigService)));
            // The export below is built only from k7tm.ChannelParameters, so this read has to fill
            // them, and it must report no error.
            Assert.False((await service.ReadLog(k7tm.IpAddress, 1, k7tm, Guid.NewGuid())).IsAnyErrorOccured);
            var location = loggingService.GetLoggingDataLocation(k7tm)!;
            // The logging folder is Logging/<device id> under the project folder. The test creates
            // it before the export.
            Assert.Equal(Path.Combine(projectService.Project.FolderPath, "Logging", k7tm.Id.ToString()), location);
            Directory.CreateDirectory(location);
            var path = dataFileService.ExportK7tmLogDataFile(location, k7tm.ChannelParameters);

            Assert.Equal(location, Path.GetDirectoryName(path));
            // The words 0x6600 and 0x0000 make 0x66000000 seconds, shown in local time. The second
            // CH1 record adds 0x003C, which is 60 seconds.
            var time = DateTimeOffset.FromUnixTimeSeconds(0x66000000).LocalDateTime;
            string Text(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");
            // Raw values are scaled: 12345 × 0.01 Ω = 123.45 and 15 × 0.1 % = 1.5. Likewise 12400
            // becomes 124, 20 becomes 2, 5000 becomes 50 and 3 becomes 0.3.
            Assert.Equal(
            [
                "Channel,RecordedAt,Resistance[Ω],HeaterDeterioration[%]",
                $"CH1,{Text(time)},123.45,1.5",
                $"CH1,{Text(time.AddSeconds(60))},124,2",
                $"CH2,{Text(time)},50,0.3",
            ], File.ReadAllLines(path!));
        }

        [Fact]
        public void LoggingHasATargetOnceADeviceHasCompletedItsBasicSettings()
        {
            var k7tm = new K7tm(K7tmModels.Model01);
            machineAndMonitoringDevicesService.AddNewItem("Oven", k7tm);
            // A newly added device has not completed its settings, so there is no logging target
            // yet.
            Assert.False(loggingService.HasLoggingTarget());

            // All three completion flags are set here. The test only shows that this set is
            // enough.
            k7tm.IsCommunicationSettingsCompleted = k7tm.IsInitialSettingsCompleted = k7tm.IsTriggerSettingsCompleted = true;
            Assert.True(loggingService.HasLoggingTarget());
            Assert.Same(k7tm, Assert.Single(loggingService.GetLoggingTargetMachineAndDevices()).MonitoringDevice);
        }

        [Fact]
        public void MaintenanceLogTargetsAreTheMachinesWithNormalAndAbnormalData()
        {
            var digitalMaintenanceLogService = new DigitalMaintenanceLogService(projectService, dataFileService, machineService, machineConditionDataService);
            // The Fan gets no data and stays out of the target list.
            machineAndMonitoringDevicesService.AddNewItem("Pump", new K7dd(K7ddModels.Model01));
            machineAndMonitoringDevicesService.AddNewItem("Fan", new K7dd(K7ddModels.Model01));
            var pump = projectService.Project.MachineAndMonitoringDevices.Items[0].Machine;
            machineService.AddAbnormalCondition(pump.Id, "Bearing", "Wear");
            var conditionId = pump.AbnormalConditions.Items[0].Id;
            var file = Path.Combine(folder.Path, "data.csv");
            // One file serves as both normal and abnormal data. Only the registration steps matter
            // here.
            File.WriteAllLines(file, ["CapturedAt,2024-05-01T10:00:00.0000000", "I_RMS1,FREQ", "10,50", "10.2,50"]);

            machineConditionDataService.RegisterNormalDataFromFile(pump.Id, file);
            // Normal data alone does not make the machine a target.
            Assert.Empty(digitalMaintenanceLogService.GetTargets());
            machineConditionDataService.RegisterAbnormalDataFromFile(pump.Id, conditionId, file);
            Assert.Same(pump, Assert.Single(digitalMaintenanceLogService.GetTargets()));
            // Unregistering the abnormal data removes the machine from the targets again.
            machineConditionDataService.UnregisterAbnormalData(pump.Id, conditionId);
            Assert.Empty(digitalMaintenanceLogService.GetTargets());
        }
    }
}
