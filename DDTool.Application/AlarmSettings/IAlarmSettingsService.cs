namespace DDTool.Application.AlarmSettings
{
    public interface IAlarmSettingsService
    {
    }
}
