namespace DDTool.Application.MachineAndMonitoringDevices
{
    public interface IMachineAndMonitoringDevicesService
    {
    }
}
