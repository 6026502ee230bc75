namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// The temperatures of a sensor, in tenths of a degree of the device's unit.
    /// </summary>
    public class SegmentTemp
    {
        public const int SegmentCount = 16;

        public short[] SegCurTemp { get; init; } = new short[SegmentCount];

        public short[] SegMaxTemp { get; init; } = new short[SegmentCount];

        public short InternalCurTemp { get; init; }

        public short InternalMaxTemp { get; init; }
    }
}
