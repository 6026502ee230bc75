/*
 * Tests the configuration services and the exception logger against files in a temporary folder
 * that each test deletes on dispose. The user config is saved and read back through a second
 * service. The setup config file is written directly with XmlSerializer and read by
 * SetupConfigService. The logger writes into a folder that it has to create itself.
 */
using DDTool.Application.Config;
using DDTool.Infrastructure.Utilities;

namespace DDTool.Tests
{
    public class ConfigTests : IDisposable
    {
        private readonly TempFolder folder = new();

        public void Dispose() => folder.Dispose();

        [Fact]
        public void UserConfigSurvivesANewService()
        {
            // A new folder has no config file, so the service starts from the defaults.
            var config = new UserConfigService(new XmlSerializer(), folder.Path);
            Assert.Equal(UserConfig.DefaultModbusTcpPort, config.ModbusTcpPort);
            config.ModbusTcpPort = 1502;
            config.TimeoutMilliseconds = 250;
            Assert.True(config.Save());

            // A second service over the same folder, so the values can only come from the saved
            // file.
            var reread = new UserConfigService(new XmlSerializer(), folder.Path);
            Assert.Equal(1502, reread.ModbusTcpPort);
            Assert.Equal(250, reread.TimeoutMilliseconds);
        }

        [Fact]
        public void SetupConfigGivesItsCultureOrTheDefault()
        {
            var serializer = new XmlSerializer();
            var service = new SetupConfigService(serializer, folder.Path);
            Assert.Equal(SetupConfigService.DefaultCultureInfoText, service.GetCultuerInfoText());

            // Written after the service was created, yet the service returns it, so the file is
            // read on each call.
            serializer.Serialize(Path.Combine(folder.Path, SetupConfigService.FileName), new SetupConfig { CultureInfoText = "ja-JP" });
            Assert.Equal("ja-JP", service.GetCultuerInfoText());

            // A name that is not a known culture falls back to the default instead of being
            // returned.
            serializer.Serialize(Path.Combine(folder.Path, SetupConfigService.FileName), new SetupConfig { CultureInfoText = "no-such-culture" });
            Assert.Equal(SetupConfigService.DefaultCultureInfoText, service.GetCultuerInfoText());
        }

        [Fact]
        public void ExceptionLoggerAppendsAnEntryAndCreatesTheFolder()
        {
            var logFolder = Path.Combine(folder.Path, "logs");
            // The logs folder does not exist yet. The second call must add to the file, not
            // replace it.
            ExceptionLogger.OutputLog(logFolder, new InvalidOperationException("first"));
            ExceptionLogger.OutputLog(logFolder, new ArgumentException("second"));

            var text = File.ReadAllText(Path.Combine(logFolder, ExceptionLogger.LogFileName));
            Assert.Contains("System.InvalidOperationException: first", text);
            Assert.Contains("System.ArgumentException: second", text);
        }
    }
}
