/*
 * Immutable arguments that carry the reason passed to RaiseCloseRequest(CloseReasons) on to
 * CloseRequested subscribers.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal class PopupWindowCloseEvnetArgs
    {
        internal CloseReasons CloseReason { get; }

        internal PopupWindowCloseEvnetArgs(CloseReasons closeReason)
        {
            CloseReason = closeReason;
        }
    }
}
