namespace DDTool.Application.MonitoringDevices
{
    public partial interface IMonitoringDeviceService
    {
    }
}
