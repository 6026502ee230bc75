namespace DDTool.Application.Config
{
    /// <summary>
    /// The user's settings, kept in an XML file: the Modbus TCP connection settings.
    /// </summary>
    public interface IUserConfigService
    {
        int ModbusTcpPort { get; set; }

        int TimeoutMilliseconds { get; set; }

        bool Save();
    }
}
