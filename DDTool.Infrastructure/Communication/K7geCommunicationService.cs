using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7geCommunicationService : IK7geCommunicationService
    {
        private readonly IModbusCommunicationService modbus;

        public K7geCommunicationService(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }
    }
}
