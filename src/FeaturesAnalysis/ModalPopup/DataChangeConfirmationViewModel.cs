/*
 * Popup view model offering OK and Cancel. Each command asks the hosting popup to close and passes
 * Ok or Cancel as the reason, so the caller can tell which one was chosen.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    internal class DataChangeConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand cancelCommand = null;
        private DelegateCommand okCommand = null;


        public DelegateCommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    // Both commands are created on first read, reused afterwards and can always
                    // execute.
                    this.cancelCommand = new DelegateCommand(() => { this.OnCancelClicked(); }, () => { return true; });
                }
                return this.cancelCommand;
            }
        }
        public DelegateCommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new DelegateCommand(() => { this.OnOkClicked(); }, () => { return true; });
                }
                return this.okCommand;
            }
        }


        private void OnCancelClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Cancel);
        }

        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
