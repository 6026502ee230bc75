/*
 * Backs the tutorial popup with one always-enabled OK command that raises a close request with
 * reason Ok. StartupViewModel listens for that request to finish startup.
 */
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;

namespace DDTool.UI.Startup.ModalPopup
{
    internal class TutorialViewModel : PopupViewModelBase
    {
        #region OkCommand
        public DelegateCommand OkCommand
        {
            get
            {
                okCommand ??= new(
                    () => OnOkClicked(),
                    () => true);
                return okCommand;
            }
        }
        private DelegateCommand? okCommand;

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
        #endregion

    }
}
