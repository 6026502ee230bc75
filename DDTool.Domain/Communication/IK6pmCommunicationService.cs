namespace DDTool.Domain.Communication
{
<<<<<<< HEAD
    public partial interface IK6pmCommunicationService : ICommunicationService
=======
    public partial interface IK6pmCommunicationService
>>>>>>> issue8
    {
    }
}
