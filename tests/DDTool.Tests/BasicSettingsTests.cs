/*
 * Drives the device communication services against a ModbusDeviceSimulator on the loopback
 * address, and drives the project services against files in a temporary folder. Each device test
 * writes settings that differ from the defaults, reads them back into a freshly constructed device
 * object, and compares the two through a local Settings tuple. It then resets the read object to
 * its defaults and compares it with a parameterless device. The K6PM test steps through sensor
 * registration, checking the command registers the service leaves on the simulator. The K7TM
 * cancel test times how fast a running measurement stops. The last tests save and reopen a project
 * with changed settings, and register trigger features from a capture and from CSV files.
 */
using System.Net;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.ReferenceRegistanceRegistrationService;
using DDTool.DeviceSimulator;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;
using DDTool.Domain.Measurement;

namespace DDTool.Tests
{
    /// <summary>
    /// Initial and trigger settings, the K6PM sensor registration and the K7TM reference
    /// resistance, against a DeviceSimulator through the services wired as App.xaml.cs wires them.
    /// Each round trip starts from settings that all differ from the defaults.
    /// </summary>
    public class BasicSettingsTests : IDisposable
    {
        /// <summary>
        /// The simulator runs in-process, so every device is addressed at loopback.
        /// </summary>
        private static readonly IPAddress ip = IPAddress.Loopback;

        private readonly TempFolder folder = new();

        /// <summary>
        /// Its listening port is read from sim.Port after Start and handed to the Modbus client
        /// through the user config.
        /// </summary>
        private readonly ModbusDeviceSimulator sim = new(0);

        /// <summary>
        /// One Modbus service per test instance, shared by all device services a test creates.
        /// </summary>
        private readonly ModbusCommunicationService modbus;

        /// <summary>
        /// One cancellation id covers every call in a test; the K7TM cancel test passes it to
        /// CancelRepetitionProcess to stop its measurement.
        /// </summary>
        private readonly Guid cancelId = Guid.NewGuid();

        public BasicSettingsTests()
        {
            // The simulator is started before its Port is copied into the user config below.
            sim.Start();
            var userConfigService = new UserConfigService(new XmlSerializer(), folder.Path) { ModbusTcpPort = sim.Port };
            modbus = new ModbusCommunicationService(new ModbusTcpClient(userConfigService));
        }

        public void Dispose()
        {
            // The simulator is stopped before the temporary folder is removed.
            sim.Dispose();
            folder.Dispose();
        }

        /// <summary>
        /// Fails the test if any step of a communication call reported an error.
        /// </summary>
        private static void Ok(CommunicationResults results) => Assert.False(results.IsAnyErrorOccured);

        [Fact]
        public async Task K7ddSettingsComeBackFromTheDeviceAndDefaultsRestoreThem()
        {
            var service = new K7ddCommunicationService(modbus);
            var k7dd = new K7dd(K7ddModels.Model01)
            {
                IpAddress = ip, WiringMethod = WiringMethods.Delta, CurrentInputRange = CurrentInputRanges.A400, VoltageInputRange = VoltageInputRanges.V400,
                TriggerMode = TriggerModes.SystemTriggerInput, TriggerClassification = TriggerClassifications.EqualOrAbove, TriggerSourceIndex = 2,
            };
            // Each SetValue sets a value that differs from the default, so a field the device
            // leaves unchanged would show up as a mismatch.
            k7dd.SlaveAddress.SetValue(3);
            k7dd.ParameterCalculationCycle.SetValue(100);
            k7dd.TriggerLevel.SetValue(-12.34);
            k7dd.DelayCount.SetValue(5);
            k7dd.MeasureCount.SetValue(200);
            k7dd.Hysteresis.SetValue(1.5);
            // Slave address 3 is used for both writing and reading.
            var slave = (byte)k7dd.SlaveAddress.Value;
            Ok(await service.WriteInitialSettings(ip, slave, k7dd, cancelId));
            Ok(await service.WriteTriggerSettings(ip, slave, k7dd, cancelId));

            // A new object starts at the defaults, so a matching comparison shows the values came
            // from the device.
            var read = new K7dd(K7ddModels.Model01);
            Ok(await service.ReadInitialSettings(ip, slave, read, cancelId));
            Ok(await service.ReadTriggerSettings(ip, slave, read, cancelId));
            Assert.Equal(Settings(k7dd), Settings(read));
            // The negative decimal trigger level is checked again as a decimal, after it has gone
            // through the device registers.
            Assert.Equal(-12.34, read.TriggerLevel.ValueAsDecimal);

            // Both resets return true here because the read values differ from the defaults.
            Assert.True(read.SetDefaultValuesToInitialSettings());
            Assert.True(read.SetDefaultValuesToTriggerSettings());
            // TriggerSourceIndex is zeroed by hand before the object is compared with a
            // parameterless K7dd.
            read.TriggerSourceIndex = 0;
            Assert.Equal(Settings(new K7dd()), Settings(read));
            // With the trigger settings already at their defaults, the test expects a second reset
            // to return false.
            Assert.False(read.SetDefaultValuesToTriggerSettings());

            // A boxed ValueTuple compares its elements one by one, and the parameters contribute
            // their Value rather than the wrapper objects.
            static object Settings(K7dd d) => (d.WiringMethod, d.CurrentInputRange, d.VoltageInputRange, d.ParameterCalculationCycle.Value,
                d.TriggerMode, d.TriggerClassification, d.TriggerSourceIndex, d.TriggerLevel.Value, d.DelayCount.Value, d.MeasureCount.Value, d.Hysteresis.Value);
        }

        [Fact]
        public async Task K6cmSettingsComeBackFromTheDeviceAndDefaultsRestoreThem()
        {
            // The K6CM calls take no slave address, unlike the K7DD and K7GE ones.
            var service = new K6cmCommunicationService(modbus);
            var k6cm = new K6cm(K6cmModels.K6cm01)
            {
                IpAddress = ip, CurrentAlarmLatch = AlarmLatchRange.Enabled, CurrentOutputMethod = TransistorOutputMethod.NormallyClosed,
                CurrentInputRange = CurrentInputRanges.A200, CurrentUseRunningTime = UseRunningTimeRange.Enabled, CurrentDisplayValueType = DisplayValueType.Average,
                CurrentTemperatureUnitRange = TemperatureUnitRange.Fahrenheit, CurrentCircuitTopologyRange = CircuitTopologyRange.ThreePhase,
                CurrentUsingInverterRange = UsingInverterRange.Used, CurrentInverterSpecialMeasurementRange = InverterSpecialMeasurementRange.Enabled,
                CurrentTriggerModeRange = TriggerModeRange.External, CurrentMovingAverageTimesRange = MovingAverageTimesRange.Times10,
                CurrentDegradationLevel1MovingAverageTimes = DegradationLevel1MovingAverageTimes.Times5,
                CurrentDegradationLevel2MovingAverageTimes = DegradationLevel2MovingAverageTimes.Times20, CurrentTriggerTypeRange = TriggerTypeRange.FallingEdge,
            };
            // These parameters take double values.
            k6cm.DelayCount.SetValue(7.0);
            k6cm.TriggerLevel.SetValue(12.5);
            k6cm.MeasureCount.SetValue(30.0);
            Ok(await service.WriteInitialSettings(ip, k6cm, cancelId));
            Ok(await service.WriteTriggerSettings(ip, k6cm, cancelId));

            var read = new K6cm(K6cmModels.K6cm01);
            Ok(await service.ReadInitialSettings(ip, read, cancelId));
            Ok(await service.ReadTriggerSettings(ip, read, cancelId));
            Assert.Equal(Settings(k6cm), Settings(read));

            Assert.True(read.SetDefaultValuesToInitialSettings());
            Assert.True(read.SetDefaultValuesToTriggerSettings());
            // The read object is expected to equal a parameterless K6cm after both resets.
            Assert.Equal(Settings(new K6cm()), Settings(read));

            static object Settings(K6cm d) => (d.CurrentAlarmLatch, d.CurrentOutputMethod, d.CurrentInputRange, d.CurrentUseRunningTime, d.CurrentDisplayValueType,
                d.CurrentTemperatureUnitRange, d.CurrentCircuitTopologyRange, d.CurrentUsingInverterRange, d.CurrentInverterSpecialMeasurementRange,
                d.CurrentTriggerModeRange, d.CurrentMovingAverageTimesRange, d.CurrentDegradationLevel1MovingAverageTimes, d.CurrentDegradationLevel2MovingAverageTimes,
                d.CurrentTriggerTypeRange, d.DelayCount.Value, d.TriggerLevel.Value, d.MeasureCount.Value);
        }

        [Fact]
        public async Task K7geSettingsComeBackFromTheDeviceAndDefaultsRestoreThem()
        {
            var service = new K7geCommunicationService(modbus);
            var k7ge = new K7ge(K7geModels.Model01)
            {
                IpAddress = ip, SettingChangeProtection = SettingChangeProtection.Enabled, AlarmPolarity = AlarmPolarity.NormallyClosed,
                DrivingTotalUse = DrivingTotalUse.Enabled, MaximumCH = MaximumCH.TwoCH,
                TriggerSignalReverse = TriggerSignalReverse.Reverse, AverageProcessing = AverageProcessing.Enabled,
            };
            // Slave address 5 is set and then reused for every call.
            k7ge.SlaveAddress.SetValue(5);
            k7ge.MotorStopWatingTime.SetValue(60);
            k7ge.TimeToWaitToStabilize.SetValue(30);
            var slave = (byte)k7ge.SlaveAddress.Value;
            Ok(await service.WriteInitialSettings(ip, slave, k7ge, cancelId));
            Ok(await service.WriteTriggerSettings(ip, slave, k7ge, cancelId));

            var read = new K7ge(K7geModels.Model01);
            Ok(await service.ReadInitialSettings(ip, slave, read, cancelId));
            Ok(await service.ReadTriggerSettings(ip, slave, read, cancelId));
            // The enum settings and both waiting times must all come back from the device.
            Assert.Equal(Settings(k7ge), Settings(read));

            Assert.True(read.SetDefaultValuesToInitialSettings());
            Assert.True(read.SetDefaultValuesToTriggerSettings());
            Assert.Equal(Settings(new K7ge()), Settings(read));

            static object Settings(K7ge d) => (d.SettingChangeProtection, d.AlarmPolarity, d.DrivingTotalUse, d.MaximumCH,
                d.TriggerSignalReverse, d.AverageProcessing, d.MotorStopWatingTime.Value, d.TimeToWaitToStabilize.Value);
        }

        [Fact]
        public async Task K6pmInitialSettingsComeBackFromTheDeviceAndDefaultsRestoreThem()
        {
            var service = new K6pmCommunicationService(modbus);
            var k6pm = new K6pm(K6pmModels.Model01)
            {
                IpAddress = ip, CurrentTemperatureUnit = TemperatureUnitRange.Fahrenheit, CurrentArrivalPrediction = PredictedArrivalTimeRange.Enabled,
                CurrentAlarmLatch = AlarmLatchRange.Enabled, CurrentTransistorOutput = TransistorOutputTypeRange.ThreeOutputs,
                CurrentUseRunningTime = UseRunningTimeRange.Enabled, Tr3OutputMode = Tr3OutputModes.Warning,
            };
            // Only the initial settings are exercised for the K6PM here.
            Ok(await service.WriteInitialSettings(ip, k6pm, cancelId));

            var read = new K6pm(K6pmModels.Model01);
            Ok(await service.ReadInitialSettings(ip, read, cancelId));
            Assert.Equal(Settings(k6pm), Settings(read));
            // With three transistor outputs selected, the read object reports the Tr3 output mode
            // as enabled.
            Assert.True(read.Tr3OutputModeEnabled());

            Assert.True(read.SetDefaultValuesToInitialSettings());
            Assert.Equal(Settings(new K6pm()), Settings(read));

            static object Settings(K6pm d) => (d.CurrentTemperatureUnit, d.CurrentArrivalPrediction, d.CurrentAlarmLatch, d.CurrentTransistorOutput,
                d.CurrentUseRunningTime, d.Tr3OutputMode);
        }

        [Fact]
        public async Task K6pmSensorRegistrationLeavesTheCommandsAndReadsTheSensor()
        {
            var service = new K6pmCommunicationService(modbus);
            var k6pm = new K6pm(K6pmModels.Model01) { IpAddress = ip, CurrentSensorNo = "3" };
            // These helpers read the command register and the command sensor-number register that
            // the service leaves on the simulator.
            ushort Command() => sim.GetRegister(K6pmCommunicationService.SettingsUnitId, K6pmCommunicationService.SensorCommandRegister);
            ushort CommandSensorNo() => sim.GetRegister(K6pmCommunicationService.SettingsUnitId, K6pmCommunicationService.SensorCommandSensorNoRegister);
            // The third sensor-data block (index 2) is prepared, and the test later expects it to
            // be reported as sensor "3".
            var block = (ushort)(K6pmCommunicationService.SensorDataAddress + 2 * K6pmCommunicationService.SensorDataBlockSize);
            // Setting the Data_exist bit makes this the only block that reads as holding data.
            sim.SetRegister(K6pmCommunicationService.SettingsUnitId, (ushort)(block + K6pmCommunicationService.SensorStatusOffset), (ushort)SensorStatus.StatusBit.Data_exist);
            // Cell temperatures 190, 191, … (200 + i − 10), one per cell.
            var cells = Enumerable.Range(0, CellTempList.CellCount).Select(i => (short)(200 + i - 10)).ToArray();
            // A 1 goes into the register at CellTempOffset, the temperatures follow it, and each
            // short is stored as its ushort bit pattern.
            sim.SetRegisters(K6pmCommunicationService.SettingsUnitId, (ushort)(block + K6pmCommunicationService.CellTempOffset),
                new ushort[] { 1 }.Concat(cells.Select(c => (ushort)c)).ToArray());

            Ok(await service.MoveToSensorSearchMode(ip, cancelId));
            Assert.Equal(K6pmCommunicationService.SensorSearchModeCommand, Command());
            // ReadSensorData and ReadCellTempListKeepingConnection run on this open connection,
            // which Disconnect closes before RegisterSensorPosition.
            Assert.True(await modbus.ConnectAsync(ip, cancelId));
            // One status object for each sensor slot, built from the device's info list.
            var statuses = new SensorStatusList(k6pm.Id.ToString(), k6pm.DeviceInfoList).StatusList.ToList();
            foreach (var status in statuses)
            {
                var result = await service.ReadSensorData(k6pm, status, cancelId, true);
                Ok(result);
                // Option returns the status object that was passed in, so the list is updated in
                // place.
                Assert.Same(status, result.Option);
            }
            // Only the block marked with Data_exist comes back valid.
            Assert.Equal(new[] { "3" }, statuses.Where(s => s.IsValid).Select(s => s.SensorNo));
            // Completion is refreshed from the read statuses, leaving sensor 3 as the only sensor
            // with basic settings completed.
            k6pm.RefleshSensorBasicSettingsStatus(statuses);
            Assert.Equal(new[] { 3 }, k6pm.ListSensorSettingBasicCompleted);

            // CurrentSensorNoInt turns "3" into 3, and the mode command writes that number next to
            // the command.
            Ok(await service.MoveToSensorPositionAdjustmentMode(ip, k6pm.CurrentSensorNoInt, cancelId));
            Assert.Equal((K6pmCommunicationService.SensorPositionAdjustmentModeCommand, (ushort)3), (Command(), CommandSensorNo()));
            var cellTemps = await service.ReadCellTempListKeepingConnection(k6pm, cancelId);
            Ok(cellTemps);
            Assert.True(cellTemps.Option.Result);
            // The ushort registers turn back into the original signed values, so the round trip is
            // exact.
            Assert.Equal(cells, cellTemps.Option.GetCellTempValues());
            modbus.Disconnect(ip, cancelId);
            Ok(await service.RegisterSensorPosition(ip, k6pm.CurrentSensorNoInt, cancelId));
            Assert.Equal((K6pmCommunicationService.RegisterSensorPositionCommand, (ushort)3), (Command(), CommandSensorNo()));

            // After the sensor is registered, the search result is reflected and the device is
            // returned to monitoring mode, each step checked through the command register.
            Ok(await service.ReflectSensorSearchResult(ip, cancelId));
            Assert.Equal(K6pmCommunicationService.ReflectSensorSearchResultCommand, Command());
            Ok(await service.MoveToMonitoringMode(ip, cancelId));
            Assert.Equal(K6pmCommunicationService.MonitoringModeCommand, Command());
        }

        [Fact]
        public async Task K7tmInitialSettingsAndRegisteredReferenceResistanceComeBackFromTheDevice()
        {
            var service = new K7tmCommunicationService(modbus);
            var registration = new ReferenceRegistanceRegistrationService(
                new ProjectService("DDTool", new Version(1, 0, 0), new XmlSerializer(), new UserConfigService(new XmlSerializer(), folder.Path)),
                new DataFileService(new CsvReader(), new CsvWriter()));
            var k7tm = new K7tm(K7tmModels.Model01) { IpAddress = ip, MaximumCH = MaximumCH.TwoCH };
            // Channel 0 gets three samples, and CH1 later reads back as 10.2, which is both their
            // mean and their median.
            Assert.True(registration.RegisterReferenceResistance(k7tm, 0, new[] { 10.0, 10.2, 10.4 }));
            Assert.True(registration.RegisterReferenceResistance(k7tm, 1, new[] { 20.5 }));
            // An empty sample list is refused and leaves channel 1 at 20.5.
            Assert.False(registration.RegisterReferenceResistance(k7tm, 1, Array.Empty<double>()));
            // No slave address was set, so the default one is used for both writing and reading.
            var slave = (byte)k7tm.SlaveAddress.Value;
            Ok(await service.WriteInitialSettings(ip, slave, k7tm, cancelId));
            Ok(await service.WriteReferenceResistance(ip, slave, k7tm, cancelId));

            var read = new K7tm(K7tmModels.Model01);
            Ok(await service.ReadInitialSettings(ip, slave, read, cancelId));
            Ok(await service.ReadReferenceResistance(ip, slave, read, cancelId));
            // The two-channel setting comes back with the initial settings.
            Assert.True(read.IsTwoCH);
            Assert.Equal((10.2, 20.5), (read.ReferenceResistanceCH1.ValueAsDecimal, read.ReferenceResistanceCH2.ValueAsDecimal));

            Assert.True(read.SetDefaultValuesToInitialSettings());
            // Resetting the initial settings turns the two-channel mode off again.
            Assert.False(read.IsTwoCH);
        }

        [Fact]
        public async Task K7tmMeasurementEndsAtOnceAsCanceledOnCancel()
        {
            var service = new K7tmCommunicationService(modbus);
            var k7tm = new K7tm(K7tmModels.Model01) { IpAddress = ip };
            // The measurement is started but not awaited, so it can be cancelled while it runs.
            var measurement = service.MeasureHeaterResistance(ip, (byte)k7tm.SlaveAddress.Value, k7tm, cancelId);
            // Waiting half an interval makes the cancel arrive in the middle of a wait between
            // measurements.
            await Task.Delay(K7tmCommunicationService.MeasurementIntervalMilliseconds / 2);

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            service.CancelRepetitionProcess(cancelId);
            var results = await measurement;

            Assert.True(results.IsCanceled);
            // A cancelled measurement leaves no CH1 value.
            Assert.Null(results.Option.CH1);
            // Finishing within one interval shows the wait was cut short rather than left to run
            // out.
            Assert.True(stopwatch.ElapsedMilliseconds < K7tmCommunicationService.MeasurementIntervalMilliseconds);
        }

        /// <summary>
        /// A project with one K7DD pair, built as App.xaml.cs builds the services.
        /// </summary>
        private (ProjectService projectService, Guid id) NewProjectWith(K7dd k7dd)
        {
            // Built the same way as in the application, with the project stored in the temporary
            // folder.
            var projectService = new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), new UserConfigService(new XmlSerializer(), folder.Path));
            projectService.CreateNewProject(folder.Path, "Line1");
            new MachineAndMonitoringDevicesService(projectService, new MachineService(projectService)).AddNewItem("Pump", k7dd);
            // The new pair is the project's only item, so its id is at index 0.
            return (projectService, projectService.Project.MachineAndMonitoringDevices.Items[0].Id);
        }

        [Fact]
        public void ConfirmedSettingsChangesAreSavedAndReopened()
        {
            // Both completion flags start as true, so the test can see the changes clear them.
            var k7dd = new K7dd(K7ddModels.Model01) { IsInitialSettingsCompleted = true, IsTriggerSettingsCompleted = true };
            var (projectService, id) = NewProjectWith(k7dd);
            var service = new MonitoringDeviceService(projectService);
            // The initial-settings change takes the pair id, and the trigger-settings changes do
            // not.
            service.ModifyInitialSettings<K7dd>(k7dd, nameof(K7dd.ParameterCalculationCycle), 100, id);
            service.ModifyTriggerSettings(k7dd, nameof(K7dd.TriggerMode), TriggerModes.None);
            service.ModifyTriggerSettings<K7dd>(k7dd, nameof(K7dd.Hysteresis), 1.25);
            Assert.True(projectService.Save());

            var reopened = new ProjectService("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), new UserConfigService(new XmlSerializer(), folder.Path));
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            var read = Assert.IsType<K7dd>(reopened.Project.MachineAndMonitoringDevices.GetItem(id)!.MonitoringDevice);
            Assert.Equal((100, TriggerModes.None, 1.25), (read.ParameterCalculationCycle.Value, read.TriggerMode, read.Hysteresis.ValueAsDecimal));
            // After the changes are saved and reopened, neither completion flag is expected to be
            // set.
            Assert.False(read.IsInitialSettingsCompleted || read.IsTriggerSettingsCompleted);
        }

        [Fact]
        public void TriggerFeaturesComeFromACaptureOrADataFile()
        {
            var k7dd = new K7dd(K7ddModels.Model01) { WiringMethod = WiringMethods.SinglePhaseTwoWire };
            var (projectService, id) = NewProjectWith(k7dd);
            var service = new MachineConditionDataService(projectService, new DataFileService(new CsvReader(), new CsvWriter()));
            // The channel map's keys run over the feature positions, and the key equal to the
            // feature count maps to the trigger-signal channel.
            var channels = K7ddFeaturesIndex.GetTriggerFeaturesChannelIndexes(k7dd.WiringMethod);
            // Each channel's capture is 100·k, 0 and 5 for key k.
            var capture = channels.Keys.Select(i => new List<short> { (short)(100 * i), 0, 5 }).ToList();

            service.RegisterTriggerFeatures(id, capture);
            Assert.Equal(K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod), k7dd.TriggerFeatures.Select(f => f.Features));
            // The entry right after the last feature is the trigger-signal channel.
            Assert.Equal(K7ddFeaturesIndex.TriggerSignalChannelIndex, channels[k7dd.TriggerFeatures.Count()]);
            // The signal channel's samples 100·k, 0 and 5 give 1, 0 and 1.
            Assert.Equal([1, 0, 1], k7dd.OuterTriggerSignal);

            var path = Path.Combine(folder.Path, "trigger.csv");
            // The first line holds the capture time, the second the column names, and then two
            // sample rows.
            File.WriteAllLines(path, ["CapturedAt,2024-05-01T10:00:00.0000000", "I_RMS1,FREQ", "9.8,50", "10.2,50.1"]);
            service.RegisterTriggerFeaturesFromFile(id, path);
            var current = k7dd.TriggerFeatures.Single(f => f.Features.Symbol.Body == "I_RMS1");
            Assert.Equal([9.8, 10.2], current.Values);
            // A feature with no column in the file is left with null values.
            Assert.Null(k7dd.TriggerFeatures.Single(f => f.Features.Symbol.Body == "V_RMS1").Values);
            // The file has no signal column, so the signal is all zeros, one for each of its two
            // rows.
            Assert.Equal([0, 0], k7dd.OuterTriggerSignal);
            // The trigger settings page selects the source named by the resource I_RMS.
            var name = new System.Resources.ResourceManager("DDTool.Domain.Properties.FeaturesResources", typeof(Features).Assembly).GetString("I_RMS");
            Assert.Equal(name, current.Features.Name);

            // Another file (here one of minimum and maximum values) registers nothing from it.
            File.WriteAllLines(path, ["Features,Min,Max", "I_RMS1,9.8,10.2"]);
            service.RegisterTriggerFeaturesFromFile(id, path);
            // Values from the earlier registration are cleared as well.
            Assert.All(k7dd.TriggerFeatures, f => Assert.Null(f.Values));
        }
    }
}
