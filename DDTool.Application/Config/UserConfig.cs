namespace DDTool.Application.Config
{
    /// <summary>
    /// The content of the user config file.
    /// </summary>
    public class UserConfig
    {
        public const int DefaultModbusTcpPort = 502;

        public const int DefaultTimeoutMilliseconds = 3000;

        public int ModbusTcpPort { get; set; } = DefaultModbusTcpPort;

        public int TimeoutMilliseconds { get; set; } = DefaultTimeoutMilliseconds;
    }
}
