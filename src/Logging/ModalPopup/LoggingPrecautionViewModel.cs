/*
 * View model for the logging precaution popup. OkCommand, created lazily and always enabled, is
 * its only action and closes the popup with CloseReasons.Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// ロギング注意喚起画面用ViewModel。
    /// </summary>
    internal class LoggingPrecautionViewModel : PopupViewModelBase
    {
        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // The canExecute delegate always returns true, so the OK button is never disabled
                // by this command.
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
