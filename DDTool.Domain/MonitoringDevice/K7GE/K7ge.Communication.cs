namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public partial class K7ge
    {
        /// <summary>
        /// The text of the last communication test, shown again when the page is reopened.
        /// </summary>
        public string CommunicationTestResult { get; set; } = string.Empty;
    }
}
