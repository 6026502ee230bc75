using System.Net;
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

        public Task<CommunicationResults<string>> SendAsync(IPAddress ipAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId) => throw new NotImplementedException();

        public Task<CommunicationResults<ushort[]>> ReadHoldingRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort count, Guid cancelId) => throw new NotImplementedException();

        public Task<CommunicationResults> WriteSingleRegisterAsync(IPAddress ipAddress, byte unitId, ushort address, ushort value, Guid cancelId) => throw new NotImplementedException();

        public Task<CommunicationResults> WriteMultipleRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort[] values, Guid cancelId) => throw new NotImplementedException();

        public Task<bool> ConnectAsync(IPAddress ipAddress, Guid cancelId) => throw new NotImplementedException();

        public void Disconnect(IPAddress ipAddress, Guid cancelId) => throw new NotImplementedException();

        public void Cancel(Guid cancelId) => throw new NotImplementedException();
    }
}
