/*
 * A named group of packing templates; its template collection is created empty in the constructor.
 */
using System.Collections.ObjectModel;

namespace MyUnits.PackTemplate
{
    public class PackTemplateCategory
    {
        public string Name { get; set; }
        public ObservableCollection<PackTemplateItem> PackTemplateItems { get; set; }

        public PackTemplateCategory()
        {
            PackTemplateItems = new ObservableCollection<PackTemplateItem>();
        }
    }
}
