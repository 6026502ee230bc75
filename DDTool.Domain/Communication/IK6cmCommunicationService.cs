using System.Net;

namespace DDTool.Domain.Communication
{
    public partial interface IK6cmCommunicationService : ICommunicationService
    {
        /// <summary>
        /// Reads the device's identification. ModelCode is null when the device answers with a
        /// model code other than the K6CM one; the page shows "OK" only when all three are set.
        /// </summary>
        Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>> CommunicationTest(IPAddress ipAddress, Guid cancelId);

        /// <summary>
        /// Writes newIpAddress to the IP address settings of the device at ipAddress.
        /// </summary>
        Task<CommunicationResults> WriteIpAddress(IPAddress ipAddress, IPAddress newIpAddress, Guid cancelId);
    }
}
