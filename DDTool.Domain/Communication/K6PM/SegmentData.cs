namespace DDTool.Domain.Communication.K6PM
{
    /// <summary>
    /// The current and the maximum temperature of one segment of a sensor, as display text.
    /// </summary>
    public class SegmentData
    {
        /// <param name="segmentNo">"00" to "15".</param>
        /// <param name="curTemp">In tenths of a degree of the device's unit.</param>
        /// <param name="maxTemp">In tenths of a degree of the device's unit.</param>
        public SegmentData(string segmentNo, short curTemp, short maxTemp)
        {
            No = segmentNo;
            CurTemp = K6pmConstants.CnvTempToDispValue(curTemp);
            MaxTemp = K6pmConstants.CnvTempToDispValue(maxTemp);
        }

        public string No { get; }

        public string CurTemp { get; }

        public string MaxTemp { get; }
    }
}
