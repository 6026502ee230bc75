using DDTool.Domain.Communication;

namespace DDTool.Infrastructure.Communication
{
    public class ModbusCommunicationService : IModbusCommunicationService
    {
        private readonly ModbusTcpClient client;

        public ModbusCommunicationService(ModbusTcpClient client)
        {
            this.client = client;
        }
    }
}
