using System.Net;
using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Domain.Communication
{
    public partial interface IK7geCommunicationService
    {
        /// <summary>
        /// Reads the alarm values of the device into k7ge.
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7ge k7ge, Guid cancelId);

        /// <summary>
        /// Writes the alarm values of k7ge to the device.
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7ge k7ge, Guid cancelId);
    }
}
