/*
 * A named group of pack items; the constructor creates an empty item collection so items can be
 * added at once.
 */
using System.Collections.ObjectModel;

namespace MyUnits.Pack
{
    public class PackCategory
    {
        public string Name { get; set; }
        public ObservableCollection<PackItem> PackItems { get; set; }

        public PackCategory()
        {
            PackItems = new ObservableCollection<PackItem>();
        }
    }
}
