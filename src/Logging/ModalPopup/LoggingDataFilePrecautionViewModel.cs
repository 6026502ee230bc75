/*
 * Precaution popup view model with a single OK action. The command is created lazily, can always
 * run, and closes the popup with CloseReasons.Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging.ModalPopup
{
    internal class LoggingDataFilePrecautionViewModel : PopupViewModelBase
    {
        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // The first get stores the command in okCommand; later gets reuse it.
                return okCommand ??= new DelegateCommand(
                    () =>
                    {
                        this.OnOkClicked();
                    },
                    () =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// OKボタンの押下イベント
        /// </summary>
        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
