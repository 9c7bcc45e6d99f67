/*
 * Returns the owning GroupedListBox's Header template for group rows and its Item template for
 * item rows, and falls back to the base selector for any other object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MyUnits
{
    public class GroupedListItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var groupedItem = item as GroupedListBox.GroupedListItem;

            if (groupedItem == null) return base.SelectTemplate(item, container);

            if (groupedItem.IsGroup) return groupedItem.owner.Header;

            return groupedItem.owner.Item;
        }
    }
}
