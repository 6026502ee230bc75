namespace DDTool.Domain.Communication
{
    public interface IK7tmCommunicationService
    {
    }
}
