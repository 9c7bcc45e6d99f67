/*
 * Catalog of packing templates. Unless loadEmpty is true, it builds three categories, two named
 * from resource strings ID73 and ID74 and one fixed as "Template", each holding one template item.
 * Each of those items runs the PackTemplateItem constructor's storage check when it is created.
 */
using System.Collections.ObjectModel;
using System.Text;
using System.IO.IsolatedStorage;

namespace MyUnits.PackTemplate
{
    public class PackTemplateCatalog
    {
        public ObservableCollection<PackTemplateCategory> PackTemplateCategories
        {
            get;
            set;
        }

        public PackTemplateCatalog(): this(false)
        { }

        public PackTemplateCatalog(bool loadEmpty)
        {
            PackTemplateCategories = new ObservableCollection<PackTemplateCategory>();
            // With loadEmpty true the collection is left empty and no template item is created, so
            // the storage check is skipped.
            if (loadEmpty) return;

            PackTemplateCategory cat1 = new PackTemplateCategory()
            {
                Name = App.rm.GetString("ID73"),
            };
            cat1.PackTemplateItems.Add(new PackTemplateItem("Trip to USA", cat1));


            PackTemplateCategory cat2 = new PackTemplateCategory()
            {
                Name = App.rm.GetString("ID74"),
            };
            cat2.PackTemplateItems.Add(new PackTemplateItem("Greece Ireland", cat2));

            PackTemplateCategory cat3 = new PackTemplateCategory()
            {
                Name = "Template",
            };
            cat3.PackTemplateItems.Add(new PackTemplateItem("OneDay Business Trip", cat3));

            PackTemplateCategories.Add(cat1);
            PackTemplateCategories.Add(cat2);
            PackTemplateCategories.Add(cat3);


        }
    }
}
