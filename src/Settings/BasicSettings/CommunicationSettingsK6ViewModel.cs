using System.Net;
using System.Windows;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// The communication page of a K6PM or K6CM device: its IP address in the project, the
    /// communication test against it, and the IP address to write to the device, which the settings
    /// page refuses to write when it is 0.0.0.0 or used by another device of the project.
    /// </summary>
    internal class CommunicationSettingsK6ViewModel : CommunicationSettingsBaseViewModel
    {
        private readonly IMonitoringDevice monitoringDevice;

        private readonly Models model;

        private readonly CommunicationViewModel communicationViewModel;

        private readonly Func<IPAddress, Guid, Task<CommunicationResults<(ushort? ModelCode, uint? VersionMajor, uint? VersionMinor)>>> communicationTest;

        private readonly Func<IPAddress, IPAddress, Guid, Task<CommunicationResults>> writeIpAddress;

        private DelegateCommand? optionalCommandClickedCommand;

        private string communicationTestResult = string.Empty;

        /// <summary>
        /// No communication test gates the K6 page.
        /// </summary>
        public override bool CanForward => true;

        /// <summary>
        /// The body with the address to write is shown once the communication test is OK.
        /// </summary>
        public Visibility VisibleBodySetting => CommunicationTestResult.StartsWith("OK") ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The device's IP address in the project. Once the communication settings are completed,
        /// a change is applied only when the user confirms it.
        /// </summary>
        public new byte[] IpAddressBytes
        {
            get => monitoringDevice.IpAddress.GetAddressBytes();
            set
            {
                var ipAddress = new IPAddress(value);
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(monitoringDevice, nameof(monitoringDevice.IpAddress), ipAddress))
                {
                    ShowSettingsConfirmation(nameof(monitoringDevice.IpAddress), ipAddress);
                    return;
                }
                monitoringDeviceService.ModifyCommunicationSettings(monitoringDevice, nameof(monitoringDevice.IpAddress), ipAddress);
                CommunicationTestResult = string.Empty;
            }
        }

        public string CommunicationTestResult
        {
            get => communicationTestResult;
            set
            {
                SetProperty(ref communicationTestResult, value);
                RaisePropertyChanged(nameof(VisibleBodySetting));
            }
        }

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

        public DelegateCommand OptionalCommandClickedCommand
            => optionalCommandClickedCommand ??= new DelegateCommand(OnOptionalCommandClicked, () => monitoringDeviceService.CanOperate);

        internal CommunicationSettingsK6ViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            monitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice
                ?? throw new ArgumentNullException(nameof(machineAndDeviceId));
            base.AddressBytes = monitoringDevice.IpAddress.GetAddressBytes();
            communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);

            // The K6PM and the K6CM share the page; each talks through its family's service.
            if (monitoringDevice is K6pm)
            {
                model = Models.K6PM;
                communicationTest = serviceContainer.GetItem<IK6pmCommunicationService>().CommunicationTest;
                writeIpAddress = serviceContainer.GetItem<IK6pmCommunicationService>().WriteIpAddress;
            }
            else
            {
                model = Models.K6CM;
                communicationTest = serviceContainer.GetItem<IK6cmCommunicationService>().CommunicationTest;
                writeIpAddress = serviceContainer.GetItem<IK6cmCommunicationService>().WriteIpAddress;
            }
        }

        public override async void OnCommunicationTestClicked()
        {
            CommunicationTestResult = string.Empty;
            var result = await communicationViewModel.ShowCommunicatingWith(cancelId => communicationTest(monitoringDevice.IpAddress, cancelId));
            RaisePropertyChanged();

            if (result.IsCanceled)
            {
                CommunicationTestResult = "Canceled";
            }
            else if (result.IsTimeout)
            {
                CommunicationTestResult = "Timeout";
            }
            else if (result.IsInvalidResponse)
            {
                CommunicationTestResult = "Invalid Response";
                monitoringDevice.IsCommunicationSettingsCompleted = false;
            }
            else if (result.Option.ModelCode is null || result.Option.VersionMajor is null || result.Option.VersionMinor is null)
            {
                CommunicationTestResult = "NG";
                monitoringDevice.IsCommunicationSettingsCompleted = false;
                modalPopupService.ShowModalPopup(this, new CommunicationNGViewModel(CommunicationConfirmContents.Completed));
            }
            else
            {
                CommunicationTestResult = $"OK : {monitoringDevice.ModelName} Ver.{result.Option.VersionMajor}.{result.Option.VersionMinor}";
            }
        }

        /// <summary>
        /// Writes the address to the device; once written, it is the device's address in the
        /// project, and the device is tested again there.
        /// </summary>
        public override async void OnWriteClicked()
        {
            var ipAddress = new IPAddress(AddressBytes);
            var result = await communicationViewModel.ShowCommunicatingWith(cancelId => writeIpAddress(monitoringDevice.IpAddress, ipAddress, cancelId));
            if (!result.IsAnyErrorOccured)
            {
                monitoringDeviceService.ModifyCommunicationSettings(monitoringDevice, nameof(monitoringDevice.IpAddress), ipAddress);
                CommunicationTestResult = string.Empty;
            }
            RaisePropertyChanged();
        }

        /// <summary>
        /// Only an OK close applies the pending change; otherwise the field shows the former value
        /// again.
        /// </summary>
        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyCommunicationSettings(monitoringDevice, propertyName, value);
                CommunicationTestResult = string.Empty;
            }
            RaisePropertyChanged(nameof(IpAddressBytes));
        }

        private void OnOptionalCommandClicked()
        {
            var viewModel = new ModbusOptionalCommandViewModel(modbusCommunicationService, monitoringDevice, model);
            viewModel.CloseRequested += (s, e) => RaisePropertyChanged();
            modalPopupService.ShowModalPopup(this, viewModel);
        }
    }
}
