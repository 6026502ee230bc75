namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public partial class K6pm
    {
        /// <summary>
        /// Called after a sensor search result is taken over. The logging targets follow
        /// ListSensorSettingBasicCompleted whenever they are asked for, so nothing is kept here
        /// that needs resetting.
        /// </summary>
        public void InitializeLoggingTargetInfo()
        {
        }
    }
}
