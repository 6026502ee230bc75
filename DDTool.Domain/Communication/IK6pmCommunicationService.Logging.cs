using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Domain.Communication
{
    public partial interface IK6pmCommunicationService
    {
        /// <summary>
        /// Reads the present values of the device's logging-target features and statuses.
        /// </summary>
        Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K6pm device, Guid cancelId);
    }
}
