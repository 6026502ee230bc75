namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// The kind of abnormal data an abnormal condition is analysed with.
    /// </summary>
    public enum AbnormalDataClassifications
    {
        /// <summary>
        /// A features capture of the machine in the abnormal condition (機械状態データ).
        /// </summary>
        MachineCondition,

        /// <summary>
        /// The minimum and maximum value of each feature memorized in the monitoring device.
        /// </summary>
        ChannelValue,

        /// <summary>
        /// A minimum and maximum value of each feature read from an application setting file.
        /// </summary>
        ApplicationSetting,
    }
}
