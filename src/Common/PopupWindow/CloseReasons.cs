/*
 * Lists why a popup closed: cancel, discard, or confirmation with OK.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal enum CloseReasons
    {
        Cancel = 0,

        /// <summary>
        /// 破棄
        /// </summary>
        Ignore = 1,

        Ok = 2,
    }
}
