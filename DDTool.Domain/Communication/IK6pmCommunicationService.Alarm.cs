using System.Net;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Domain.Communication
{
    public partial interface IK6pmCommunicationService
    {
        /// <summary>
        /// Reads the thresholds of the sensor k6pm.CurrentSensorNo.
        /// </summary>
        Task<CommunicationResults<SensorCautionThreshold>> ReadThreshold(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// Writes the thresholds of the sensor data.SensorNo to the device k6pm.
        /// </summary>
        Task<CommunicationResults> WriteThreshold(SensorCautionThreshold data, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// Clears the maximum temperatures the device keeps.
        /// </summary>
        Task<CommunicationResults> ResetMaxTemperature(IPAddress ipAddress, Guid cancelId);
    }
}
