using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
<<<<<<< HEAD
    public partial class K6cmCommunicationService : CommunicationServiceBase, IK6cmCommunicationService
=======
    public partial class K6cmCommunicationService : IK6cmCommunicationService
>>>>>>> issue8
    {
        public K6cmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }
    }
}
