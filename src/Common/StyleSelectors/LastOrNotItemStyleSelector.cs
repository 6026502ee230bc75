/*
 * Picks a style for each item container: "lastItemStyle" for the final item and "notLastItemStyle"
 * for every other item, both looked up from the owning ItemsControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Common.StyleSelectors
{
    internal class LastOrNotItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            ItemsControl? itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            int? index = itemsControl?.ItemContainerGenerator.IndexFromContainer(container);

            // A container that is not yet attached to an ItemsControl gets the base style.
            if (itemsControl == null || index == null) { return base.SelectStyle(item, container); }

            // Example: with three items, index 2 is last and indexes 0 and 1 are not.
            var isLastItem = (index + 1) == itemsControl.Items.Count;

            // FindResource throws when the key is not found anywhere in scope, so both style keys
            // must be defined.
            if (isLastItem && (itemsControl.FindResource("lastItemStyle") is Style lastStyle))
            { return lastStyle; }
            // The last item also ends up here when "lastItemStyle" is not a Style.
            if (itemsControl.FindResource("notLastItemStyle") is Style notLastStyle)
            { return notLastStyle; }

            return base.SelectStyle(item, container);
        }
    }
}
