using System.Net;
using DDTool.Domain.MonitoringDevice.K6CM;

namespace DDTool.Domain.Communication
{
    public partial interface IK6cmCommunicationService
    {
        /// <summary>
        /// Reads the initial settings from the device into k6cm.
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress ip, K6cm k6cm, Guid cancelId);

        Task<CommunicationResults> WriteInitialSettings(IPAddress ip, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// Reads the trigger settings from the device into k6cm.
        /// </summary>
        Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, K6cm k6cm, Guid cancelId);

        Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, K6cm k6cm, Guid cancelId);
    }
}
