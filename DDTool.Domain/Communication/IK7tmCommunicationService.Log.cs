using System.Net;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Domain.Communication
{
    public partial interface IK7tmCommunicationService
    {
        /// <summary>
        /// Reads the log of both channels from the device into the LogRecords of
        /// k7tm.ChannelParameters.
        /// </summary>
        Task<CommunicationResults> ReadLog(IPAddress ipAddress, byte slaveAddress, K7tm k7tm, Guid cancelId);
    }
}
