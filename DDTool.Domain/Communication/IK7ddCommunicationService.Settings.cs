using System.Net;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Communication
{
    public partial interface IK7ddCommunicationService
    {
        /// <summary>
        /// Reads the initial settings from the device into k7dd.
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId);

        Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId);

        /// <summary>
        /// Reads the trigger settings from the device into k7dd.
        /// </summary>
        Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId);

        Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId);
    }
}
