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
        public static string ID5 { get { return ResourceManager.GetString("ID5", Culture); } }
        public static string ID6 { get { return ResourceManager.GetString("ID6", Culture); } }
        public static string ID7 { get { return ResourceManager.GetString("ID7", Culture); } }
        public static string ID8 { get { return ResourceManager.GetString("ID8", Culture); } }
        public static string ID9 { get { return ResourceManager.GetString("ID9", Culture); } }
        public static string ID10 { get { return ResourceManager.GetString("ID10", Culture); } }
        public static string ID11 { get { return ResourceManager.GetString("ID11", Culture); } }
        public static string ID12 { get { return ResourceManager.GetString("ID12", Culture); } }
        public static string ID13 { get { return ResourceManager.GetString("ID13", Culture); } }
        public static string ID14 { get { return ResourceManager.GetString("ID14", Culture); } }
        public static string ID15 { get { return ResourceManager.GetString("ID15", Culture); } }
        public static string ID16 { get { return ResourceManager.GetString("ID16", Culture); } }
        public static string ID17 { get { return ResourceManager.GetString("ID17", Culture); } }
        public static string ID18 { get { return ResourceManager.GetString("ID18", Culture); } }
        public static string ID19 { get { return ResourceManager.GetString("ID19", Culture); } }
        public static string ID20 { get { return ResourceManager.GetString("ID20", Culture); } }
        public static string ID21 { get { return ResourceManager.GetString("ID21", Culture); } }
        public static string ID22 { get { return ResourceManager.GetString("ID22", Culture); } }
        public static string ID23 { get { return ResourceManager.GetString("ID23", Culture); } }
        public static string ID24 { get { return ResourceManager.GetString("ID24", Culture); } }
        public static string ID25 { get { return ResourceManager.GetString("ID25", Culture); } }
        public static string ID26 { get { return ResourceManager.GetString("ID26", Culture); } }
        public static string ID27 { get { return ResourceManager.GetString("ID27", Culture); } }
        public static string ID28 { get { return ResourceManager.GetString("ID28", Culture); } }
        public static string ID29 { get { return ResourceManager.GetString("ID29", Culture); } }
        public static string ID30 { get { return ResourceManager.GetString("ID30", Culture); } }
        public static string ID31 { get { return ResourceManager.GetString("ID31", Culture); } }
        public static string ID32 { get { return ResourceManager.GetString("ID32", Culture); } }
        public static string ID33 { get { return ResourceManager.GetString("ID33", Culture); } }
        public static string ID34 { get { return ResourceManager.GetString("ID34", Culture); } }
        public static string ID35 { get { return ResourceManager.GetString("ID35", Culture); } }
        public static string ID36 { get { return ResourceManager.GetString("ID36", Culture); } }
        public static string ID37 { get { return ResourceManager.GetString("ID37", Culture); } }
        public static string ID38 { get { return ResourceManager.GetString("ID38", Culture); } }
        public static string ID39 { get { return ResourceManager.GetString("ID39", Culture); } }
        public static string ID40 { get { return ResourceManager.GetString("ID40", Culture); } }
        public static string ID41 { get { return ResourceManager.GetString("ID41", Culture); } }
        public static string ID42 { get { return ResourceManager.GetString("ID42", Culture); } }
        public static string ID43 { get { return ResourceManager.GetString("ID43", Culture); } }
        public static string ID44 { get { return ResourceManager.GetString("ID44", Culture); } }
        public static string ID45 { get { return ResourceManager.GetString("ID45", Culture); } }
        public static string ID46 { get { return ResourceManager.GetString("ID46", Culture); } }
        public static string ID47 { get { return ResourceManager.GetString("ID47", Culture); } }
        public static string ID48 { get { return ResourceManager.GetString("ID48", Culture); } }
        public static string ID49 { get { return ResourceManager.GetString("ID49", Culture); } }
        public static string ID50 { get { return ResourceManager.GetString("ID50", Culture); } }
        public static string ID51 { get { return ResourceManager.GetString("ID51", Culture); } }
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
        public static string ID68 { get { return ResourceManager.GetString("ID68", Culture); } }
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
        public static string ID84 { get { return ResourceManager.GetString("ID84", Culture); } }
        public static string ID85 { get { return ResourceManager.GetString("ID85", Culture); } }
        public static string ID86 { get { return ResourceManager.GetString("ID86", Culture); } }
        public static string ID87 { get { return ResourceManager.GetString("ID87", Culture); } }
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
