namespace DDTool.Application.Logging
{
    public interface ILoggingService
    {
    }
}
