using System.Net;
using System.Xml.Serialization;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// What the five device families share. The project file keeps the device as one of the five
    /// derived types, with every public settable property.
    /// </summary>
    [XmlInclude(typeof(K6cm))]
    [XmlInclude(typeof(K6pm))]
    [XmlInclude(typeof(K7dd))]
    [XmlInclude(typeof(K7ge))]
    [XmlInclude(typeof(K7tm))]
    public abstract partial class MonitoringDeviceBase : IMonitoringDevice
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        [XmlIgnore]
        public IPAddress IpAddress { get; set; } = IPAddress.Loopback;

        /// <summary>
        /// The IP address as text, for the project file.
        /// </summary>
        public string IpAddressText
        {
            get => IpAddress.ToString();
            set => IpAddress = IPAddress.Parse(value);
        }

        [XmlIgnore]
        public abstract string ModelName { get; }

        public bool IsCommunicationSettingsCompleted { get; set; }

        public bool IsInitialSettingsCompleted { get; set; }

        public bool IsTriggerSettingsCompleted { get; set; }

        public bool IsAlarmSettingsCompleted { get; set; }

        [XmlIgnore]
        public virtual bool IsBasicSettingsCompleted => IsCommunicationSettingsCompleted && IsInitialSettingsCompleted && IsTriggerSettingsCompleted;
    }
}
