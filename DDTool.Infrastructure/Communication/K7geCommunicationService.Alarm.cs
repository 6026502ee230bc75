/*
 * Reads and writes the two K7GE alarm values as one block of two holding registers. The read fills
 * the device's AlarmValue1 and AlarmValue2 from the raw registers, and the write sends both back
 * in a single request at the same start address.
 */
using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7geCommunicationService
    {
        // Register map of the alarm settings: the raw values of the QuantityParameters.
        private const ushort AlarmValue1Address = 0x3000;

        private const ushort AlarmValue2Address = 0x3001;

        public async Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            var result = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, AlarmValue1Address, 2, cancelId);
            // A failed read returns its result and leaves both alarm values unchanged.
            if (result.IsAnyErrorOccured) { return result; }
            // A value's index in the block is its address minus the block start, so AlarmValue1 is
            // Option[0] and AlarmValue2 is Option[1].
            k7ge.AlarmValue1.SetValue(result.Option[AlarmValue1Address - AlarmValue1Address]);
            k7ge.AlarmValue2.SetValue(result.Option[AlarmValue2Address - AlarmValue1Address]);
            return result;
        }

        public Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            var values = new[] { (ushort)k7ge.AlarmValue1.Value, (ushort)k7ge.AlarmValue2.Value };
            return modbus.WriteMultipleRegistersAsync(ipAddress, slaveAddress, AlarmValue1Address, values, cancelId);
        }
    }
}
