namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// A device's detailed status when it ended a job in an error.
    /// </summary>
    public interface IDeviceStatus
    {
        string GetErrorText();
    }
}
