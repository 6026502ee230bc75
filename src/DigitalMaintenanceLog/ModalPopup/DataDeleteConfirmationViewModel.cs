/*
 * Backs a two-button delete confirmation popup. Cancel and Ok commands are built on first read,
 * reused afterwards, and can always execute. Each closes the popup with its matching reason,
 * Cancel or Ok, so the caller can decide whether to delete. Nothing here deletes data itself.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.DigitalMaintenanceLog.ModalPopup
{
    internal class DataDeleteConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand cancelCommand;
        private DelegateCommand okCommand;

        public DelegateCommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(() => OnCancelClicked(), () => true);
                }
                return cancelCommand;
            }
        }

        public DelegateCommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(() => OnOkClicked(), () => true);
                }
                return okCommand;
            }
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest(CloseReasons.Cancel);
        }

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
