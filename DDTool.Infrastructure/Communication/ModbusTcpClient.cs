using DDTool.Application.Config;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// Modbus TCP client; the port and the timeout come from the user config.
    /// </summary>
    public class ModbusTcpClient
    {
        private readonly IUserConfigService userConfigService;

        public ModbusTcpClient(IUserConfigService userConfigService)
        {
            this.userConfigService = userConfigService;
        }
    }
}
