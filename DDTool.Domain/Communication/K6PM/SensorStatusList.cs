using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// A fresh status per sensor of a device, in sensor number order.
    /// </summary>
    public class SensorStatusList
    {
        public SensorStatusList(string deviceId, IEnumerable<SensorInfo> deviceInfoList)
        {
            StatusList = deviceInfoList.Select(s => new SensorStatus(deviceId, s.No)).ToList();
        }

        public IEnumerable<SensorStatus> StatusList { get; }
    }
}
