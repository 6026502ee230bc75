namespace DDTool.Application.AlarmSettings
{
    /// <summary>
    /// Where the alarm settings of a machine and monitoring device pair came from; kept in the project.
    /// </summary>
    public class AlarmSettingsInfo
    {
        public AlarmSettingsTypes AlarmSettingsType { get; set; } = AlarmSettingsTypes.Default;
    }
}
