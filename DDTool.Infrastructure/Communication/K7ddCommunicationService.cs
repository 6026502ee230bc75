using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7ddCommunicationService : IK7ddCommunicationService
    {
        private readonly IModbusCommunicationService modbus;

        public K7ddCommunicationService(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }
    }
}
