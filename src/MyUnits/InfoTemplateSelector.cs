/*
 * Picks the list template for each entry. A Country whose ItemType is "header" gets Header and one
 * whose ItemType is "item" gets Item. Any other object or ItemType falls back to the base
 * selector.
 */
using System.Windows;
using System.Windows.Controls;
using MyUnits.Info;

namespace MyUnits {
    public class InfoTemplateSelector : DataTemplateSelector {
        public DataTemplate Header { get; set; }
        public DataTemplate Item { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            Country country = item as Country;
            if (country != null) {
                if (country.ItemType == "header")
                    return Header;
                else if (country.ItemType == "item")
                    return Item;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
