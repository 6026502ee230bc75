using DDTool.Domain.MonitoringDevice.K6CM;

namespace DDTool.Domain.Communication
{
    public partial interface IK6cmCommunicationService
    {
        /// <summary>
        /// Reads the present values of the device's logging-target features and statuses.
        /// </summary>
        Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K6cm device, Guid cancelId);
    }
}
