/*
 * Backs the communication settings page for a K7TM monitoring device, linking its IP and Modbus
 * slave address to the view. An edit either applies at once or waits on a confirmation popup,
 * which OnConfirmationClosed applies on Ok. Every applied edit clears the test result, so
 * CanForward then depends on the completed flag. Reading IpAddressBytes or SlaveAddress
 * recalculates IsEnabledDuplicateAddress, which both getters share. The test outcome text is kept
 * only in this view model, so a reopened page starts with an empty result.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;
using System.Collections.Generic;
using DDTool.Domain.Communication;
using System.Linq;
using System.Net;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Common;

namespace DDTool.UI.Settings.BasicSettings
{
    class CommunicationSettingsK7TMViewModel : CommunicationSettingsBaseViewModel
    {
        private readonly IK7tmCommunicationService communicationService;
        private readonly K7tm device;
        private readonly CommunicationViewModel communicationViewModel;
        private readonly OpenCommunicationSettingsViewModel openCommunicationSettingsViewModel;
        private DelegateCommand optionalCommandClickedCommand;

        /// <summary>
        /// CanForwardPage decides whether the page may advance.
        /// </summary>
        public override bool CanForward => CanForwardPage();
        /// <summary>
        /// Both properties wrap the same K7tm object.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => device;
        private IModbusRtuSlave ModbusRtuSlave => device;
        public string ModelType { get; set; }
        /// <summary>
        /// These flags mark the settings popup and an IP confirmation popup as open. While either
        /// is set, CheckDuplicateIP forces IsIpAddressTextBox to false.
        /// </summary>
        public bool IsCheckShowPopup { get; set; }
        public bool IsCheckShowPopupIPAddress { get; set; }

        public byte[] IpAddressBytes
        {
            get
            {
                // Each read reruns the duplicate check as a side effect, so the IP box highlight
                // follows what the view last read.
                CheckDuplicateIP();
                return MonitoringDevice.IpAddress.GetAddressBytes();
            }
            set
            {
                var ip = new IPAddress(value);
                // When confirmation is required, OnConfirmationClosed applies the IP on Ok.
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(MonitoringDevice, nameof(MonitoringDevice.IpAddress), ip))
                {
                    ShowSettingsConfirmation(nameof(MonitoringDevice.IpAddress), ip);
                    // The flag stays set until UpdateIsIpAddressTextBox clears it, and this keeps
                    // the box unhighlighted while the popup is open.
                    IsCheckShowPopupIPAddress = true;
                    CheckDuplicateIP();
                    return;
                }

                MonitoringDevice.IpAddress = ip;
                // The valid slave addresses can change with the IP, so the address is revalidated
                // before the view is notified.
                ChangeIpAddress();
                RaisePropertyChanged(nameof(IpAddressBytes));
                // A stale test no longer counts toward CanForward.
                CommunicationTestResult = string.Empty;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Recomputed from the device on every read.
        /// </summary>
        public IEnumerable<int> SlaveAddresses => machineAndMonitoringDevicesService.GetValidSlaveAddresses(ModbusRtuSlave);
        private string communicationTestResult = string.Empty;

        public bool IsEnabledDuplicateAddress { get; set; } = true;

        public int SlaveAddress
        {
            get
            {
                // First() throws on an empty list. The flag is turned off only when 1 is not the
                // first valid address and the device still holds 1.
                if (machineAndMonitoringDevicesService.GetValidSlaveAddresses(ModbusRtuSlave).First() != 1)
                {
                    if (ModbusRtuSlave.SlaveAddress.Value == 1)
                    {
                        IsEnabledDuplicateAddress = false;
                    }
                    else
                    {
                        IsEnabledDuplicateAddress = true;
                    }
                }
                else
                {
                    IsEnabledDuplicateAddress = true;
                }

                // The getter raises the notification itself, so binding to SlaveAddress also
                // updates the shared flag.
                RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
                return ModbusRtuSlave.SlaveAddress.Value;
            }
            set
            {
                // When confirmation is required, OnConfirmationClosed applies the value on Ok.
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(MonitoringDevice, nameof(ModbusRtuSlave.SlaveAddress), value))
                {
                    ShowSettingsConfirmation(nameof(ModbusRtuSlave.SlaveAddress), value);
                    return;
                }
                ModbusRtuSlave.SlaveAddress.SetValue(value);
                RaisePropertyChanged(nameof(ModbusRtuSlave.SlaveAddress));
                CommunicationTestResult = string.Empty;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public string CommunicationTestResult
        {
            get => communicationTestResult;
            set => SetProperty(ref communicationTestResult, value);
        }
        public DelegateCommand OptionalCommandClickedCommand
        {
            get
            {
                // Built lazily on first access. Its can-execute check follows
                // monitoringDeviceService.CanOperate.
                return optionalCommandClickedCommand ??= new DelegateCommand(() => { OnOptionalCommandClicked(); }, () => monitoringDeviceService.CanOperate);
            }
        }

        internal CommunicationSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            communicationService = serviceContainer.GetItem<Domain.Communication.IK7tmCommunicationService>();
            // A missing id or a device that is not a K7tm yields null here, and the ?? turns that
            // into ArgumentNullException.
            var device = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7tm
                ?? throw new ArgumentNullException();
            this.device = device;

            ModelType = device.Model.GetEnumDescriptionAttributeValue();
            communicationViewModel = new(serviceContainer, MonitoringDevice);
            // Closing this popup clears the popup flags and reruns the duplicate check through
            // UpdateIsIpAddressTextBox.
            openCommunicationSettingsViewModel = new OpenCommunicationSettingsViewModel(Domain.MonitoringDevice.Models.Temperature);
            openCommunicationSettingsViewModel.CloseRequested += delegate (object s, PopupWindowCloseEvnetArgs e)
            {
                UpdateIsIpAddressTextBox();
            };

            // IsCheckShowPopup is set before the popup opens, so duplicate highlighting stays off
            // until the popup closes.
            if (!MonitoringDevice.IsCommunicationSettingsCompleted)
            {
                IsCheckShowPopup = true;
                modalPopupService.ShowModalPopup(this, openCommunicationSettingsViewModel);
            }
        }

        /// <summary>
        /// &amp;&amp; binds before ||. For example, "OK : &lt;description&gt; Ver.&lt;version&gt;"
        /// passes, while "NG" passes only if the settings are already marked completed.
        /// </summary>
        private bool CanForwardPage() => CommunicationTestResult.Length >= 2 && CommunicationTestResult[..2] == "OK" || MonitoringDevice.IsCommunicationSettingsCompleted;
        public override void SetDefaultValues()
        {

            // The result is cleared and the completed flag dropped only when this call reports
            // true. The bindings are refreshed in every case.
            if (device.SetDefaultValuesToCommunicationSettings())
            {
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                CommunicationTestResult = string.Empty;
            }
            RaisePropertyChanged();
        }

        public bool IsIpAddressTextBox { get; set; }

        private void CheckDuplicateIP()
        {
            var others = projectService.Project.MachineAndMonitoringDevices.Items.Where(p => p.Id != this.machineAndDeviceId);
            // Model names shorter than two characters make this range throw, and the same is true
            // for each other device below.
            var modelPrefix = this.device.ModelName[..2];

            foreach (var machineAndMonitoringDevice in others)
            {
                var otherModelPrefix = machineAndMonitoringDevice.MonitoringDevice.ModelName[..2];
                var ipAddress = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());

                // Devices whose prefixes both contain "K7" are skipped, so they may share an
                // address.
                if (modelPrefix.Contains("K7") && otherModelPrefix.Contains("K7"))
                {
                    continue;
                }

                // A match sets the flags and ends the loop, and a non-match resets them. With no
                // eligible other device, the flags keep whatever values they had before.
                if (machineAndMonitoringDevice.MonitoringDevice.IpAddress.Equals(ipAddress))
                {
                    IsEnabledDuplicateAddress = false;
                    IsIpAddressTextBox = true;
                    break;
                }
                IsEnabledDuplicateAddress = true;
                IsIpAddressTextBox = false;
            }

            // An open popup overrides any duplicate found, so the IP box is not highlighted.
            if (IsCheckShowPopup || IsCheckShowPopupIPAddress)
            {
                IsIpAddressTextBox = false;
            }

            RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }

        public override void UpdateIsIpAddressTextBox()
        {
            IsCheckShowPopup = false;
            IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }
        public override async void OnCommunicationTestClicked()
        {
            // Clearing the text first keeps an old OK from enabling CanForward during the test.
            CommunicationTestResult = string.Empty;
            // The test receives a cancel id from ShowCommunicatingWith, and the slave address is
            // narrowed to a byte for the call.
            var result = await communicationViewModel
                .ShowCommunicatingWith(async cancelId =>
                    await communicationService.CommunicationTest(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, cancelId));
            RaisePropertyChanged();

            // The branches are checked in order, and the text stays empty if none matches. Only
            // Invalid Response and NG clear the completed flag.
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
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
            }
            else if (result.IsSucceeded && (result.Option.ModelCode is null || result.Option.VersionMajor is null || result.Option.VersionMinor is null))
            {
                CommunicationTestResult = "NG";
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
            }
            else if (result.Option.VersionMajor is uint major && result.Option.VersionMinor is uint minor)
            {
                // The version is stored on the device first, then shown in the OK text that
                // CanForwardPage checks.
                device.SetVersion(major, minor);
                CommunicationTestResult = "OK : " + EnumHelper.GetAttributeOfType<System.ComponentModel.DescriptionAttribute>(device.Model)?.Description + " Ver." + device.Version;
            }
        }
        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            var confirmationViewModel = new CommunicationNGViewModel(confirmContent);
            modalPopupService.ShowModalPopup(this, confirmationViewModel);
        }
        private void OnOptionalCommandClicked()
        {
            // On close, this popup triggers a nameless change notification that refreshes the
            // view.
            var viewModel = new ModbusOptionalCommandViewModel(modbusCommunicationService, MonitoringDevice, Domain.MonitoringDevice.Models.Temperature);
            viewModel.CloseRequested += delegate (object s, PopupWindowCloseEvnetArgs e)
            {
                RaisePropertyChanged();
            };
            modalPopupService.ShowModalPopup(this, viewModel);
        }

        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // Applied only when the popup closes with Ok; every binding is re-read in either
                // case. A new IP can make the current slave address invalid.
                monitoringDeviceService.ModifyCommunicationSettings(MonitoringDevice, propertyName, value);
                CommunicationTestResult = string.Empty;
                ChangeIpAddress();
            }

            RaisePropertyChanged();
        }
        private void ChangeIpAddress()
        {
            // For example, if the valid addresses are 2, 3, 4 and the device holds 1, the setter
            // receives 2 and may ask for confirmation. An empty list would give 0.
            if (SlaveAddresses.Contains(SlaveAddress) == false)
            {
                SlaveAddress = SlaveAddresses.FirstOrDefault();
            }
            RaisePropertyChanged(nameof(SlaveAddresses));
        }
    }
}
