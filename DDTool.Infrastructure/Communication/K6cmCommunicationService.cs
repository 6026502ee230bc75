using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6cmCommunicationService : IK6cmCommunicationService
    {
        private readonly IModbusCommunicationService modbus;

        public K6cmCommunicationService(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }
    }
}
