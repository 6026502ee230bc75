using System.Globalization;
using DDTool.Application.Common.Interface;

namespace DDTool.Application.Config
{
    /// <summary>
    /// Reads the setup config file of the application folder.
    /// </summary>
    public class SetupConfigService
    {
        public const string FileName = "SetupConfig.xml";

        public const string DefaultCultureInfoText = "en-US";

        private readonly IXmlSerializer serializer;

        private readonly string filePath;

        public SetupConfigService(IXmlSerializer serializer, string appDirectory)
        {
            this.serializer = serializer;
            filePath = Path.Combine(appDirectory, FileName);
        }

        /// <summary>
        /// The culture name of the setup config; a missing or broken file, or an unknown culture,
        /// gives the default.
        /// </summary>
        public string GetCultuerInfoText()
        {
            try
            {
                var name = serializer.Deserialize<SetupConfig>(filePath).CultureInfoText;
                return CultureInfo.GetCultureInfo(name, true).Name;
            }
            catch (Exception)
            {
                return DefaultCultureInfoText;
            }
        }
    }
}
