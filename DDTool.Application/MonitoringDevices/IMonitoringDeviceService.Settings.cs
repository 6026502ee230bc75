using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Application.MonitoringDevices
{
    public partial interface IMonitoringDeviceService
    {
        /// <summary>
        /// The folder in the project folder that holds the photo of a sensor of the K6pm; it is
        /// not created here.
        /// </summary>
        string GetK6pmSensorFolderPath(K6pm k6pm, int sensorNo);
    }
}
