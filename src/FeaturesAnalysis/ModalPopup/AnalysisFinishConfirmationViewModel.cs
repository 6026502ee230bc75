/*
 * Popup view model with a single OK action. Executing OkCommand asks the hosting popup to close
 * with the Ok reason.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    internal class AnalysisFinishConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand = null;


        public DelegateCommand OkCommand
        {
            get
            {
                // Created on first read and reused afterwards; it can always execute.
                if (this.okCommand == null)
                {
                    this.okCommand = new DelegateCommand(() => { this.OnOkClicked(); }, () => { return true; });
                }
                return this.okCommand;
            }
        }

        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
