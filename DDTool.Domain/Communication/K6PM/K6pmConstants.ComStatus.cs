namespace DDTool.Domain.Communication.K6PM
{
    public static partial class K6pmConstants
    {
        /// <summary>
        /// The state of the link between the device and a sensor.
        /// </summary>
        public enum ComStatus
        {
            Normal,
            Error,
        }
    }
}
