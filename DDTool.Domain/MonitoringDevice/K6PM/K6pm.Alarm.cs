namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public partial class K6pm
    {
        /// <summary>
        /// The numbers ("1"…) of the sensors whose alarm settings are done.
        /// </summary>
        public List<string> ListSensorSettingAlarmCompleted { get; set; } = new();
    }
}
