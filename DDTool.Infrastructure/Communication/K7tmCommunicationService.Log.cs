using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7tmCommunicationService
    {
        // Register map of the log: one block per channel, CH1 first. The first register of a block
        // holds the number of records; the records follow, LogRecordSize registers each: the time
        // (Unix seconds, high word first), the heater resistance (0.01 Ω), the heater deterioration
        // (0.1 %).
        public const ushort LogCh1Address = 0x8000;

        public const ushort LogChannelStride = 0x1000;

        public const int LogRecordSize = 4;

        /// <summary>
        /// Most records one channel block holds.
        /// </summary>
        public const int LogMaxRecordCount = 1000;

        public async Task<CommunicationResults> ReadLog(IPAddress ipAddress, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            for (var channel = 0; channel < k7tm.ChannelParameters.Length; channel++)
            {
                var address = (ushort)(LogCh1Address + channel * LogChannelStride);
                var count = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, address, 1, cancelId);
                if (count.IsAnyErrorOccured) { return count; }
                var read = await ReadRegistersAsync(ipAddress, slaveAddress, (ushort)(address + 1), Math.Min((int)count.Option[0], LogMaxRecordCount) * LogRecordSize, cancelId);
                if (read.IsAnyErrorOccured) { return read; }
                k7tm.ChannelParameters[channel].LogRecords = read.Option.Chunk(LogRecordSize)
                    .Select(r => new K7tmLogRecord(
                        DateTimeOffset.FromUnixTimeSeconds((uint)(r[0] << 16 | r[1])).LocalDateTime,
                        r[2] / 100.0,
                        r[3] / 10.0))
                    .ToList();
            }
            return CommunicationResults.Succeeded();
        }
    }
}
