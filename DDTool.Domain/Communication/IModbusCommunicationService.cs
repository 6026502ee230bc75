namespace DDTool.Domain.Communication
{
    public interface IModbusCommunicationService
    {
    }
}
