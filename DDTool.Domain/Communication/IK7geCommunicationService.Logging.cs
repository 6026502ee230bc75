using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Domain.Communication
{
    public partial interface IK7geCommunicationService
    {
        /// <summary>
        /// Reads the present values of the device's logging-target features and statuses.
        /// </summary>
        Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7ge device, Guid cancelId);
    }
}
