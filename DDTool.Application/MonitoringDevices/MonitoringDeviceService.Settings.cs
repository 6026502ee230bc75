using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Application.MonitoringDevices
{
    public partial class MonitoringDeviceService
    {
        /// <summary>
        /// K6pmSensor/&lt;device id&gt;/&lt;sensor number, two digits&gt; in the project folder.
        /// </summary>
        public string GetK6pmSensorFolderPath(K6pm k6pm, int sensorNo)
        {
            return Path.Combine(projectService.Project.FolderPath, "K6pmSensor", k6pm.Id.ToString(), sensorNo.ToString("D2"));
        }
    }
}
