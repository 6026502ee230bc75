/*
 * Lets a nested scroll viewer pass the mouse wheel to an outer one once it can scroll no further
 * in that direction. Reflection sets the base ScrollViewer's non-public
 * HandlesMouseWheelScrolling, and nothing changes if that property is not found.
 */
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Common.Controls;

public class NestableScrollViewer : ScrollViewer
{
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        base.OnPreviewMouseWheel(e);

        bool handleMouseWheel = true;
        // A positive Delta scrolls up, so at offset 0 the wheel is left unhandled for the outer
        // viewer.
        if (e.Delta > 0)
        {
            handleMouseWheel = this.VerticalOffset > 0;
        }
        else
        {
            handleMouseWheel = this.VerticalOffset < this.ScrollableHeight;
        }

        SetHandlesMouseWheelScrolling(handleMouseWheel);
    }

    private void SetHandlesMouseWheelScrolling(bool handleEvent)
    {
        PropertyInfo info =
          typeof(ScrollViewer).GetProperty("HandlesMouseWheelScrolling", BindingFlags.Instance | BindingFlags.NonPublic);

        if (info != null)
        {
            info.SetValue(this, handleEvent);
        }
    }
}
