/*
 * Turns a ShowModalPopup call into a PopupWindowShowRequested event, with the parent as the sender
 * and the view model wrapped in the event arguments; with no subscriber, nothing happens.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal class ModalPopupService : IModalPopupService
    {
        public event PopupWindowShowRequestedEventHandler? PopupWindowShowRequested;

        /// <summary>
        /// An explicit interface implementation, callable only through IModalPopupService.
        /// </summary>
        void IModalPopupService.ShowModalPopup(object parent, PopupViewModelBase viewModel)
        {
            PopupWindowShowRequested?.Invoke(parent, new PopupWindowShowEventArgs(viewModel));
        }
    }
}
