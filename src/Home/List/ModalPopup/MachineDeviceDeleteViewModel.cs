/*
 * Backs a confirmation popup for deleting one machine-and-monitoring-device entry, identified by
 * the id passed to the constructor. OK deletes the entry through the service and then closes the
 * popup. Cancel just closes it.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;

namespace DDTool.UI.Home.List.ModalPopup
{
    internal class MachineDeviceDeleteViewModel : PopupViewModelBase
    {
        private readonly IMachineAndMonitoringDevicesService machineAndDevicesService;
        private readonly Guid machineAndDeviceId;

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => this.cancelCommand ??= new DelegateCommand(() => this.OnCancelClicked(), () => true);

        private DelegateCommand okCommand;
        /// <summary>
        /// OK can run only while the service's CanDeleteItem returns true. That check takes no id,
        /// so whether deletion is allowed depends on the service's own state.
        /// </summary>
        public DelegateCommand OkCommand => this.okCommand ??= new DelegateCommand(() => this.OnOkClicked(), () => this.machineAndDevicesService.CanDeleteItem());

        internal MachineDeviceDeleteViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.machineAndDevicesService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>()!;
            this.machineAndDeviceId = machineAndDeviceId;
        }

        private void OnCancelClicked()
        {
            this.RaiseCloseRequest();
        }

        private void OnOkClicked()
        {
            // The entry is deleted before the close request is raised.
            this.machineAndDevicesService.DeleteItem(this.machineAndDeviceId);
            this.RaiseCloseRequest();
        }
    }
}
