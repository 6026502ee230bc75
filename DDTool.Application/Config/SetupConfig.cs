namespace DDTool.Application.Config
{
    /// <summary>
    /// The content of the setup config file in the application folder.
    /// </summary>
    public class SetupConfig
    {
        public string CultureInfoText { get; set; } = string.Empty;
    }
}
