using DDTool.Domain.Analysis;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// The current temperature of one segment of one K6PM sensor, in tenths of a degree of the
    /// device's unit.
    /// </summary>
    public record K6pmFeatures : Features
    {
        public const int DecimalPlace = 1;

        public K6pmFeatures(int sensorNo, int segmentIndex)
        {
            Symbol = new Symbol($"S{sensorNo}_SEG{segmentIndex:D2}");
            SensorNo = sensorNo;
            SegmentIndex = segmentIndex;
        }

        public int SensorNo { get; }

        /// <summary>
        /// 0 to 15.
        /// </summary>
        public int SegmentIndex { get; }

        public override string Name => string.Format(Resources.SegmentName, SegmentIndex.ToString("D2"));

        public static double ToValue(short raw) => raw / Math.Pow(10, DecimalPlace);
    }

    /// <summary>
    /// A sensor of a K6PM with the features of its segments.
    /// </summary>
    public class K6pmSensorSource
    {
        public K6pmSensorSource(SensorInfo sensor)
        {
            Name = sensor.Title;
            ListFeature = Enumerable.Range(0, SegmentTemp.SegmentCount).Select(i => new K6pmFeatures(sensor.NoInt, i)).ToList();
        }

        public string Name { get; }

        public IReadOnlyList<K6pmFeatures> ListFeature { get; }
    }
}
