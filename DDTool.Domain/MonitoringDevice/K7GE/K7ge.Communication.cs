using System.Net;

namespace DDTool.Domain.MonitoringDevice.K7GE
{
    public partial class K7ge
    {
        /// <summary>
        /// The firmware version read by the communication test, "major.minor"; empty before.
        /// </summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// The text of the last communication test, shown again when the page is reopened.
        /// </summary>
        public string CommunicationTestResult { get; set; } = string.Empty;

        public void SetVersion(uint major, uint minor)
        {
            Version = $"{major}.{minor}";
        }

        /// <summary>
        /// Puts the IP address and the slave address back to those of a new device; true when
        /// either changed.
        /// </summary>
        public bool SetDefaultValuesToCommunicationSettings()
        {
            var changed = !IpAddress.Equals(IPAddress.Loopback) || SlaveAddress.Value != SlaveAddress.DefaultValue;
            IpAddress = IPAddress.Loopback;
            SlaveAddress.SetDefaultValue();
            return changed;
        }
    }
}
