/*
 * Packing template entry. Every constructor chains to the parameterless one, which writes a
 * default PackCatalog to packlist.xml in isolated storage when that file is missing and loads it
 * back into CurrentPackCatalog.
 */
using System.IO.IsolatedStorage;

namespace MyUnits.PackTemplate
{
    public class PackTemplateItem
    {
        public string Name { get; set; }
        public string Note { get; set; }

        public MyUnits.Pack.PackCatalog CurrentPackCatalog { get; set; }

        public PackTemplateCategory Parent { get; set; }

        public bool IsChecked { get; set; }

        public PackTemplateItem()
        {
            IsChecked = false;


            // If the file already exists, CurrentPackCatalog stays null. The first item created
            // writes the file, and items created later find it and skip the load.
            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoFile.FileExists("packlist.xml"))
                {
                    var catalog = new Pack.PackCatalog(false);
                    App.ViewInfo.saveDataToXML(catalog, "packlist.xml");
                    CurrentPackCatalog = (Pack.PackCatalog)App.ViewInfo.loadDataFromXML("packlist.xml");
                }
            }
            
        }

        public PackTemplateItem(string name)
            : this()
        {
            this.Name = name;
        }


        public PackTemplateItem(string name, PackTemplateCategory cat): this(name)
        {
            
            this.Parent = cat;
        }




    }
}
