/*
 * Popup view model that shows a device status's error text and closes with the Ok reason when its
 * single command runs.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class DeviceStatusErrorViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;
        /// <summary>
        /// Created on first access and always executable.
        /// </summary>
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => OnOkClicked(), () => true);
        public string ErrorText { get; } = string.Empty;

        internal DeviceStatusErrorViewModel(IDeviceStatus deviceStatus)
        {
            // The text is read once here and does not follow later status changes.
            ErrorText = deviceStatus.GetErrorText();
        }

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
