using System.Net;
using DDTool.Domain.MonitoringDevice.K6CM;

namespace DDTool.Domain.Communication
{
    public partial interface IK6cmCommunicationService
    {
        /// <summary>
        /// Reads the alarm settings of the device (motor shaft diameter and motor speed) into k6cm.
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, K6cm k6cm, Guid cancelId);

        /// <summary>
        /// Writes the alarm settings of k6cm to the device.
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, K6cm k6cm, Guid cancelId);
    }
}
