using System.Net;
using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Domain.Communication
{
    public partial interface IK7geCommunicationService
    {
        /// <summary>
        /// Reads the initial settings from the device into k7ge.
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId);

        Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId);

        /// <summary>
        /// Reads the trigger settings from the device into k7ge.
        /// </summary>
        Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId);

        Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId);
    }
}
