namespace DDTool.Application.MonitoringDevices
{
    public interface IMonitoringDeviceService
    {
    }
}
