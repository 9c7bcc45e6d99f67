using System.Globalization;
using System.Resources;

namespace MyUnits
{
    /// <summary>
    /// Strongly typed access to Resources/AppResources.resx, the strings that App.rm also reads by name.
    /// </summary>
    public class AppResources
    {
        private static ResourceManager resourceMan;

        public AppResources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("MyUnits.Resources.AppResources", typeof(AppResources).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string ID1 { get { return ResourceManager.GetString("ID1", Culture); } }
        public static string ID2 { get { return ResourceManager.GetString("ID2", Culture); } }
        public static string ID3 { get { return ResourceManager.GetString("ID3", Culture); } }
        public static string ID4 { get { return ResourceManager.GetString("ID4", Culture); } }
        public static string ID47 { get { return ResourceManager.GetString("ID47", Culture); } }
        public static string ID52 { get { return ResourceManager.GetString("ID52", Culture); } }
        public static string ID53 { get { return ResourceManager.GetString("ID53", Culture); } }
        public static string ID54 { get { return ResourceManager.GetString("ID54", Culture); } }
        public static string ID55 { get { return ResourceManager.GetString("ID55", Culture); } }
        public static string ID56 { get { return ResourceManager.GetString("ID56", Culture); } }
        public static string ID57 { get { return ResourceManager.GetString("ID57", Culture); } }
        public static string ID58 { get { return ResourceManager.GetString("ID58", Culture); } }
        public static string ID59 { get { return ResourceManager.GetString("ID59", Culture); } }
        public static string ID60 { get { return ResourceManager.GetString("ID60", Culture); } }
        public static string ID61 { get { return ResourceManager.GetString("ID61", Culture); } }
        public static string ID62 { get { return ResourceManager.GetString("ID62", Culture); } }
        public static string ID63 { get { return ResourceManager.GetString("ID63", Culture); } }
        public static string ID64 { get { return ResourceManager.GetString("ID64", Culture); } }
        public static string ID65 { get { return ResourceManager.GetString("ID65", Culture); } }
        public static string ID66 { get { return ResourceManager.GetString("ID66", Culture); } }
        public static string ID67 { get { return ResourceManager.GetString("ID67", Culture); } }
        public static string ID71 { get { return ResourceManager.GetString("ID71", Culture); } }
        public static string ID72 { get { return ResourceManager.GetString("ID72", Culture); } }
        public static string ID73 { get { return ResourceManager.GetString("ID73", Culture); } }
        public static string ID74 { get { return ResourceManager.GetString("ID74", Culture); } }
        public static string ID75 { get { return ResourceManager.GetString("ID75", Culture); } }
        public static string ID76 { get { return ResourceManager.GetString("ID76", Culture); } }
        public static string ID77 { get { return ResourceManager.GetString("ID77", Culture); } }
        public static string ID78 { get { return ResourceManager.GetString("ID78", Culture); } }
        public static string ID79 { get { return ResourceManager.GetString("ID79", Culture); } }
        public static string ID80 { get { return ResourceManager.GetString("ID80", Culture); } }
        public static string ID81 { get { return ResourceManager.GetString("ID81", Culture); } }
        public static string ID82 { get { return ResourceManager.GetString("ID82", Culture); } }
        public static string ID83 { get { return ResourceManager.GetString("ID83", Culture); } }
        public static string ID100 { get { return ResourceManager.GetString("ID100", Culture); } }
        public static string ID101 { get { return ResourceManager.GetString("ID101", Culture); } }
        public static string ID102 { get { return ResourceManager.GetString("ID102", Culture); } }
        public static string ID103 { get { return ResourceManager.GetString("ID103", Culture); } }
        public static string ID104 { get { return ResourceManager.GetString("ID104", Culture); } }
        public static string ID105 { get { return ResourceManager.GetString("ID105", Culture); } }
        public static string ID106 { get { return ResourceManager.GetString("ID106", Culture); } }
        public static string ID107 { get { return ResourceManager.GetString("ID107", Culture); } }
    }
}
