using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6cmCommunicationService : CommunicationServiceBase, IK6cmCommunicationService
    {
        public K6cmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }
    }
}
