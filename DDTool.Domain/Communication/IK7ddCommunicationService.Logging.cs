using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Communication
{
    public partial interface IK7ddCommunicationService
    {
        /// <summary>
        /// Reads the present values of the device's logging-target features and statuses.
        /// </summary>
        Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7dd device, Guid cancelId);
    }
}
