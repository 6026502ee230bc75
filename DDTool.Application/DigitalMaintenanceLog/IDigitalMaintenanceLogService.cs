namespace DDTool.Application.DigitalMaintenanceLog
{
    public interface IDigitalMaintenanceLogService
    {
    }
}
