/*
 * Base for popup view models that lets a popup ask to be closed by raising CloseRequested, either
 * with a reason or with no arguments.
 */
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Common.PopupWindow
{
    internal class PopupViewModelBase : PropertyChangeNotifier
    {
        internal event PopupWindowCloseRequestedEventHandler? CloseRequested;

        internal void RaiseCloseRequest(CloseReasons closeReason)
        {
            CloseRequested?.Invoke(this, new PopupWindowCloseEvnetArgs(closeReason));
        }

        internal void RaiseCloseRequest()
        {
            // Sends null arguments, so subscribers must handle a close request that has no reason.
            CloseRequested?.Invoke(this, null);
        }
    }
}
