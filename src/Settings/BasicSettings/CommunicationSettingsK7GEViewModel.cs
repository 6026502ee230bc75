/*
 * Backs the communication settings page for a K7GE monitoring device. The constructor finds the
 * device in the project by id, opens the settings popup when setup is unfinished and restores the
 * last stored test result. IP and slave address edits either apply at once or wait on a
 * confirmation popup, and OnConfirmationClosed applies them on Ok. Every applied edit clears the
 * test result, so CanForward falls back to the completed flag until a new test passes. Both the IP
 * getter and the slave address getter rewrite IsEnabledDuplicateAddress, so that flag reflects
 * whichever of them ran last.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DDTool.UI.Settings.BasicSettings
{
    class CommunicationSettingsK7GEViewModel : CommunicationSettingsBaseViewModel
    {

        private readonly IK7geCommunicationService k7geCommunicationService;
        private readonly K7ge k7ge;
        private readonly CommunicationViewModel communicationViewModel;
        private readonly OpenCommunicationSettingsViewModel openCommunicationSettingsViewModel;
        private DelegateCommand optionalCommandClickedCommand;

        /// <summary>
        /// Both properties return the same K7ge object, seen through its monitoring-device and
        /// Modbus-slave interfaces.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => k7ge;
        private IModbusRtuSlave ModbusRtuSlave => k7ge;

        public string ModelType { get; set; }

        public byte[] IpAddressBytes
        {
            get
            {
                // The duplicate check runs on every read, so each time the view reads the IP it
                // also refreshes IsEnabledDuplicateAddress and IsIpAddressTextBox.
                CheckDuplicateIP();
                return MonitoringDevice.IpAddress.GetAddressBytes();
            }
            set
            {
                var ip = new IPAddress(value);
                // When confirmation is needed, the value is applied only by OnConfirmationClosed
                // on Ok.
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation(MonitoringDevice, nameof(MonitoringDevice.IpAddress), ip))
                {
                    ShowSettingsConfirmation(nameof(MonitoringDevice.IpAddress), ip);
                    // Marks an IP confirmation popup as open, so CheckDuplicateIP keeps the IP box
                    // unhighlighted until UpdateIsIpAddressTextBox clears this flag.
                    IsCheckShowPopupIPAddress = true;
                    CheckDuplicateIP();
                    return;
                }

                MonitoringDevice.IpAddress = ip;
                // A new IP can change which slave addresses are valid, so the current address is
                // checked and replaced if needed before the view is notified.
                ChangeIpAddress();
                RaisePropertyChanged(nameof(IpAddressBytes));
                // An applied change makes the last test stale, and CanForward then stays false
                // unless the settings are already marked completed.
                CommunicationTestResult = string.Empty;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Queried again on each read, so the list follows the device's current settings.
        /// </summary>
        public IEnumerable<int> SlaveAddresses => machineAndMonitoringDevicesService.GetValidSlaveAddresses(ModbusRtuSlave);
        private string communicationTestResult = string.Empty;

        public bool IsEnabledDuplicateAddress { get; set; } = true;

        public int SlaveAddress
        {
            get
            {
                // First() throws if the valid list is empty. When the first valid address is not 1
                // but the device still holds 1, the flag is turned off; in every other case it is
                // turned on.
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

                // Reading SlaveAddress raises this notification itself, and it shares the flag
                // with CheckDuplicateIP.
                RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
                return ModbusRtuSlave.SlaveAddress.Value;     
            }
            set
            {
                // When confirmation is needed, the value is applied only by OnConfirmationClosed
                // on Ok.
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
                // Created on first read and reused afterwards; it can run only while
                // monitoringDeviceService.CanOperate is true.
                return optionalCommandClickedCommand ??= new DelegateCommand(() => { OnOptionalCommandClicked(); }, () => monitoringDeviceService.CanOperate);
            }
        }
        /// <summary>
        /// IsCheckShowPopup marks the settings popup opened at construction, and
        /// IsCheckShowPopupIPAddress marks an IP confirmation popup. While either one is set,
        /// CheckDuplicateIP forces IsIpAddressTextBox to false.
        /// </summary>
        public bool IsIpAddressTextBox { get; set; }
        public bool IsCheckShowPopup { get; set; }
        public bool IsCheckShowPopupIPAddress { get; set; }

        internal CommunicationSettingsK7GEViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            // Both ?. and as yield null when the id is not in the project or the device is not a
            // K7ge, and the ?? then throws ArgumentNullException.
            var k7ge = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7ge
                ?? throw new ArgumentNullException();
            this.k7ge = k7ge;
            ModelType = k7ge.Model.GetEnumDescriptionAttributeValue();
            communicationViewModel = new(serviceContainer, MonitoringDevice);
            // When this popup closes, its handler clears both popup flags and runs the
            // duplicate-IP check again.
            openCommunicationSettingsViewModel = new OpenCommunicationSettingsViewModel(Domain.MonitoringDevice.Models.Condition);

            openCommunicationSettingsViewModel.CloseRequested += delegate (object s, PopupWindowCloseEvnetArgs e)
            {
                UpdateIsIpAddressTextBox();
            };
            k7geCommunicationService = serviceContainer.GetItem<Domain.Communication.IK7geCommunicationService>();
            // Unfinished settings open the popup immediately. IsCheckShowPopup is set first, so
            // duplicate highlighting stays off while the popup is open.
            if (!MonitoringDevice.IsCommunicationSettingsCompleted)
            {
                IsCheckShowPopup = true;
                modalPopupService.ShowModalPopup(this, openCommunicationSettingsViewModel);
            }

            // Restores the text that an earlier test stored on the device, so a reopened page
            // whose last test passed can still go forward.
            if (k7ge.CommunicationTestResult != string.Empty)
            {
                CommunicationTestResult = k7ge.CommunicationTestResult;
            }
        }
        public override void UpdateIsIpAddressTextBox()
        {
            IsCheckShowPopup = false;
            IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }
        public override void SetDefaultValues()
        {
            // The device is marked unfinished and the result cleared only when this call returns
            // true. The nameless notification afterwards refreshes the bindings in both cases.
            if (k7ge.SetDefaultValuesToCommunicationSettings())
            {
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                CommunicationTestResult = string.Empty;
            }
            RaisePropertyChanged();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The property is true when the text starts with "OK",
        /// as in "OK : &lt;description&gt; Ver.&lt;version&gt;", or when the settings are
        /// completed; a text of "NG" or "Timeout" alone gives false.
        /// </summary>
        public override bool CanForward => CommunicationTestResult.Length >= 2 && CommunicationTestResult[..2] == "OK" || MonitoringDevice.IsCommunicationSettingsCompleted;

        public override async void OnCommunicationTestClicked()
        {
            // Clearing the text first keeps CanForward from using an old OK while the test runs.
            CommunicationTestResult = string.Empty;
            // ShowCommunicatingWith passes a cancel id into the test. The slave address is
            // narrowed to a byte for the call.
            var result = await communicationViewModel
                .ShowCommunicatingWith(async cancelId =>
                    await k7geCommunicationService.CommunicationTest(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, cancelId));
            RaisePropertyChanged();

            // The outcomes are checked in this order. Each one also writes its text to the device,
            // which is where the constructor restores it from. If no branch matches, the text
            // stays empty.
            if (result.IsCanceled)
            {
                CommunicationTestResult = "Canceled";
                k7ge.CommunicationTestResult = CommunicationTestResult;
            }
            else if (result.IsTimeout)
            {
                CommunicationTestResult = "Timeout";
                k7ge.CommunicationTestResult = CommunicationTestResult;
            }
            else if (result.IsInvalidResponse)
            {
                CommunicationTestResult = "Invalid Response";
                k7ge.CommunicationTestResult = CommunicationTestResult;
                // Clearing the completed flag means only a later OK can enable CanForward.
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
            }
            else if (result.IsSucceeded && (result.Option.ModelCode is null || result.Option.VersionMajor is null || result.Option.VersionMinor is null))
            {
                CommunicationTestResult = "NG";
                k7ge.CommunicationTestResult = CommunicationTestResult;
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
            }
            else if (result.Option.VersionMajor is uint major && result.Option.VersionMinor is uint minor)
            {
                k7ge.SetVersion(major, minor);
                CommunicationTestResult = "OK : " + EnumHelper.GetAttributeOfType<System.ComponentModel.DescriptionAttribute>(k7ge.Model)?.Description + " Ver." + k7ge.Version;
                k7ge.CommunicationTestResult = CommunicationTestResult;
            }
        }

        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            var confirmationViewModel = new CommunicationNGViewModel(confirmContent);
            modalPopupService.ShowModalPopup(this, confirmationViewModel);
        }

        private void OnOptionalCommandClicked()
        {
            var viewModel = new ModbusOptionalCommandViewModel(modbusCommunicationService, MonitoringDevice, Domain.MonitoringDevice.Models.Condition);
            viewModel.CloseRequested += delegate (object s, PopupWindowCloseEvnetArgs e)
            {
                RaisePropertyChanged();
            };
            modalPopupService.ShowModalPopup(this, viewModel);
        }

        private void CheckDuplicateIP()
        {
            var others = projectService.Project.MachineAndMonitoringDevices.Items.Where(p => p.Id != this.machineAndDeviceId);
            // ModelName needs at least two characters, or the range throws; the same holds for
            // each other device below.
            var modelPrefix = this.k7ge.ModelName[..2];

            foreach (var machineAndMonitoringDevice in others)
            {
                var otherModelPrefix = machineAndMonitoringDevice.MonitoringDevice.ModelName[..2];
                var ipAddress = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());

                // A pair in which both model prefixes contain "K7" is skipped, so such devices may
                // share an IP.
                if (modelPrefix.Contains("K7") && otherModelPrefix.Contains("K7"))
                {
                    continue;
                }

                // A match sets the duplicate flags and stops the loop, while a non-match resets
                // them. If there is no other device, or only K7 ones, the flags keep their
                // previous values.
                if (machineAndMonitoringDevice.MonitoringDevice.IpAddress.Equals(ipAddress))
                {
                    IsEnabledDuplicateAddress = false;
                    IsIpAddressTextBox = true;
                    break;
                }
                IsEnabledDuplicateAddress = true;
                IsIpAddressTextBox = false;
            }

            // While a settings popup or an IP confirmation popup is open, the IP box is never
            // shown as duplicate.
            if (IsCheckShowPopup || IsCheckShowPopupIPAddress)
            {
                IsIpAddressTextBox = false;
            }
            RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }

        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // The change is applied only on Ok. Both outcomes raise change notifications so
                // the view reads the model again. A new IP can change which slave addresses are
                // valid, so the current one may have to be replaced.
                monitoringDeviceService.ModifyCommunicationSettings(MonitoringDevice, propertyName, value);
                CommunicationTestResult = string.Empty;
                ChangeIpAddress();
            }
            RaisePropertyChanged();
        }
        private void ChangeIpAddress()
        {
            // For example, if the valid list is 2, 3, 4 and the device holds 1, SlaveAddress is
            // set to 2. This goes through the setter, which may itself ask for confirmation. An
            // empty list would give 0 through FirstOrDefault.
            if(SlaveAddresses.Contains(SlaveAddress) == false)
            {
                SlaveAddress = SlaveAddresses.FirstOrDefault();
            }
            RaisePropertyChanged(nameof(SlaveAddresses));
        }
    }
}
