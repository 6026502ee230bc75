using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The K6PM device: it answers as the Modbus unit SettingsUnitId.
    /// </summary>
    public partial class K6pmCommunicationService : CommunicationServiceBase, IK6pmCommunicationService
    {
        /// <summary>
        /// Identification, three registers: model code, firmware version major, minor.
        /// </summary>
        public const ushort IdentificationAddress = 0x0100;

        public const ushort ModelCode = 0x0602;

        /// <summary>
        /// The device's IP address, four registers: one byte of the address each, first byte first.
        /// </summary>
        public const ushort IpAddressAddress = 0x0110;

        public K6pmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }

        public Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, Guid cancelId)
        {
            return ReadIdentificationAsync(ipAddress, SettingsUnitId, IdentificationAddress, ModelCode, cancelId);
        }

        public Task<CommunicationResults> WriteIpAddress(IPAddress ipAddress, IPAddress newIpAddress, Guid cancelId)
        {
            return WriteRegistersAsync(ipAddress, SettingsUnitId, IpAddressAddress, newIpAddress.GetAddressBytes().Select(b => (ushort)b).ToArray(), cancelId);
        }
    }
}
