/*
 * Holds the user's Modbus TCP settings in one UserConfig object, loaded once at construction from
 * an XML file and written back only when Save is called. The two properties read and write that
 * in-memory object directly, so changes are lost unless Save succeeds.
 */
using DDTool.Application.Common.Interface;

namespace DDTool.Application.Config
{
    public class UserConfigService : IUserConfigService
    {
        public const string FileName = "UserConfig.xml";

        private readonly IXmlSerializer serializer;

        private readonly string filePath;

        private readonly UserConfig config;

        /// <summary>
        /// The file lies in the given folder, by default in the user's application data folder;
        /// a missing or broken file gives the default settings.
        /// </summary>
        public UserConfigService(IXmlSerializer serializer, string? configFolder = null)
        {
            this.serializer = serializer;
            filePath = Path.Combine(configFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DDTool"), FileName);
            // Any failure to read, such as a missing file or a file that does not hold a
            // UserConfig, falls back to the default settings instead of throwing out of the
            // constructor.
            try
            {
                config = serializer.Deserialize<UserConfig>(filePath);
            }
            catch (Exception)
            {
                config = new UserConfig();
            }
        }

        public int ModbusTcpPort
        {
            get => config.ModbusTcpPort;
            set => config.ModbusTcpPort = value;
        }

        public int TimeoutMilliseconds
        {
            get => config.TimeoutMilliseconds;
            set => config.TimeoutMilliseconds = value;
        }

        public bool Save()
        {
            // Errors while writing are caught and reported as false; the in-memory values keep
            // their changes either way, so a later Save can retry.
            try
            {
                serializer.Serialize(filePath, config);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
