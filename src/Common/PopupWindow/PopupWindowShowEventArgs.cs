/*
 * Immutable arguments that carry the popup view model given to ShowModalPopup on to
 * PopupWindowShowRequested subscribers.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal class PopupWindowShowEventArgs
    {
        internal PopupViewModelBase PopupWindowViewModel { get; }

        internal PopupWindowShowEventArgs(PopupViewModelBase popupViewModel)
        {
            PopupWindowViewModel = popupViewModel;
        }
    }
}
