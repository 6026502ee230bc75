namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// The state of one sensor with the state of its link to the device.
    /// </summary>
    public class SensorSegmentData : SensorStatus
    {
        public SensorSegmentData(string devNo, string sensorNo) : base(devNo, sensorNo)
        {
        }

        public K6pmConstants.ComStatus ComStatus { get; set; }
    }
}
