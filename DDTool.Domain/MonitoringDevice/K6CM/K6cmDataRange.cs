namespace DDTool.Domain.MonitoringDevice.K6CM
{
    /// <summary>
    /// Command values of a K6CM unit.
    /// </summary>
    public static class K6cmDataRange
    {
        /// <summary>
        /// Written to the software-reset command register to restart the unit.
        /// </summary>
        public const ushort SoftwareReset = 0x0001;

        /// <summary>
        /// Written to the max/min-reset command register to clear the held maximum and minimum values.
        /// </summary>
        public const ushort MaxMinReset = 0x0001;
    }
}
