using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Domain.Communication
{
    public partial interface IK7tmCommunicationService
    {
        /// <summary>
        /// Reads the present values of the device's logging-target features and statuses.
        /// </summary>
        Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7tm device, Guid cancelId);
    }
}
