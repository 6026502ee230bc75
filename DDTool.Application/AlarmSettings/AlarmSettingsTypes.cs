namespace DDTool.Application.AlarmSettings
{
    /// <summary>
    /// Where alarm settings came from.
    /// </summary>
    public enum AlarmSettingsTypes
    {
        /// <summary>
        /// The default values, or values read from the device.
        /// </summary>
        Default,

        /// <summary>
        /// Alarm levels taken from the features analysis results of the machine.
        /// </summary>
        FeaturesAnalysis,
    }
}
