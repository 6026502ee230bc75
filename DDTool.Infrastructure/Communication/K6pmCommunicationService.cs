using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6pmCommunicationService : CommunicationServiceBase, IK6pmCommunicationService
    {
        public K6pmCommunicationService(IModbusCommunicationService modbus)
            : base(modbus)
        {
        }
    }
}
