/*
 * Base view model for a communication settings page. The constructor pulls five services from the
 * shared container and keeps the device id, and derived pages fill in the virtual read, write,
 * default, test and confirmation hooks. The connection-test command runs
 * OnCommunicationTestClicked and is enabled only while the monitoring device service reports
 * CanOperate. ShowSettingsConfirmation opens a modal confirmation and, on close, passes the result
 * to OnConfirmationClosed and, for the IP address properties, also to UpdateIsIpAddressTextBox.
 * The navigation hooks here do nothing, and PreExecuteOnProgress always lets the page move on.
 */
using System.Net;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.MonitoringDevices;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    internal abstract class CommunicationSettingsBaseViewModel : Infrastructure.Utilities.PropertyChangeNotifier, ISettingsPageViewModel
    {
        //共通して使うフィールド
        public readonly Domain.Communication.IModbusCommunicationService modbusCommunicationService;
        public readonly IModalPopupService modalPopupService;
        public readonly Application.Project.IProjectService projectService;
        public readonly IMachineAndMonitoringDevicesService machineAndMonitoringDevicesService;
        public readonly IMonitoringDeviceService monitoringDeviceService;
        /// <summary>
        /// Id of the machine-and-device pair this page edits, as given by the caller; the base
        /// class only stores it.
        /// </summary>
        public readonly Guid machineAndDeviceId;

        private Common.Binding.DelegateCommand? communicationTestClickedCommand;

        public abstract bool CanForward { get; }

        public byte[] IpAddressBytes { get; set; }
        public byte[] AddressBytes { get; set; }
        public IPAddress IpAddress { get; set; }

        //ping接続テスト
        public Common.Binding.DelegateCommand CommunicationTestClickedCommand
        {
            get
            {
                // Built on first read and reused afterwards, so the view always binds to one
                // command instance; its enabled state comes from CanOperate whenever the predicate
                // is evaluated.
                this.communicationTestClickedCommand ??= new Common.Binding.DelegateCommand(
                                            () => { this.OnCommunicationTestClicked(); },
                                            () => this.monitoringDeviceService.CanOperate);
                return this.communicationTestClickedCommand;
            }
        }

        protected CommunicationSettingsBaseViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.modbusCommunicationService = serviceContainer.GetItem<Domain.Communication.IModbusCommunicationService>();
            this.modalPopupService = serviceContainer.GetItem<Common.PopupWindow.IModalPopupService>();
            this.projectService = serviceContainer.GetItem<Application.Project.IProjectService>();
            this.machineAndMonitoringDevicesService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();

            this.machineAndDeviceId = machineAndDeviceId;
        }

        public void OnReadClicked()
        {
        }

        public virtual void OnWriteClicked()
        {
        }

        public virtual void SetDefaultValues()
        {
        }

        //ping接続テスト
        public virtual void OnCommunicationTestClicked()
        {
        }

        //確認ポップアップ
        public void ShowSettingsConfirmation(string propertyName, object value)
        {
            var viewModel = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Communication);

            // Subscribed first, so the derived page's OnConfirmationClosed gets the close
            // arguments before the text-box refresh below runs; propertyName and value are
            // captured so the handler knows which change was confirmed.
            viewModel.CloseRequested += (s, e) =>
            {
                this.OnConfirmationClosed(e, propertyName, value);
            };

            // Only IpAddress and AddressBytes changes add a second handler that refreshes the
            // address text box after the popup closes; other properties get only the confirmation
            // callback.
            if (propertyName == nameof(this.IpAddress) || propertyName == nameof(this.AddressBytes))
            {
                viewModel.CloseRequested += (s, e) =>
                {
                    this.UpdateIsIpAddressTextBox();
                };
            }

            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        public virtual void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
        }

        public virtual void UpdateIsIpAddressTextBox()
        {
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        public Task<bool> PreExecuteOnProgress()
        {
            // SettingsContentViewModel awaits this before moving forward, and here the task always
            // yields true, so the move goes ahead.
            return Task.Run(() => true);
        }

        public void PostExecuteOnProgress()
        {
        }
    }
}
