using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// Reading the registers of a logging poll: feature values as signed raw integers, statuses as
    /// 0 or 1, one register each.
    /// </summary>
    internal static class LoggingRegisters
    {
        /// <summary>
        /// Reads count signed registers from address; no request for a count of 0.
        /// </summary>
        public static async Task<CommunicationResults<short[]>> ReadRawValuesAsync(IModbusCommunicationService modbus, IPAddress ip, byte unitId, ushort address, int count, Guid cancelId)
        {
            if (count == 0)
            {
                return CommunicationResults<short[]>.Succeeded([]);
            }
            var results = await modbus.ReadHoldingRegistersAsync(ip, unitId, address, (ushort)count, cancelId);
            return results.IsAnyErrorOccured ? CommunicationResults<short[]>.From(results) : CommunicationResults<short[]>.Succeeded(results.Option.Select(v => unchecked((short)v)).ToArray());
        }

        /// <summary>
        /// Reads valueCount feature registers from valuesAddress, hands them to toFeatureValues,
        /// then reads statusCount status registers from statusesAddress.
        /// </summary>
        public static async Task<CommunicationResults<LoggingValues>> ReadAsync(IModbusCommunicationService modbus, IPAddress ip, byte unitId, ushort valuesAddress, int valueCount, Func<short[], double[]> toFeatureValues, ushort statusesAddress, int statusCount, Guid cancelId)
        {
            var values = await ReadRawValuesAsync(modbus, ip, unitId, valuesAddress, valueCount, cancelId);
            if (values.IsAnyErrorOccured)
            {
                return CommunicationResults<LoggingValues>.From(values);
            }
            return await ReadStatusesAsync(modbus, ip, unitId, toFeatureValues(values.Option), statusesAddress, statusCount, cancelId);
        }

        /// <summary>
        /// Reads statusCount status registers from statusesAddress and adds them to the feature
        /// values.
        /// </summary>
        public static async Task<CommunicationResults<LoggingValues>> ReadStatusesAsync(IModbusCommunicationService modbus, IPAddress ip, byte unitId, double[] featureValues, ushort statusesAddress, int statusCount, Guid cancelId)
        {
            var statuses = await ReadRawValuesAsync(modbus, ip, unitId, statusesAddress, statusCount, cancelId);
            if (statuses.IsAnyErrorOccured)
            {
                return CommunicationResults<LoggingValues>.From(statuses);
            }
            return CommunicationResults<LoggingValues>.Succeeded(new LoggingValues(featureValues, statuses.Option.Select(v => (int)v).ToArray()));
        }
    }
}
