namespace DDTool.Domain.MonitoringDevice.K7TM
{
    public enum K7tmModels
    {
        Model01,
    }
}
