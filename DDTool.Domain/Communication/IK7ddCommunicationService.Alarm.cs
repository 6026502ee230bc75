using System.Net;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Communication
{
    public partial interface IK7ddCommunicationService
    {
        /// <summary>
        /// Reads the alarms of the device into k7dd.AlarmInfos.
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId);

        /// <summary>
        /// Writes k7dd.AlarmInfos to the device; the features without an alarm get none.
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId);
    }
}
