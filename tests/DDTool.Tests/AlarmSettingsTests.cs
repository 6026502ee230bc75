/*
 * Tests that alarm settings of the K7GE, K7TM, K6PM and K7DD devices are written over Modbus TCP
 * and read back, and that they are kept in the device XML and the project file. Each test instance
 * starts its own ModbusDeviceSimulator and points the UserConfigService's Modbus TCP port at it,
 * so the communication services talk to that simulator. Read-back always goes into a freshly
 * constructed device, so any value that matches can only have come from the simulator's registers
 * or from the saved file. Dispose stops the simulator and releases the temporary folder after each
 * test.
 */
using System.Net;
using DDTool.Application.AlarmSettings;
using DDTool.Application.Config;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.DeviceSimulator;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class AlarmSettingsTests : IDisposable
    {
        /// <summary>
        /// Holds the project, device XML and user config files of one test; it is disposed with the
        /// test.
        /// </summary>
        private readonly TempFolder folder = new();

        /// <summary>
        /// Port 0 makes the simulator pick a free port, which the constructor reads back from Port.
        /// </summary>
        private readonly ModbusDeviceSimulator sim = new(0);

        private readonly ModbusCommunicationService modbus;

        private readonly UserConfigService userConfigService;

        public AlarmSettingsTests()
        {
            // The simulator is started before its Port is copied into the config, so the chosen
            // port is the one that is listening.
            sim.Start();
            userConfigService = new UserConfigService(new XmlSerializer(), folder.Path) { ModbusTcpPort = sim.Port };
            modbus = new ModbusCommunicationService(new ModbusTcpClient(userConfigService));
        }

        /// <summary>
        /// Each call builds a new service over the same config; the reopen test uses a second one
        /// so nothing carries over in memory from the instance that saved.
        /// </summary>
        private ProjectService NewProjectService() => new("DDTool.UI", new Version(1, 0, 0), new XmlSerializer(), userConfigService);

        /// <summary>
        /// A project with a K7DD machine whose abnormal condition has a selected I_RMS1 result (lower
        /// limit, warning 9.5, critical 9.0) and an unselected FREQ result; the K7DD's alarms are set
        /// from the selected results.
        /// </summary>
        private (ProjectService, MachineAndMonitoringDevice) NewProjectWithK7ddAlarms()
        {
            var projectService = NewProjectService();
            projectService.CreateNewProject(folder.Path, "Line1");
            var machineService = new MachineService(projectService);
            new MachineAndMonitoringDevicesService(projectService, machineService).AddNewItem("Pump", new K7dd(K7ddModels.Model01));
            // Index 0 is the pair just added, since the project was created empty one line above.
            var pair = projectService.Project.MachineAndMonitoringDevices.Items[0];
            machineService.AddAbnormalCondition(pair.Id, "Bearing", "Wear");
            var results = pair.Machine.AbnormalConditions.Items[0].FeaturesAnalysisResults.Items;
            results.Add(new() { Features = K7ddFeaturesSource.GetFeatures("I_RMS1")!, DecimalPlace = 2, IsSelected = true, AlarmClassification = AlarmClassifications.LowerLimit, AdjustedAlarmThresholds = new(9.5, 9.0, 8.0, 11.0) });
            results.Add(new() { Features = K7ddFeaturesSource.GetFeatures("FREQ")!, DecimalPlace = 1, AdjustedAlarmThresholds = new(51, 52, 49, 53) });
            // Only the selected I_RMS1 result is passed, so FREQ gets no alarm; the K7DD tests
            // rely on this when they expect a single alarm.
            new AlarmSettingsService(projectService).SetAlarmInfos(pair.Id, results.Where(r => r.IsSelected));
            return (projectService, pair);
        }

        public void Dispose()
        {
            sim.Dispose();
            folder.Dispose();
        }

        [Fact]
        public async Task K7geAlarmValuesAreWrittenAndReadBack()
        {
            var service = new K7geCommunicationService(modbus);
            var k7ge = new K7ge(K7geModels.Model01) { IpAddress = IPAddress.Loopback };
            // The slave address is set to 3 to match the unit id that the write and read calls
            // below use.
            k7ge.SlaveAddress.SetValue(3);
            k7ge.AlarmValue1.SetValue(12.5);
            k7ge.AlarmValue2.SetValue(34.5);
            Assert.False((await service.WriteAlarmSettings(k7ge.IpAddress, 3, k7ge, Guid.NewGuid())).IsAnyErrorOccured);

            // The fresh device has no IP address; the read takes the address as an argument.
            var reread = new K7ge(K7geModels.Model01);
            Assert.False((await service.ReadAlarmSettings(IPAddress.Loopback, 3, reread, Guid.NewGuid())).IsAnyErrorOccured);
            Assert.Equal(12.5, reread.AlarmValue1.ValueAsDecimal);
            Assert.Equal(34.5, reread.AlarmValue2.ValueAsDecimal);
        }

        [Fact]
        public async Task K7tmAlarmValuesOfBothChannelsAreWrittenAndReadBack()
        {
            var service = new K7tmCommunicationService(modbus);
            var k7tm = new K7tm(K7tmModels.Model01) { IpAddress = IPAddress.Loopback };
            // Raw values are handed out in turn, starting at 10, to every alarm parameter of both
            // channels.
            var raw = 10;
            foreach (var parameter in k7tm.ChannelParameters.SelectMany(x => x.GetAlarmParameters()))
            {
                parameter.SetValue(raw++);
            }
            Assert.False((await service.WriteAlarmSettings(k7tm.IpAddress, 1, k7tm, Guid.NewGuid())).IsAnyErrorOccured);

            var reread = new K7tm(K7tmModels.Model01);
            Assert.False((await service.ReadAlarmSettings(IPAddress.Loopback, 1, reread, Guid.NewGuid())).IsAnyErrorOccured);
            // The assertion expects ten raw values, 10 to 19, so both channels together must
            // expose ten alarm parameters, read back in the same order.
            Assert.Equal(Enumerable.Range(10, 10), reread.ChannelParameters.SelectMany(x => x.GetAlarmParameters()).Select(x => x.Value));
            // Checks the decimal reading of one read-back raw value, so scaling is applied on the
            // read path as well.
            Assert.Equal(1.5, reread.ChannelParameters[1].HeaterDeteriorationAlarmValue_Warning.ValueAsDecimal);
        }

        [Fact]
        public async Task K6pmThresholdsComputedFromTheAmbientTemperatureAreWrittenAndReadBack()
        {
            var service = new K6pmCommunicationService(modbus);
            var k6pm = new K6pm(K6pmModels.Model01) { IpAddress = IPAddress.Loopback, CurrentSensorNo = "2" };
            var calc = new AutoCalcThreshold(TemperatureUnitRange.Celsius);
            var data = new SensorCautionThreshold(k6pm.Id.ToString(), "2");
            for (var i = 0; i < SensorCautionThreshold.SegmentCount; i++)
            {
                // The segments run 15.0 + i degrees above the internal temperature of 30.0.
                calc.CalcSeg(35.0, 45.0 + i, 30.0, out var caution, out var warning, out var diffCaution, out var diffWarning);
                // Each computed value is formatted with one decimal and converted back to a
                // temperature before it is stored, so the write sees the same rounding as a value
                // typed into the display.
                data.SetSegThreshold(SensorCautionThreshold.GetSegmentId(i),
                    new Threshold { Caution = K6pmConstants.CnvDispValueToTemp(caution.ToString("0.0")), Warning = K6pmConstants.CnvDispValueToTemp(warning.ToString("0.0")) },
                    new Threshold { Caution = K6pmConstants.CnvDispValueToTemp(diffCaution.ToString("0.0")), Warning = K6pmConstants.CnvDispValueToTemp(diffWarning.ToString("0.0")) });
            }
            calc.CalcSensor(35.0, out var sensorCaution, out var sensorWarning);
            data.SensorThreshold.Caution = K6pmConstants.CnvDispValueToTemp(sensorCaution.ToString("0.0"));
            data.SensorThreshold.Warning = K6pmConstants.CnvDispValueToTemp(sensorWarning.ToString("0.0"));
            Assert.False((await service.WriteThreshold(data, k6pm, Guid.NewGuid())).IsAnyErrorOccured);

            // The thresholds come back in read.Option; only segment "03" and the sensor threshold
            // are checked, as display strings.
            var read = await service.ReadThreshold(k6pm, Guid.NewGuid());
            Assert.False(read.IsAnyErrorOccured);
            read.Option.GetSegThreshold("03", out var temp, out var diff);
            // These expected strings are what the calculation above gives for these inputs, after
            // the round trip through the device registers.
            Assert.Equal(("63.0", "73.0"), (temp.CautionDispValue, temp.WarningDispValue));
            Assert.Equal(("28.0", "38.0"), (diff.CautionDispValue, diff.WarningDispValue));
            Assert.Equal(("45.0", "55.0"), (read.Option.SensorThreshold.CautionDispValue, read.Option.SensorThreshold.WarningDispValue));
        }

        [Fact]
        public async Task ResetMaxTemperatureSendsTheResetCommand()
        {
            var service = new K6pmCommunicationService(modbus);
            Assert.False((await service.ResetMaxTemperature(IPAddress.Loopback, Guid.NewGuid())).IsAnyErrorOccured);
            // The call passes no unit id, and the command is looked for under unit 1 in the
            // simulator's registers.
            Assert.Equal(K6pmCommunicationService.ResetMaxTemperatureCommand, sim.GetRegister(1, K6pmCommunicationService.ResetMaxTemperatureAddress));
        }

        [Fact]
        public void AlarmValuesAreKeptInTheProjectFile()
        {
            var k7tm = new K7tm(K7tmModels.Model01);
            k7tm.ChannelParameters[1].HeaterBurnoutAlarmValue_Current.SetValue(1.2);
            var path = Path.Combine(folder.Path, "device.xml");
            // The device is serialized as its base type, so the read-back also checks that the
            // concrete type is restored.
            new XmlSerializer().Serialize<MonitoringDeviceBase>(path, k7tm);

            var reread = Assert.IsType<K7tm>(new XmlSerializer().Deserialize<MonitoringDeviceBase>(path));
            // The channel array must still hold exactly two channels after deserialization, or the
            // index used below would refer to the wrong channel.
            Assert.Equal(2, reread.ChannelParameters.Length);
            Assert.Equal(1.2, reread.ChannelParameters[1].HeaterBurnoutAlarmValue_Current.ValueAsDecimal);
        }

        [Fact]
        public async Task K7ddAlarmLevelsOfTheSelectedAnalysisResultsAreWrittenAndReadBack()
        {
            var (_, pair) = NewProjectWithK7ddAlarms();
            var service = new K7ddCommunicationService(modbus);
            // Writes the alarms that SetAlarmInfos placed on the project's K7DD, not values set by
            // hand.
            Assert.False((await service.WriteAlarmSettings(IPAddress.Loopback, 1, (K7dd)pair.MonitoringDevice, Guid.NewGuid())).IsAnyErrorOccured);

            var reread = new K7dd(K7ddModels.Model01);
            Assert.False((await service.ReadAlarmSettings(IPAddress.Loopback, 1, reread, Guid.NewGuid())).IsAnyErrorOccured);
            // Only the selected I_RMS1 result was turned into an alarm, so exactly one comes back.
            var alarm = Assert.Single(reread.AlarmInfos);
            Assert.Equal((new Symbol("I_RMS1"), AlarmClassifications.LowerLimit, 9.5, 9.0),
                (alarm.Features.Symbol, alarm.AlarmClassification, alarm.AlarmThresholds.WarningLevel, alarm.AlarmThresholds.CriticalLevel));
        }

        [Fact]
        public void AlarmSettingsAreSavedAndReopenedWithTheProject()
        {
            var (projectService, pair) = NewProjectWithK7ddAlarms();
            var k6pm = new K6pm(K6pmModels.Model01);
            // The K6PM is added second, so it is items[1] after reopening, with the K7DD as
            // items[0].
            new MachineAndMonitoringDevicesService(projectService, new MachineService(projectService)).AddNewItem("Oven", k6pm);
            k6pm.ListSensorSettingAlarmCompleted.Add("2");
            // Index 1 of DeviceInfoList is used, and the value is keyed by the unit name, so the
            // test covers both the list and the dictionary in the saved project.
            k6pm.DeviceInfoList[1].ThresholdAutoSetStdTemp[nameof(TemperatureUnitRange.Celsius)] = 30.5;
            Assert.True(projectService.Save());

            // A separate service opens the saved file, so the assertions read only what was
            // written to disk.
            var reopened = NewProjectService();
            Assert.True(reopened.OpenProject(projectService.Project.FilePath));
            var items = reopened.Project.MachineAndMonitoringDevices.Items;
            Assert.Equal(AlarmSettingsTypes.FeaturesAnalysis, items[0].AlarmSettingsInfo.AlarmSettingsType);
            var alarm = Assert.Single(((K7dd)items[0].MonitoringDevice).AlarmInfos);
            // Checks the decimal place and the critical level besides the symbol, so the analysis
            // values survive the save as well as the alarm itself.
            Assert.Equal((new Symbol("I_RMS1"), 2, 9.0), (alarm.Features.Symbol, alarm.DecimalPlace, alarm.AlarmThresholds.CriticalLevel));
            var reopenedK6pm = (K6pm)items[1].MonitoringDevice;
            Assert.Equal(["2"], reopenedK6pm.ListSensorSettingAlarmCompleted);
            Assert.Equal(30.5, reopenedK6pm.DeviceInfoList[1].ThresholdAutoSetStdTemp[nameof(TemperatureUnitRange.Celsius)]);
        }
    }
}
