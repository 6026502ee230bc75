using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
<<<<<<< HEAD
    public partial class K6pmCommunicationService : CommunicationServiceBase, IK6pmCommunicationService
=======
    public partial class K6pmCommunicationService : IK6pmCommunicationService
>>>>>>> issue8
    {
        public K6pmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }
    }
}
