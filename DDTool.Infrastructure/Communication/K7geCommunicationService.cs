using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The K7GE unit: unit id = slave address.
    /// </summary>
    public partial class K7geCommunicationService : CommunicationServiceBase, IK7geCommunicationService
    {
        /// <summary>
        /// Identification, three registers: model code, firmware version major, minor.
        /// </summary>
        public const ushort IdentificationAddress = 0x0000;

        public const ushort ModelCode = 0x0702;

        public K7geCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }

        public Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            return ReadIdentificationAsync(ipAddress, slaveAddress, IdentificationAddress, ModelCode, cancelId);
        }
    }
}
