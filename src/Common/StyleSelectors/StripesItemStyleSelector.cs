/*
 * Gives item containers alternating styles: "evenRowStyle" for even indexes and "oddRowStyle" for
 * odd ones, looked up from the owning ItemsControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.StyleSelectors
{
    internal class StripesItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            ItemsControl? itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            int? index = itemsControl?.ItemContainerGenerator.IndexFromContainer(container);

            // A container that is not yet attached to an ItemsControl gets the base style.
            if (itemsControl == null || index == null) { return base.SelectStyle(item, container); }

            // Indexes count from zero, so the first row (index 0) is even and the second (index 1)
            // is odd.
            var isEven = (index % 2) == 0;

            // FindResource throws when a key is missing, so both row styles must exist in scope.
            if (isEven && (itemsControl.FindResource("evenRowStyle") is Style evenStyle))
            { return evenStyle; }
            else if (itemsControl.FindResource("oddRowStyle") is Style oddStyle)
            { return oddStyle; }

            return base.SelectStyle(item, container);
        }
    }
}
