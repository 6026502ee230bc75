/*
 * Contract for opening a popup modally for a popup view model, with each request announced through
 * an event that a view can handle.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal interface IModalPopupService
    {
        /// <summary>
        /// Viewを要求する際に発火する
        /// </summary>
        event PopupWindowShowRequestedEventHandler PopupWindowShowRequested;

        /// <summary>
        /// ダイアログを開く処理
        /// </summary>
        void ShowModalPopup(object parent, PopupViewModelBase viewModel);
    }
}
