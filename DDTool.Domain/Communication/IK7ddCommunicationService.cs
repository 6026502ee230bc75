namespace DDTool.Domain.Communication
{
    public partial interface IK7ddCommunicationService
    {
    }
}
