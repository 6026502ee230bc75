using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// Fresh data per sensor of a device, in sensor number order.
    /// </summary>
    public class SensorSegmentDataList
    {
        public SensorSegmentDataList(string deviceId, IEnumerable<SensorInfo> deviceInfoList)
        {
            DataList = deviceInfoList.Select(s => new SensorSegmentData(deviceId, s.No)).ToList();
        }

        public IEnumerable<SensorSegmentData> DataList { get; }
    }
}
