using System.Net;
using System.Windows;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// The communication page of a K6PM or K6CM device: its IP address in the project, and the IP
    /// address to write to the device, which the settings page refuses to write when it is 0.0.0.0
    /// or used by another device of the project.
    /// </summary>
    internal class CommunicationSettingsK6ViewModel : CommunicationSettingsBaseViewModel
    {
        /// <summary>
        /// No communication test gates the K6 page.
        /// </summary>
        public override bool CanForward => true;

        /// <summary>
        /// The body with the address to write is always shown.
        /// </summary>
        public Visibility VisibleBodySetting => Visibility.Visible;

        /// <summary>
        /// The address to write; starts as the device's IP address.
        /// </summary>
        public new byte[] AddressBytes
        {
            get => base.AddressBytes;
            set
            {
                base.AddressBytes = value;
                RaisePropertyChanged(nameof(WritingIpAddressDuplicated));
            }
        }

        public bool WritingIpAddressDuplicated => projectService.Project.MachineAndMonitoringDevices.Items
            .Any(p => p.Id != machineAndDeviceId && p.MonitoringDevice.IpAddress.Equals(new IPAddress(AddressBytes)));

        internal CommunicationSettingsK6ViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            var monitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice
                ?? throw new ArgumentNullException(nameof(machineAndDeviceId));
            IpAddress = monitoringDevice.IpAddress;
            base.AddressBytes = monitoringDevice.IpAddress.GetAddressBytes();
        }
    }
}
