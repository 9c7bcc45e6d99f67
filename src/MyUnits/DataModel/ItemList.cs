/*
 * A named checklist within a category. It holds its items, an optional note and a display header.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace MyUnits.DataModel
{
    public class ItemList
    {
        public ItemList() 
        {
            // Starts non-null so refreshListHeaders can count the items of a new list.
            items = new List<Item>();
        }
        public string name { get; set; }
        public string nameFormatted { get; set; }
        public string category { get; set; }
        public string note { get; set; }
        public List<Item> items { get; set; }
        
    }
}
