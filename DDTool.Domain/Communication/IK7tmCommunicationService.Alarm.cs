using System.Net;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Domain.Communication
{
    public partial interface IK7tmCommunicationService
    {
        /// <summary>
        /// Reads the alarm values of both channels of the device into device.ChannelParameters.
        /// </summary>
        Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7tm device, Guid cancelId);

        /// <summary>
        /// Writes the alarm values of both channels of device.ChannelParameters to the device.
        /// </summary>
        Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7tm device, Guid cancelId);
    }
}
