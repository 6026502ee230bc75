/*
 * Tests the device communication services end to end against an in-process Modbus TCP simulator on
 * the loopback address. Each test gets a fresh simulator, a temporary folder for the user config,
 * and a stack built as K7dd service, then ModbusCommunicationService, then ModbusTcpClient; the
 * client takes its port and timeout from the config. Tests load simulator registers with
 * SetRegisters, call a service, and then check the result flags or read registers back with
 * GetRegister. Every call in a test shares one cancel id, so the tests also show that a cancel
 * does not leave the id unusable for later calls.
 */
using System.Net;
using DDTool.Application.Config;
using DDTool.DeviceSimulator;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Communication;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class CommunicationTests : IDisposable
    {
        /// <summary>
        /// Loopback reaches the simulator, which runs inside the test process.
        /// </summary>
        private static readonly IPAddress Device = IPAddress.Loopback;

        private readonly TempFolder folder = new();

        /// <summary>
        /// Port 0 is passed in, and simulator.Port is read only after Start, so the config gets the
        /// port the simulator ended up on.
        /// </summary>
        private readonly ModbusDeviceSimulator simulator = new(0);

        private readonly UserConfigService config;

        private readonly ModbusCommunicationService modbus;

        private readonly K7ddCommunicationService k7dd;

        /// <summary>
        /// One id for every call in a test. CancelStopsWhatRunsUnderTheIdAndLeavesNoMark relies on
        /// reusing it after a cancel.
        /// </summary>
        private readonly Guid cancelId = Guid.NewGuid();

        public CommunicationTests()
        {
            // Must run before config is built, because ModbusTcpPort is taken from simulator.Port.
            simulator.Start();
            // Wired as App.xaml.cs wires them.
            config = new UserConfigService(new XmlSerializer(), folder.Path) { ModbusTcpPort = simulator.Port, TimeoutMilliseconds = 2000 };
            modbus = new ModbusCommunicationService(new ModbusTcpClient(config));
            k7dd = new K7ddCommunicationService(modbus);
        }

        public void Dispose()
        {
            simulator.Dispose();
            folder.Dispose();
        }

        /// <summary>
        /// The text the communication settings pages show for a test result.
        /// </summary>
        private static string PageText(CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)> results)
        {
            // Three outcomes: any communication error gives "error". A reply with a model code and
            // both version parts gives "OK major.minor", so 1 and 2 give "OK 1.2". A reply that
            // lacks any of them gives "NG" with no error.
            return results.IsAnyErrorOccured ? "error"
                : results.Option.ModelCode.HasValue && results.Option.VersionMajor.HasValue && results.Option.VersionMinor.HasValue ? $"OK {results.Option.VersionMajor}.{results.Option.VersionMinor}" : "NG";
        }

        [Fact]
        public async Task CommunicationTestIsOkForTheUnitsOwnModelCodeOnly()
        {
            // At the identification address, each unit holds a model code followed by the major
            // and minor version. Unit 1 holds a K7dd and unit 2 a K7ge.
            simulator.SetRegisters(1, K7ddCommunicationService.IdentificationAddress, K7ddCommunicationService.ModelCode, 1, 2);
            simulator.SetRegisters(2, K7geCommunicationService.IdentificationAddress, K7geCommunicationService.ModelCode, 3, 4);
            var k7ge = new K7geCommunicationService(modbus);

            Assert.Equal("OK 1.2", PageText(await k7dd.CommunicationTest(Device, 1, cancelId)));
            // Unit 2 answers, but with the K7ge code, so the K7dd test reports no error and still
            // gives "NG".
            Assert.Equal("NG", PageText(await k7dd.CommunicationTest(Device, 2, cancelId)));
            Assert.Equal("OK 3.4", PageText(await k7ge.CommunicationTest(Device, 2, cancelId)));
        }

        [Fact]
        public async Task K6DevicesAnswerTheTestOfTheirFamilyAndTakeAWrittenAddress()
        {
            var k6pm = new K6pmCommunicationService(modbus);
            var k6cm = new K6cmCommunicationService(modbus);
            // K6 tests take no unit id, because each family is addressed at its fixed
            // SettingsUnitId. Only the K6pm registers are loaded here.
            simulator.SetRegisters(K6pmCommunicationService.SettingsUnitId, K6pmCommunicationService.IdentificationAddress, K6pmCommunicationService.ModelCode, 1, 0);

            Assert.Equal("OK 1.0", PageText(await k6pm.CommunicationTest(Device, cancelId)));
            // The K6cm registers are still empty, so its test gives "NG" until they are loaded
            // below.
            Assert.Equal("NG", PageText(await k6cm.CommunicationTest(Device, cancelId)));
            simulator.SetRegisters(K6cmCommunicationService.SettingsUnitId, K6cmCommunicationService.IdentificationAddress, K6cmCommunicationService.ModelCode, 2, 1);
            Assert.Equal("OK 2.1", PageText(await k6cm.CommunicationTest(Device, cancelId)));

            // The four octets of the address land in four consecutive registers from
            // IpAddressAddress, one octet per register.
            Assert.True((await k6cm.WriteIpAddress(Device, IPAddress.Parse("192.168.0.20"), cancelId)).IsSucceeded);
            Assert.Equal(new ushort[] { 192, 168, 0, 20 }, Enumerable.Range(0, 4).Select(i => simulator.GetRegister(K6cmCommunicationService.SettingsUnitId, (ushort)(K6cmCommunicationService.IpAddressAddress + i))));
        }

        [Fact]
        public async Task NoReplyAndNoDeviceAreTimeouts()
        {
            // Changed after the client was built, so the test expects later calls to use the new
            // value. The short timeout keeps the test fast.
            config.TimeoutMilliseconds = 200;
            // A silent simulator takes the request but never replies, and that must come back as a
            // timeout that counts as an error.
            simulator.Silent = true;
            var results = await k7dd.CommunicationTest(Device, 1, cancelId);
            Assert.True(results.IsTimeout && results.IsAnyErrorOccured);

            // Once the simulator is gone, nothing listens on the port. A send (function 0x03, read
            // one register at address 0) still reports a timeout, and a connect returns false.
            simulator.Dispose();
            Assert.True((await modbus.SendAsync(Device, 1, 0x03, [0x00, 0x00, 0x00, 0x01], cancelId)).IsTimeout);
            Assert.False(await modbus.ConnectAsync(Device, cancelId));
        }

        [Fact]
        public async Task CancelStopsWhatRunsUnderTheIdAndLeavesNoMark()
        {
            simulator.Silent = true;
            // Not awaited yet, so the cancel below arrives while the silent simulator keeps the
            // call pending.
            var single = k7dd.CommunicationTest(Device, 1, cancelId);
            await Task.Delay(100);
            k7dd.Cancel(cancelId);
            Assert.True((await single).IsCanceled);

            simulator.Silent = false;
            // With the status held at "collecting", the wait keeps going until something ends it.
            simulator.SetRegister(1, K7ddCommunicationService.LogStatusAddress, K7ddCommunicationService.LogStatusCollecting);
            var wait = k7dd.WaitLogBufferFull(Device, 1, cancelId);
            await Task.Delay(700);
            // The wait is a repeating process, so it is stopped with CancelRepetitionProcess
            // rather than Cancel.
            k7dd.CancelRepetitionProcess(cancelId);
            Assert.True((await wait).IsCanceled);

            // The same id again: the cancels are gone, and "finish" ends a wait as succeeded.
            Assert.True((await k7dd.StopDeviceLog(Device, 1, cancelId)).IsSucceeded);
            wait = k7dd.WaitLogBufferFull(Device, 1, cancelId);
            await Task.Delay(100);
            // Ends the pending wait as succeeded with no device status, unlike a cancel, which
            // marks it as canceled.
            k7dd.FinishWaitLogProcess();
            var finished = await wait;
            Assert.False(finished.IsAnyErrorOccured);
            Assert.Null(finished.Option.DeviceStatus);
        }

        [Fact]
        public async Task K7ddCaptureReadsTheLogOfEveryFeatureInOrder()
        {
            // 130 samples need two reads per feature, 125 registers and then 5, because a Modbus
            // read returns at most 125 registers.
            const int samples = 130;
            var channel0 = Enumerable.Range(0, samples).Select(i => (ushort)(1000 + i)).ToArray();
            // Channel 2 runs from -65 to 64, stored as two's-complement registers, so negative
            // values are checked too; for example -65 is stored as 65471.
            var channel2 = Enumerable.Range(0, samples).Select(i => unchecked((ushort)(short)(i - 65))).ToArray();
            simulator.SetRegisters(1, K7ddCommunicationService.LogDataAddress, channel0);
            // Channels lie LogChannelSize registers apart, so channel 2 starts two channel sizes
            // after LogDataAddress.
            simulator.SetRegisters(1, K7ddCommunicationService.LogDataAddress + 2 * K7ddCommunicationService.LogChannelSize, channel2);
            // The status word BufferFull is followed by 0 and then the sample count 130, so the
            // wait below finishes at once.
            simulator.SetRegisters(1, K7ddCommunicationService.LogStatusAddress, K7ddCommunicationService.LogStatusBufferFull, 0, samples);

            // The sequence of CommunicationViewModel.GetMachineConditionData.
            Assert.True((await k7dd.PrepareForLogCapture(Device, 1, LogTypes.Features, cancelId)).IsSucceeded);
            Assert.True((await k7dd.StopDeviceLog(Device, 1, cancelId)).IsSucceeded);
            Assert.True((await k7dd.StartDeviceLog(Device, 1, LogTypes.Features, cancelId)).IsSucceeded);
            // Starting the log must leave LogCommandStart in the command register, which is
            // checked straight from the simulator.
            Assert.Equal(K7ddCommunicationService.LogCommandStart, simulator.GetRegister(1, K7ddCommunicationService.LogCommandAddress));
            var wait = await k7dd.WaitLogBufferFull(Device, 1, cancelId);
            Assert.True(wait.IsSucceeded && wait.Option.IsBufferFull);
            Assert.True((await k7dd.StopDeviceLog(Device, 1, cancelId)).IsSucceeded);
            // Releases the wait process before the data reads begin.
            k7dd.FinishWaitLogProcess();

            // Feature 5 is in channel 0, feature 3 in channel 2.
            var model = new SequentialReadModel(new Dictionary<int, int> { [5] = 0, [3] = 2 });
            // Each further read adds to the model. The loop ends when DoneCount reaches TotalCount
            // or CanRepeatReadingDeviceLog says to stop.
            var results = await k7dd.ReadMachineConditionData(model, Device, 1, LogTypes.Features, cancelId);
            var reads = 1;
            while (k7dd.CanRepeatReadingDeviceLog(results, model) && model.TotalCount > model.DoneCount)
            {
                results = await k7dd.ReadMachineConditionData(model, Device, 1, LogTypes.Features, cancelId);
                // Checked after the second read, the first one that brings in sample data.
                if (reads++ == 1)
                {
                    Assert.True(model.RemainingTime > TimeSpan.Zero);
                }
            }

            Assert.False(results.IsAnyErrorOccured);
            Assert.Equal(5, reads); // the size, then blocks of 125 and 5 per feature
            // DoneCount counts the samples of all features: 2 × 130 = 260.
            Assert.Equal(2 * samples, model.DoneCount);
            Assert.Equal((ushort)LogTypes.Features, simulator.GetRegister(1, K7ddCommunicationService.LogTypeAddress));
            // The keys come out in feature order 3, 5, although the map lists 5 first.
            Assert.Equal(new[] { 3, 5 }, model.Data.Keys);
            // Channel 2 is read back as signed, so the stored 65471 becomes -65 again.
            Assert.Equal(channel2.Select(v => unchecked((short)v)), model.Data[3]);
            Assert.Equal(channel0.Select(v => (short)v), model.Data[5]);
        }

        [Fact]
        public async Task WaitEndsWithTheDeviceStatusWhenTheUnitEndsInAnError()
        {
            // The status word LogStatusError is followed by the error code 7.
            simulator.SetRegisters(1, K7ddCommunicationService.LogStatusAddress, K7ddCommunicationService.LogStatusError, 7);

            var results = await k7dd.WaitLogBufferFull(Device, 1, cancelId);

            // A device in error still ends the wait without a communication error, and the fault
            // is carried in DeviceStatus.
            Assert.False(results.IsAnyErrorOccured);
            Assert.Contains("7", results.Option.DeviceStatus!.GetErrorText());
        }

        [Fact]
        public async Task OptionalCommandWritesAndReadsBackARegister()
        {
            // These raw sends go over an explicitly opened connection, which is closed again
            // before the asserts.
            Assert.True(await modbus.ConnectAsync(Device, cancelId));

            // Function 0x06 writes 0x1234 to register 0xD000, and function 0x03 then reads one
            // register from the same address.
            var write = await modbus.SendAsync(Device, 1, 0x06, [0xD0, 0x00, 0x12, 0x34], cancelId);
            var read = await modbus.SendAsync(Device, 1, 0x03, [0xD0, 0x00, 0x00, 0x01], cancelId);
            modbus.Disconnect(Device, cancelId);

            Assert.False(write.IsAnyErrorOccured);
            // Replies come back as hex text. The write echoes unit, function, address and value.
            // The read gives unit, function, byte count 2 and the value.
            Assert.Equal("0106D0001234", write.Option);
            Assert.Equal("0103021234", read.Option);
        }

        [Fact]
        public void DefaultCommunicationSettingsReportWhetherTheyChangedAnything()
        {
            var device = new K7dd(K7ddModels.Model01);
            // Slave address 5 differs from the default 1, so the first reset reports a change and
            // the second reports none.
            device.SlaveAddress.SetValue(5);

            Assert.True(device.SetDefaultValuesToCommunicationSettings());
            Assert.Equal(1, device.SlaveAddress.Value);
            Assert.False(device.SetDefaultValuesToCommunicationSettings());
        }

        [Fact]
        public async Task ExceptionReplyIsAnInvalidResponse()
        {
            // Function 0x41 gets a Modbus exception reply: the function code with its high bit set
            // (0xC1) and exception code 01. It comes back as an invalid response that still
            // carries the reply text.
            var results = await modbus.SendAsync(Device, 1, 0x41, [0x00], cancelId);

            Assert.True(results.IsInvalidResponse && results.IsAnyErrorOccured);
            Assert.Equal("01C101", results.Option);
        }
    }
}
