/*
 * Declares the handler signatures for popup close and show requests, each with its own event-args
 * type.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal delegate void PopupWindowCloseRequestedEventHandler(object sender, PopupWindowCloseEvnetArgs e);

    internal delegate void PopupWindowShowRequestedEventHandler(object sender, PopupWindowShowEventArgs e);
}
