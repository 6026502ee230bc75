using System.Net;

namespace DDTool.Domain.Communication
{
    public partial interface IK7tmCommunicationService : ICommunicationService
    {
        /// <summary>
        /// Reads the unit's identification. ModelCode is null when the unit answers with a
        /// model code other than the K7TM one; the page shows "OK" only when all three are set.
        /// </summary>
        Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, byte slaveAddress, Guid cancelId);
    }
}
