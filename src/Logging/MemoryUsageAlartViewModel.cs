/*
 * Popup view model whose only action is OK. OkCommand is built on first access and can always run,
 * and running it asks the popup base to close with CloseReasons.Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// メモリ情報アラート表示用ViewModel
    /// </summary>
    internal class MemoryUsageAlartViewModel : PopupViewModelBase
    {
        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // ??= creates the command once and returns the same instance on every later get.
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
