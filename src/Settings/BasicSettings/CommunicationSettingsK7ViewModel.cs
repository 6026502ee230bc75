/*
 * Edits a K7 device's IP address and slave address on a settings page, runs a communication test,
 * and decides whether the page may move forward. Each setter first asks monitoringDeviceService
 * whether the change needs confirmation. If it does, the setter opens a popup and returns, and
 * OnConfirmationClosed later applies the value only on OK. Every applied change clears
 * CommunicationTestResult, which CanForward reads together with IsCommunicationSettingsCompleted.
 * The getters also recompute the duplicate-address flags and raise notifications, so reading a
 * value has side effects.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class CommunicationSettingsK7ViewModel : CommunicationSettingsBaseViewModel
    {
        private readonly IK7ddCommunicationService k7ddCommunicationService;

        private readonly K7dd k7dd;

        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Computed on every read, so setters raise its change notification after clearing the test
        /// result.
        /// </summary>
        public override bool CanForward => CanForwardPage();

        /// <summary>
        /// Both views return the same k7dd object, so a write through either interface reaches the
        /// one project item.
        /// </summary>
        private IMonitoringDevice MonitoringDevice => k7dd;

        private IModbusRtuSlave ModbusRtuSlave => k7dd;

        public string ModelType { get; set; }

        /// <summary>
        /// Written by both the SlaveAddress getter and CheckDuplicateIP, so whichever ran last
        /// decides its value.
        /// </summary>
        public bool IsEnabledDuplicateAddress { get; set; } = true;

        // For Device IP Address
        public byte[] IpAddressBytes
        {
            get
            {
                // Running the duplicate check on every read keeps the flags in step with other
                // devices whenever the view rebinds.
                CheckDuplicateIP();
                return MonitoringDevice.IpAddress.GetAddressBytes();
            }
            set
            {
                // IPAddress accepts only 4-byte or 16-byte arrays; any other length throws before
                // anything is stored.
                var ipAddress = new IPAddress(value);
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K7dd>
                    (MonitoringDevice, nameof(MonitoringDevice.IpAddress), ipAddress))
                {
                    ShowSettingsConfirmation(nameof(MonitoringDevice.IpAddress), ipAddress);
                    // The confirmation is open, so IsCheckShowPopupIPAddress is True; OK applies the value.
                    IsCheckShowPopupIPAddress = true;
                    CheckDuplicateIP();
                    return;
                }

                // The address is stored before ChangeIpAddress runs, because the slave-address
                // check there reads the device state.
                MonitoringDevice.IpAddress = ipAddress;
                ChangeIpAddress();
                RaisePropertyChanged(nameof(IpAddressBytes));
                // With the result cleared, CanForward depends only on
                // IsCommunicationSettingsCompleted until a new test passes.
                CommunicationTestResult = string.Empty;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        // For Device Slave Address
        public IEnumerable<int> SlaveAddresses =>
            //population to combobox
            machineAndMonitoringDevicesService.GetValidSlaveAddresses(ModbusRtuSlave);


        public int SlaveAddress
        {
            get
            {
                // If the SlaveAddress is set to 1, the IpAddress will not be duplicated (Excluded)
                if (SlaveAddresses.First() != 1)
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
                RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
                return ModbusRtuSlave.SlaveAddress.Value;
            }
            set
            {
                // 確認ダイアログ
                // When a confirmation is needed, its OK applies the value (OnConfirmationClosed).
                if (monitoringDeviceService.NeedCommunicationSettingsChangeConfirmation<K7dd>
                    (MonitoringDevice, nameof(ModbusRtuSlave.SlaveAddress), value))
                {
                    // Nothing is stored here; the value travels with the popup so that
                    // OnConfirmationClosed can apply it on OK.
                    ShowSettingsConfirmation(nameof(ModbusRtuSlave.SlaveAddress), value);
                    return;
                }

                ModbusRtuSlave.SlaveAddress.SetValue(value);
                RaisePropertyChanged(nameof(SlaveAddress));
                CommunicationTestResult = string.Empty;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        private string communicationTestResult = string.Empty;
        public string CommunicationTestResult
        {
            get => communicationTestResult;
            set
            {
                SetProperty(ref communicationTestResult, value);
            }
        }

        private DelegateCommand optionalCommandClickedCommand;
        public DelegateCommand OptionalCommandClickedCommand
        => optionalCommandClickedCommand ??=
            new DelegateCommand(
                () => OnOptionalCommandClicked(),
                () => monitoringDeviceService.CanOperate);

        public bool IsIpAddressTextBox { get; set; }
        public bool IsCheckShowPopupIPAddress { get; set; }

        internal CommunicationSettingsK7ViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();

            // Throws if the id is not in the project or its device is not a K7dd, so k7dd is never
            // null afterwards.
            k7dd = projectService.Project.MachineAndMonitoringDevices
                .GetItem(this.machineAndDeviceId)?
                .MonitoringDevice as K7dd ?? throw new ArgumentNullException();

            ModelType = EnumDisplayTypeConverter.GetEnumDescriptionAttributeValue(k7dd.Model);
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, MonitoringDevice);
        }

        public override void SetDefaultValues()
        {
            // The flag and the result are reset only when the defaults call reports true, but all
            // bindings are refreshed either way.
            if (this.k7dd.SetDefaultValuesToCommunicationSettings())
            {
                this.MonitoringDevice.IsCommunicationSettingsCompleted = false;
                this.CommunicationTestResult = string.Empty;
            }
            RaisePropertyChanged(null);

        }

        private bool CanForwardPage()
        {
            // && binds tighter than ||. Forwarding is allowed if the result starts with "OK" or
            // the settings were already completed. For example, "OK : ... Ver." passes, while
            // "NG", "Timeout" or an empty string pass only through the flag.
            return CommunicationTestResult.Length >= 2 && CommunicationTestResult.Substring(0, 2) == "OK" || MonitoringDevice.IsCommunicationSettingsCompleted;
        }

        // 重複チェック
        #region
        private void CheckDuplicateIP()
        {

            // Excludes this page's own item, so a device is never compared with itself.
            var all = projectService.Project
                .MachineAndMonitoringDevices.Items.Where(p => p.Id != this.machineAndDeviceId);
            // Assumes each ModelName has at least two characters; a shorter one makes Substring
            // throw.
            string deviceModeName = k7dd.ModelName.Substring(0, 2);

            //　他デバイスのIpAddressと重複している場合
            foreach (var other in all)
            {
                string otherDeviceModel = other.MonitoringDevice.ModelName.Substring(0, 2);
                var ip = new IPAddress(MonitoringDevice.IpAddress.GetAddressBytes());

                //K7間での重複は許可する
                if (!(deviceModeName.Contains("K7") && otherDeviceModel.Contains("K7")))
                {
                    if (other.MonitoringDevice.IpAddress.Equals(ip))
                    {
                        IsEnabledDuplicateAddress = false;
                        IsIpAddressTextBox = true;
                        break;
                    }
                    IsEnabledDuplicateAddress = true;
                    IsIpAddressTextBox = false;
                }
            }

            // 値の編集中に他タブへ遷移し、本画面のブランク有無のチェックをする際はTextBox表示に戻さない
            if (IsCheckShowPopupIPAddress)
            {
                IsIpAddressTextBox = false;
            }
            this.RaisePropertyChanged(nameof(IsEnabledDuplicateAddress));
            this.RaisePropertyChanged(nameof(IsIpAddressTextBox));
        }

        public override void UpdateIsIpAddressTextBox()
        {
            // Clearing the pending flag first lets the following check show the text box again.
            IsCheckShowPopupIPAddress = false;
            CheckDuplicateIP();
        }
        #endregion

        // 通信テスト
        #region
        public override async void OnCommunicationTestClicked()
        {
            // Clears the result so that a stale "OK" cannot keep CanForward true while the test
            // runs.
            CommunicationTestResult = string.Empty;

            // 通信テスト中ポップアップ
            var result = await communicationViewModel.ShowCommunicatingWith(
                async (Guid cancelId) =>
                await k7ddCommunicationService.CommunicationTest
                (MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, cancelId)
                );


            // モデル名、バージョンは取得できている必要がある
            RaisePropertyChanged(null);

            // 『キャンセル』か『タイムアウト』で終了した場合
            if (result.IsCanceled)
            {
                // Cancel is checked before timeout, so a result with both flags reads "Canceled".
                // Cancel and timeout leave IsCommunicationSettingsCompleted unchanged.
                CommunicationTestResult = "Canceled";
                return;
            }
            if (result.IsTimeout)
            {
                CommunicationTestResult = "Timeout";
                return;
            }
            // 通信不正値検知信号ONで終了した場合
            if(result.IsInvalidResponse)
            {
                CommunicationTestResult = "Invalid Response";
                // Unlike cancel and timeout, an invalid response also withdraws the completed
                // state, so CanForward becomes false.
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                return;
            }

            // 何かしらの要因で通信テスト出来なかったもの
            if (result.IsSucceeded
                && (!result.Option.ModelCode.HasValue
                || !result.Option.VersionMajor.HasValue
                || !result.Option.VersionMinor.HasValue))
            {
                CommunicationTestResult = "NG";
                MonitoringDevice.IsCommunicationSettingsCompleted = false;
                ShowCommunicationConfirmationNG(CommunicationConfirmContents.Completed);
                return;
            }

            // 通信テスト成功の場合
            if (result.Option.VersionMajor.HasValue && result.Option.VersionMinor.HasValue)
            {
                uint major = result.Option.VersionMajor.Value;
                uint minor = result.Option.VersionMinor.Value;

                k7dd.SetVersion(major, minor);
                CommunicationTestResult = "OK : " + EnumHelper.GetAttributeOfType<DescriptionAttribute>(k7dd.Model)?.Description + " Ver." + k7dd.Version;
            }

        }
        #endregion

        private void OnOptionalCommandClicked()
        {
            // K7DD ユニークコマンド
            var modalPopupContent = new ModbusOptionalCommandViewModel(
                modbusCommunicationService,
                MonitoringDevice,
                Models.K7DD
                );
            // The optional command may change device values, so every binding is refreshed when
            // its popup closes.
            modalPopupContent.CloseRequested += (s, e) => RaisePropertyChanged(null);

            modalPopupService.ShowModalPopup(this, modalPopupContent);
        }

        // 通信確認ダイアログ(通信が完了していない場合は正常値を保持できないため、NG確定画面のみとする)
        #region
        private void ShowCommunicationConfirmationNG(CommunicationConfirmContents confirmContent)
        {
            // Only the NG popup exists, because an incomplete exchange gives no valid values to
            // confirm.
            var modalPopupContent = new CommunicationNGViewModel(confirmContent);
            modalPopupService.ShowModalPopup(this, modalPopupContent);
        }
        #endregion

        // 入力欄の任意の値変更時に入力不備がある場合にNG確認ダイアログが表示された際の処理
        // 戻るボタンが押された場合の値戻し &  入力不備を許した場合の変更保持、再描画
        public override void OnConfirmationClosed(PopupWindowCloseEvnetArgs? args, string propertyName, object value)
        {
            // 各値の反映（通信テストは後で）
            if (args?.CloseReason is CloseReasons.Ok)
            {
                // Only an OK close applies the pending change. Any other close just redraws, so
                // the field shows the former value again.
                monitoringDeviceService.ModifyCommunicationSettings<K7dd>(MonitoringDevice, propertyName, value);
                CommunicationTestResult = string.Empty;
                // Runs for every confirmed property, including SlaveAddress, so the slave address
                // is checked again against the current valid list.
                ChangeIpAddress();
            }
            RaisePropertyChanged(null);
        }

        private void ChangeIpAddress()
        {
            //Generate validAddresses of SlaveAddresses
            if (!this.SlaveAddresses.Contains(SlaveAddress))
            {
                // An empty list yields 0. Because this assignment goes through the setter, it may
                // open a confirmation popup instead of storing the value.
                SlaveAddress = SlaveAddresses.FirstOrDefault();
            }

            // The valid list depends on the current device state, so the combobox is told to
            // reload it.
            RaisePropertyChanged(nameof(SlaveAddresses));
        }
    }
}
