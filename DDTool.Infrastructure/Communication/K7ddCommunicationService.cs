using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The K7DD unit: unit id = slave address. Besides the identification it has a log buffer that
    /// collects one log kind at a time; the capture is prepare, stop, start, wait for a full buffer,
    /// stop and the sequential read of the log.
    /// </summary>
    public partial class K7ddCommunicationService : CommunicationServiceBase, IK7ddCommunicationService
    {
        /// <summary>
        /// Identification, three registers: model code, firmware version major, minor.
        /// </summary>
        public const ushort IdentificationAddress = 0x0000;

        public const ushort ModelCode = 0x0701;

        /// <summary>
        /// The log kind to collect (a LogTypes value); LogCommandAddress follows it.
        /// </summary>
        public const ushort LogTypeAddress = 0x1000;

        /// <summary>
        /// LogCommandStop or LogCommandStart.
        /// </summary>
        public const ushort LogCommandAddress = 0x1001;

        public const ushort LogCommandStop = 0;

        public const ushort LogCommandStart = 1;

        /// <summary>
        /// The log status (LogStatus… values), followed by the error code of an error end.
        /// </summary>
        public const ushort LogStatusAddress = 0x1010;

        public const ushort LogStatusStopped = 0;

        public const ushort LogStatusCollecting = 1;

        public const ushort LogStatusBufferFull = 2;

        public const ushort LogStatusError = 3;

        public const ushort LogErrorCodeAddress = 0x1011;

        /// <summary>
        /// The number of samples per channel in the log buffer.
        /// </summary>
        public const ushort LogSampleCountAddress = 0x1012;

        /// <summary>
        /// The log buffer: the int16 samples of channel c start at LogDataAddress + c × LogChannelSize.
        /// </summary>
        public const ushort LogDataAddress = 0x8000;

        public const ushort LogChannelSize = 0x0400;

        /// <summary>
        /// The time between two reads of the log status while waiting for a full buffer.
        /// </summary>
        public const int PollIntervalMilliseconds = 500;

        public K7ddCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }

        public Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            return ReadIdentificationAsync(ipAddress, slaveAddress, IdentificationAddress, ModelCode, cancelId);
        }

        /// <summary>
        /// Selects the log kind to collect.
        /// </summary>
        public override Task<CommunicationResults> PrepareForLogCapture(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ipAddress, slaveAddress, LogTypeAddress, (ushort)logType, cancelId);
        }

        /// <summary>
        /// Writes the log kind and the start command in one request, so the start is always for
        /// the kind asked for.
        /// </summary>
        public override Task<CommunicationResults> StartDeviceLog(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ipAddress, slaveAddress, LogTypeAddress, [(ushort)logType, LogCommandStart], cancelId);
        }

        public override Task<CommunicationResults> StopDeviceLog(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ipAddress, slaveAddress, LogCommandAddress, LogCommandStop, cancelId);
        }

        /// <summary>
        /// Reads the log status every PollIntervalMilliseconds. Buffer full → succeeded, IsBufferFull
        /// true; error end → succeeded with the device status; FinishWaitLogProcess → succeeded,
        /// IsBufferFull false; CancelRepetitionProcess → canceled; a failed read ends the wait with
        /// its result.
        /// </summary>
        public override async Task<CommunicationResults<(bool IsBufferFull, IDeviceStatus? DeviceStatus)>> WaitLogBufferFull(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            var token = BeginRepetition(cancelId);
            var wait = BeginWait();
            try
            {
                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        return CommunicationResults<(bool, IDeviceStatus?)>.From(CommunicationResults.Canceled());
                    }
                    if (wait.IsCancellationRequested)
                    {
                        return CommunicationResults<(bool, IDeviceStatus?)>.Succeeded((false, null));
                    }
                    var results = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, LogStatusAddress, 2, cancelId);
                    if (token.IsCancellationRequested || results.IsAnyErrorOccured)
                    {
                        return CommunicationResults<(bool, IDeviceStatus?)>.From(token.IsCancellationRequested ? CommunicationResults.Canceled() : results);
                    }
                    switch (results.Option[0])
                    {
                        case LogStatusBufferFull:
                            return CommunicationResults<(bool, IDeviceStatus?)>.Succeeded((true, null));
                        case LogStatusError:
                            return CommunicationResults<(bool, IDeviceStatus?)>.Succeeded((false, new LogErrorStatus(results.Option[1])));
                    }
                    using var delay = CancellationTokenSource.CreateLinkedTokenSource(token, wait.Token);
                    try
                    {
                        await Task.Delay(PollIntervalMilliseconds, delay.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
            finally
            {
                EndWait(wait);
                EndRepetition(cancelId, token);
            }
        }

        /// <summary>
        /// The first call reads the sample count per channel and sets TotalCount = features ×
        /// samples; each further call reads the next block of at most MaxReadCount samples, feature
        /// by feature in the order of the feature indexes, from the feature's channel. The buffer
        /// holds the log kind started, so the log type changes nothing here.
        /// </summary>
        public override async Task<CommunicationResults> ReadMachineConditionData(SequentialReadModel model, IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId)
        {
            var isFirst = model.TotalCount == 0;
            var token = isFirst ? BeginRepetition(cancelId) : ContinueRepetition(cancelId);
            var results = token.IsCancellationRequested ? CommunicationResults.Canceled()
                : isFirst ? await ReadLogSizeAsync(model, ipAddress, slaveAddress, cancelId)
                : await ReadLogBlockAsync(model, ipAddress, slaveAddress, cancelId);
            if (token.IsCancellationRequested)
            {
                results = CommunicationResults.Canceled();
            }
            if (!CanRepeatReadingDeviceLog(results, model))
            {
                EndRepetition(cancelId, token);
            }
            return results;
        }

        private async Task<CommunicationResults> ReadLogSizeAsync(SequentialReadModel model, IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            var results = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, LogSampleCountAddress, 1, cancelId);
            if (!results.IsAnyErrorOccured)
            {
                model.Start(model.FeaturesChannelIndexes.Count * results.Option[0]);
            }
            return results;
        }

        private async Task<CommunicationResults> ReadLogBlockAsync(SequentialReadModel model, IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            var features = model.FeaturesChannelIndexes.OrderBy(p => p.Key).ToList();
            var samples = model.TotalCount / features.Count;
            var (feature, channel) = features[model.DoneCount / samples];
            var offset = model.DoneCount % samples;
            var count = Math.Min(MaxReadCount, samples - offset);
            var results = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, (ushort)(LogDataAddress + channel * LogChannelSize + offset), (ushort)count, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return results;
            }
            if (!model.Data.TryGetValue(feature, out var values))
            {
                model.Data[feature] = values = new List<short>();
            }
            values.AddRange(results.Option.Select(p => unchecked((short)p)));
            model.Advance(count);
            return results;
        }

        /// <summary>
        /// The unit ended the log collection in an error.
        /// </summary>
        private sealed class LogErrorStatus : IDeviceStatus
        {
            private readonly ushort errorCode;

            public LogErrorStatus(ushort errorCode)
            {
                this.errorCode = errorCode;
            }

            public string GetErrorText() => $"The device ended the log collection with error code {errorCode}.";
        }
    }
}
