namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public enum K7ddModels
    {
        Model01,
    }
}
