using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6pmCommunicationService : IK6pmCommunicationService
    {
        private readonly IModbusCommunicationService modbus;

        public K6pmCommunicationService(IModbusCommunicationService modbus)
        {
            this.modbus = modbus;
        }
    }
}
