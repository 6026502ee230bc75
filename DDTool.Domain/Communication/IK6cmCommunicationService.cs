namespace DDTool.Domain.Communication
{
    public interface IK6cmCommunicationService
    {
    }
}
