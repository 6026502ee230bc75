namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    /// <summary>
    /// The thresholds of one K6PM sensor: for each of its 16 segments ("00" to "15") a temperature
    /// threshold and a temperature difference threshold, and one threshold for the whole sensor.
    /// </summary>
    public class SensorCautionThreshold
    {
        public const int SegmentCount = 16;

        private readonly Dictionary<string, (Threshold Temp, Threshold Diff)> segments = new();

        public SensorCautionThreshold(string deviceId, string sensorNo)
        {
            DeviceId = deviceId;
            SensorNo = sensorNo;
        }

        public string DeviceId { get; }

        public string SensorNo { get; }

        public Threshold SensorThreshold { get; } = new();

        /// <summary>
        /// The id of the segment at an index from 0 to 15: "00" to "15".
        /// </summary>
        public static string GetSegmentId(int index) => index.ToString("D2");

        public void SetSegThreshold(string segmentId, Threshold temp, Threshold diff)
        {
            segments[segmentId] = (temp, diff);
        }

        /// <summary>
        /// A segment that was never set has thresholds of 0.
        /// </summary>
        public void GetSegThreshold(string segmentId, out Threshold temp, out Threshold diff)
        {
            (temp, diff) = segments.TryGetValue(segmentId, out var thresholds) ? thresholds : (new Threshold(), new Threshold());
        }
    }
}
