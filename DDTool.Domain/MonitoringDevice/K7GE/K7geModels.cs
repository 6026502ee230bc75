namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public enum K7geModels
    {
        Model01,
    }
}
