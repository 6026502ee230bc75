namespace DDTool.Domain.Communication
{
    public partial interface IK6cmCommunicationService
    {
    }
}
