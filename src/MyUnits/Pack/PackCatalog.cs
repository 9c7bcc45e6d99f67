/*
 * Catalog of pack categories. The parameterless constructor fills it with three sample categories
 * (clothing, electronics, documents), each holding sample items that point back to their category,
 * while passing true gives an empty collection. PackTemplateItem creates the default catalog this
 * way before saving it to storage.
 */
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using MyUnits.Utils;

namespace MyUnits.Pack
{
    public class PackCatalog
    {
        public ObservableCollection<PackCategory> PackCategories
        {
            get;
            set;
        }

        public PackCatalog(): this(false)
        { }

        public PackCatalog(bool loadEmpty)
        {
            PackCategories = new ObservableCollection<PackCategory>();
            // With loadEmpty true the collection exists but stays empty, so callers can still add
            // to it.
            if (loadEmpty) return;

            PackCategory cat1 = new PackCategory()
            {
                Name = "Clothing",
            };
            cat1.PackItems.Add(new PackItem("Beanie", cat1));
            cat1.PackItems.Add(new PackItem("Belts", cat1));
            cat1.PackItems.Add(new PackItem("Blouses", cat1));
            cat1.PackItems.Add(new PackItem("Boxers", cat1));

            PackCategory cat2 = new PackCategory()
            {
                Name = "Electronics",
            };
            cat2.PackItems.Add(new PackItem("Batteries", cat2));
            cat2.PackItems.Add(new PackItem("Camera", cat2));

            PackCategory cat3 = new PackCategory()
            {
                Name = "Documents",
            };
            cat3.PackItems.Add(new PackItem("Guide books", cat3));
            cat3.PackItems.Add(new PackItem("Hotel Reservations", cat3));

            PackCategories.Add(cat1);
            PackCategories.Add(cat2);
            PackCategories.Add(cat3);
        }
    }
}
