/*
 * Runs the logging service end to end against an in-process Modbus simulator. The constructor
 * builds the same service graph as the app, adds both devices to a new project with every settings
 * flag done, and loads fixed register values, so each test only starts, stops and inspects.
 * LogAsync is the shared run: prepare, one StartLogging task per target on the thread pool, wait
 * for enough polls, stop, then require every task to end. The tests check per-device series,
 * statuses and CSV data files, a timeout from a silent unit, target selection, and what a project
 * save keeps.
 */
using System.Net;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.DeviceSimulator;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    /// <summary>
    /// Logging of a K7DD (unit 1) and a K7TM (unit 2) on one DeviceSimulator, through the services
    /// wired as App.xaml.cs wires them.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// Short poll period, so three samples per device arrive well inside LogAsync's ten-second
        /// limit.
        /// </summary>
        private static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(50);

        private readonly TempFolder folder = new();
        /// <summary>
        /// The simulator is started before the config is built, and the port it reports is put in
        /// the config so the Modbus client connects to it.
        /// </summary>
        private readonly ModbusDeviceSimulator sim = new(0);
        private readonly UserConfigService userConfigService;
        private readonly ProjectService projectService;
        private readonly MachineAndMonitoringDevicesService pairs;
        private readonly LoggingService loggingService;
        private readonly K7dd k7dd = new(K7ddModels.Model01) { IpAddress = IPAddress.Loopback };
        private readonly K7tm k7tm = new(K7tmModels.Model01) { IpAddress = IPAddress.Loopback };

        public LoggingTests()
        {
            sim.Start();
            // A 300 ms timeout keeps the silent-unit test quick; the first test raises it when
            // both devices must answer.
            userConfigService = new UserConfigService(new XmlSerializer(), folder.Path) { ModbusTcpPort = sim.Port, TimeoutMilliseconds = 300 };
            var modbus = new ModbusCommunicationService(new ModbusTcpClient(userConfigService));
            // Every family's communication service wraps the one shared Modbus service, so the
            // logging service can resolve the right one for each device type it meets.
            var container = new CommunicationServiceContainer();
            container.RegisterItem<IModbusCommunicationService>(modbus);
            container.RegisterItem<IK7ddCommunicationService>(new K7ddCommunicationService(modbus));
            container.RegisterItem<IK7tmCommunicationService>(new K7tmCommunicationService(modbus));
            container.RegisterItem<IK7geCommunicationService>(new K7geCommunicationService(modbus));
            container.RegisterItem<IK6pmCommunicationService>(new K6pmCommunicationService(modbus));
            container.RegisterItem<IK6cmCommunicationService>(new K6cmCommunicationService(modbus));
            projectService = NewProjectService();
            pairs = new MachineAndMonitoringDevicesService(projectService, new MachineService(projectService));
            loggingService = new LoggingService(projectService, userConfigService, container, new DataFileService(new CsvReader(), new CsvWriter()));

            projectService.CreateNewProject(folder.Path, "Line1");
            // The K7TM answers as unit 2 while the K7DD's registers are loaded on unit 1, so both
            // share one simulator without overlapping.
            k7tm.SlaveAddress.SetValue(2);
            foreach (var (name, device) in new (string, IMonitoringDevice)[] { ("Press", k7dd), ("Oven", k7tm) })
            {
                // All three flags are set so both pairs count as logging targets; the
                // target-selection test clears them to show that they matter.
                device.IsCommunicationSettingsCompleted = device.IsInitialSettingsCompleted = device.IsTriggerSettingsCompleted = true;
                pairs.AddNewItem(name, device);
            }
            // K7DD: V_RMS1 (channel 0) 100.5, FREQ (channel 10) 50.0; alarm output on, trigger input off.
            sim.SetRegister(1, K7ddCommunicationService.LoggingValuesAddress, 1005);
            // Offset 10 from the values base is the FREQ slot, and 500 is expected back as 50.
            sim.SetRegister(1, K7ddCommunicationService.LoggingValuesAddress + 10, 500);
            sim.SetRegisters(1, K7ddCommunicationService.LoggingStatusesAddress, 1, 0);
            // K7TM (one channel): resistance 12.34 Ω, deterioration 5.5 %; burnout alarm on.
            sim.SetRegisters(2, K7tmCommunicationService.LoggingValuesAddress, 1234, 55);
            sim.SetRegisters(2, K7tmCommunicationService.LoggingStatusesAddress, 0, 1);
        }

        public void Dispose()
        {
            // Logging is stopped before the simulator and folder are disposed, so no StartLogging
            // task still uses them.
            loggingService.StopLogging();
            sim.Dispose();
            folder.Dispose();
        }

        private ProjectService NewProjectService() => new("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);

        /// <summary>
        /// Starts every logging target as the logging screen does and waits until each answering
        /// device has polled three times.
        /// </summary>
        private async Task<CommunicationResults<Exception>[]> LogAsync(params IMonitoringDevice[] answering)
        {
            // Targets come back K7DD first, then K7TM, so the returned results are in that order
            // and results[1] belongs to the K7TM.
            var devices = loggingService.GetLoggingTargetDevices();
            loggingService.PrepareBeforeLogging(devices);
            Assert.True(loggingService.IsProcessing);
            // Each device polls on its own pool task, so a device that never answers cannot hold
            // up the other.
            var tasks = devices.Select(d => Task.Run(() => loggingService.StartLogging(d, Interval))).ToArray();
            var until = DateTime.Now.AddSeconds(10);
            // Only the devices passed in are waited for; a silent one is left out, so the loop
            // ends once the others have three time stamps, or after ten seconds at worst.
            while (answering.Any(d => d.TimeStamps.Count < 3) && DateTime.Now < until)
            {
                await Task.Delay(20);
            }
            loggingService.StopLogging();
            Assert.False(loggingService.IsProcessing);
            var all = Task.WhenAll(tasks);
            // WhenAny returns the WhenAll task only if every logging task ended within three
            // seconds of StopLogging; otherwise it returns the delay and the assertion fails.
            Assert.Same(all, await Task.WhenAny(all, Task.Delay(3000)));
            return await all;
        }

        private static void AssertSeries(IMonitoringDevice device, string body, double value)
        {
            // Single fails both when no logging feature has this symbol body and when two do.
            var series = device.LoggingTargetFeatures.Single(p => p.Features.Symbol.Body == body);
            Assert.True(device.TimeStamps.Count >= 3);
            Assert.Equal(device.TimeStamps.Order(), device.TimeStamps);
            // The registers never change during a run, so every sample equals one value; register
            // 1005 gives 100.5 for each of the n time stamps.
            Assert.Equal(Enumerable.Repeat(value, device.TimeStamps.Count), series.Values!);
            // Indexes 0 to n-1 mean exactly one value was stored for each time stamp, none skipped
            // or doubled.
            Assert.Equal(Enumerable.Range(0, device.TimeStamps.Count), series.TimeStampIndexes!);
        }

        [Fact]
        public async Task DevicesOfTwoFamiliesAreLoggedIntoTheirSeriesAndDataFilesUntilStop()
        {
            // Both devices answer: a busy machine must not turn a slow reply into a timeout.
            userConfigService.TimeoutMilliseconds = 3000;
            var results = await LogAsync(k7dd, k7tm);

            Assert.All(results, r => Assert.False(r.IsAnyErrorOccured));
            AssertSeries(k7dd, "V_RMS1", 100.5);
            AssertSeries(k7dd, "FREQ", 50);
            Assert.All(k7dd.K7ddStatuses.GetValues(K7dd.AlarmOutputStatus), v => Assert.Equal(1, v));
            AssertSeries(k7tm, "R_CH1", 12.34);
            AssertSeries(k7tm, "DET_CH1", 5.5);
            // Status values for channel 0 must hold 1 at every time stamp, matching the burnout
            // register set to 1.
            var burnout = k7tm.Statuses.GetValues(K7tmLoggingStatus.BurnoutAlarmKey, 0);
            Assert.Equal(Enumerable.Repeat(1, k7tm.TimeStamps.Count), burnout.values);
            foreach (var device in new IMonitoringDevice[] { k7dd, k7tm })
            {
                Assert.True(loggingService.LoggingDataLocationExisted(device));
                // Single requires exactly one data file per device; it holds a header plus one row
                // per time stamp, so 3 time stamps give 4 lines.
                var lines = File.ReadAllLines(Directory.GetFiles(loggingService.GetLoggingDataLocation(device)!).Single());
                Assert.StartsWith("DateTime,", lines[0]);
                Assert.Equal(device.TimeStamps.Count + 1, lines.Length);
            }
        }

        [Fact]
        public async Task ADeviceThatDoesNotAnswerReportsTheErrorWhileTheOtherGoesOn()
        {
            // The K7TM, unit 2, stops answering, so its polls end in timeouts while the K7DD keeps
            // logging.
            sim.SilentUnitId = 2;
            var notUpdated = 0;
            // The handler runs on the logging tasks' threads, so the count uses Interlocked; only
            // K7TM updates flagged as not updated are counted.
            loggingService.OnLoggingDataUpdated += (s, e) => { if (e.targetDevice == k7tm && !e.isUpdated) { Interlocked.Increment(ref notUpdated); } };

            var results = await LogAsync(k7dd);

            AssertSeries(k7dd, "V_RMS1", 100.5);
            Assert.Empty(k7tm.TimeStamps);
            Assert.True(notUpdated > 0);
            Assert.True(results[1].IsTimeout);
        }

        [Fact]
        public async Task LoggingTargetsFollowTheBasicSettingsAndAZeroIntervalPollsNothing()
        {
            Assert.Equal([k7dd, k7tm], loggingService.GetLoggingTargetDevices());
            k7dd.IsTriggerSettingsCompleted = false;
            // Clearing the K7DD's trigger flag leaves only the second pair, the K7TM's, as a
            // target.
            Assert.Same(projectService.Project.MachineAndMonitoringDevices.Items[1], loggingService.GetLoggingTargetMachineAndDevices().Single());
            k7tm.IsInitialSettingsCompleted = false;
            Assert.False(loggingService.HasLoggingTarget());

            loggingService.PrepareBeforeLogging([k7dd]);
            // A zero interval is refused: the result carries an ArgumentOutOfRangeException and no
            // sample is taken.
            var results = await loggingService.StartLogging(k7dd, TimeSpan.Zero);
            Assert.IsType<ArgumentOutOfRangeException>(results.Option);
            Assert.Empty(k7dd.TimeStamps);
        }

        [Fact]
        public void LoggingSettingsAreSavedWithTheProject()
        {
            var pair = projectService.Project.MachineAndMonitoringDevices.Items[0];
            k7dd.LoggingInterval = K7ddLoggingIntervals.Thirty_Seconds;
            pair.LoggingInfo.LoggingTargetType = LoggingTargetTypes.AlarmSettings;
            pair.LoggingInfo.ShownSensorIndexs = [new(1, 15)];
            pair.LoggingInfo.ShownStatusesIndexes = [1];
            // Features are passed FREQ first, then I_RMS1, and the reopened device must list them
            // in that same order.
            loggingService.UpdateLoggingTargetFeatures(pair.LoggingInfo, k7dd, [K7ddFeaturesSource.AllFeatures[10], K7ddFeaturesSource.AllFeatures[4]]);
            Assert.True(projectService.Save());

            var reopened = NewProjectService();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            var item = reopened.Project.MachineAndMonitoringDevices.Items[0];
            var device = (K7dd)item.MonitoringDevice;
            Assert.Equal(K7ddLoggingIntervals.Thirty_Seconds, device.LoggingInterval);
            Assert.Equal(["FREQ", "I_RMS1"], device.LoggingTargetK7ddFeaturesInfo.Select(f => f.Symbol.Body));
            Assert.Equal(LoggingTargetTypes.AlarmSettings, item.LoggingInfo.LoggingTargetType);
            Assert.Equal([new KeyValuePair<int, int>(1, 15)], item.LoggingInfo.ShownSensorIndexs!);
            Assert.Equal([1], item.LoggingInfo.ShownStatusesIndexes!);
            // ShownFeaturesIndexes is never set here; after reopening it must be a non-null, empty
            // collection.
            Assert.Empty(item.LoggingInfo.ShownFeaturesIndexes!);
        }
    }
}
