/*
 * View model for a notice popup. It exposes the message text in Msg, and its only command closes
 * the popup with CloseReasons.Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// 基準値調整通知
    /// </summary>
    internal class NotifyReferenceResistanceSettingsViewModel : PopupViewModelBase
    {
        #region プロパティ
        private string msg = string.Empty;
        public string Msg
        {
            get => msg;
            set
            {
                SetProperty(ref msg, value);
                RaisePropertyChanged(nameof(Msg));
            }
        }
        #endregion

        #region コマンド
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand
        {
            // Always executable, so the OK button is never disabled.
            get => okCommand ?? (okCommand = new DelegateCommand(() => OnOkClicked(), () => true));
        }
        #endregion

        #region コンストラクタ
        public NotifyReferenceResistanceSettingsViewModel() : base()
        {
        }
        #endregion

        #region イベント
        private void OnOkClicked()
        {
           RaiseCloseRequest(CloseReasons.Ok);
        }
        #endregion
    }
}
