using System.Collections.Concurrent;
using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// What the five family services share: cancelling, the bookkeeping of repetition processes,
    /// register reads and writes in blocks within the Modbus limits, and the identification read of
    /// the communication test. The device log capture is a K7DD job: here it throws
    /// NotSupportedException, and the K7DD service overrides it.
    /// </summary>
    public abstract class CommunicationServiceBase : ICommunicationService
    {
        /// <summary>
        /// Most registers one FC 03 request reads.
        /// </summary>
        public const int MaxReadCount = 125;

        /// <summary>
        /// Most registers one FC 16 request writes.
        /// </summary>
        public const int MaxWriteCount = 123;

        protected readonly IModbusCommunicationService modbus;

        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> repetitions = new();

        private readonly ConcurrentDictionary<CancellationTokenSource, byte> waits = new();

        protected CommunicationServiceBase(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }

        public void Cancel(Guid cancelId)
        {
            modbus.Cancel(cancelId);
        }

        public void CancelRepetitionProcess(Guid cancelId)
        {
            if (repetitions.TryGetValue(cancelId, out var repetition))
            {
                repetition.Cancel();
            }
            modbus.Cancel(cancelId);
        }

        public void FinishWaitLogProcess()
        {
            foreach (var wait in waits.Keys)
            {
                wait.Cancel();
            }
        }

        public virtual Task<CommunicationResults> PrepareForLogCapture(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId) => throw NoDeviceLog();

        public virtual Task<CommunicationResults> StartDeviceLog(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId) => throw NoDeviceLog();

        public virtual Task<CommunicationResults> StopDeviceLog(IPAddress ipAddress, byte slaveAddress, Guid cancelId) => throw NoDeviceLog();

        public virtual Task<CommunicationResults<(bool IsBufferFull, IDeviceStatus? DeviceStatus)>> WaitLogBufferFull(IPAddress ipAddress, byte slaveAddress, Guid cancelId) => throw NoDeviceLog();

        public virtual Task<CommunicationResults> ReadMachineConditionData(SequentialReadModel model, IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId) => throw NoDeviceLog();

        public bool CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel model)
        {
            return !results.IsAnyErrorOccured && model.DoneCount < model.TotalCount;
        }

        /// <summary>
        /// Starts a repetition process under the id (replacing any earlier one); its token is
        /// canceled by CancelRepetitionProcess until EndRepetition.
        /// </summary>
        protected CancellationToken BeginRepetition(Guid cancelId)
        {
            var repetition = new CancellationTokenSource();
            repetitions[cancelId] = repetition;
            return repetition.Token;
        }

        /// <summary>
        /// The token of the repetition process running under the id, or of a new one.
        /// </summary>
        protected CancellationToken ContinueRepetition(Guid cancelId)
        {
            return repetitions.TryGetValue(cancelId, out var repetition) ? repetition.Token : BeginRepetition(cancelId);
        }

        protected void EndRepetition(Guid cancelId, CancellationToken token)
        {
            if (repetitions.TryGetValue(cancelId, out var repetition) && repetition.Token == token)
            {
                repetitions.TryRemove(KeyValuePair.Create(cancelId, repetition));
            }
        }

        /// <summary>
        /// Starts a wait that FinishWaitLogProcess ends (its token is canceled) until EndWait.
        /// </summary>
        protected CancellationTokenSource BeginWait()
        {
            var wait = new CancellationTokenSource();
            waits[wait] = 0;
            return wait;
        }

        protected void EndWait(CancellationTokenSource wait)
        {
            waits.TryRemove(wait, out _);
        }

        /// <summary>
        /// Reads any number of registers with FC 03 requests of at most MaxReadCount registers;
        /// the first failing request ends the read.
        /// </summary>
        protected async Task<CommunicationResults<ushort[]>> ReadRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, int count, Guid cancelId)
        {
            var values = new List<ushort>(count);
            while (values.Count < count)
            {
                var results = await modbus.ReadHoldingRegistersAsync(ipAddress, unitId, (ushort)(address + values.Count), (ushort)Math.Min(MaxReadCount, count - values.Count), cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }
                values.AddRange(results.Option);
            }
            return CommunicationResults<ushort[]>.Succeeded(values.ToArray());
        }

        /// <summary>
        /// Writes any number of registers with FC 16 requests of at most MaxWriteCount registers;
        /// the first failing request ends the write.
        /// </summary>
        protected async Task<CommunicationResults> WriteRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort[] values, Guid cancelId)
        {
            for (var done = 0; done < values.Length; done += MaxWriteCount)
            {
                var results = await modbus.WriteMultipleRegistersAsync(ipAddress, unitId, (ushort)(address + done), values[done..Math.Min(values.Length, done + MaxWriteCount)], cancelId);
                if (results.IsAnyErrorOccured)
                {
                    return results;
                }
            }
            return CommunicationResults.Succeeded();
        }

        /// <summary>
        /// The communication test of a unit: reads the three identification registers from the
        /// address (model code, firmware version major, minor). The model code is given only when
        /// it is the expected one, so another model makes the test "NG".
        /// </summary>
        protected async Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> ReadIdentificationAsync(IPAddress ipAddress, byte unitId, ushort address, ushort modelCode, Guid cancelId)
        {
            var results = await modbus.ReadHoldingRegistersAsync(ipAddress, unitId, address, 3, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<(ushort?, uint?, uint?)>.From(results);
            }
            var values = results.Option;
            return CommunicationResults<(ushort?, uint?, uint?)>.Succeeded((values[0] == modelCode ? values[0] : (ushort?)null, values[1], values[2]));
        }

        private NotSupportedException NoDeviceLog() => new($"{GetType().Name} has no device log.");
    }
}
