using System.Net;
using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The K7TM unit: unit id = slave address.
    /// </summary>
    public partial class K7tmCommunicationService : CommunicationServiceBase, IK7tmCommunicationService
    {
        /// <summary>
        /// Identification, three registers: model code, firmware version major, minor.
        /// </summary>
        public const ushort IdentificationAddress = 0x0000;

        public const ushort ModelCode = 0x0703;

        public K7tmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }

        public Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            return ReadIdentificationAsync(ipAddress, slaveAddress, IdentificationAddress, ModelCode, cancelId);
        }
    }
}
