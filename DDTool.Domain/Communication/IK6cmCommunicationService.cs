namespace DDTool.Domain.Communication
{
<<<<<<< HEAD
    public partial interface IK6cmCommunicationService : ICommunicationService
=======
    public partial interface IK6cmCommunicationService
>>>>>>> issue8
    {
    }
}
