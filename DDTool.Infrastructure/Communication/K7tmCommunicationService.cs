using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7tmCommunicationService : IK7tmCommunicationService
    {
        private readonly IModbusCommunicationService modbus;

        public K7tmCommunicationService(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }
    }
}
