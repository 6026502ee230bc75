using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// Reading a block of settings registers into a device object.
    /// </summary>
    internal static class SettingsRegisters
    {
        /// <summary>
        /// Reads count registers from address and hands them to apply when the read succeeded.
        /// </summary>
        public static async Task<CommunicationResults> ReadAsync(IModbusCommunicationService modbus, IPAddress ip, byte unitId, ushort address, ushort count, Guid cancelId, Action<ushort[]> apply)
        {
            var results = await modbus.ReadHoldingRegistersAsync(ip, unitId, address, count, cancelId);
            if (!results.IsAnyErrorOccured)
            {
                apply(results.Option);
            }
            return results;
        }
    }
}
