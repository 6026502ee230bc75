using System.Net;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// What the K7 families share: a Modbus slave address behind the device's IP address, and the
    /// firmware version that the communication test reads.
    /// </summary>
    public abstract class ModbusRtuSlaveDeviceBase : MonitoringDeviceBase, IModbusRtuSlave
    {
        /// <summary>
        /// The Modbus unit id of the device.
        /// </summary>
        public QuantityParameter SlaveAddress { get; set; } = new(1, 247, 0, 1);

        /// <summary>
        /// The firmware version read by the communication test, "major.minor"; empty before.
        /// </summary>
        public string Version { get; set; } = string.Empty;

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
