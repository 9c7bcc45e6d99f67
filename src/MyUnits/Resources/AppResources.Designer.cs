using System.Resources;

namespace MyUnits
{
    /// <summary>
    /// The strings of Resources/AppResources.resx that the views bind to; App.rm reads the others by name.
    /// </summary>
    public class AppResources
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("MyUnits.Resources.AppResources", typeof(AppResources).Assembly);
                return resourceMan;
            }
        }

        public static string ID1 { get { return ResourceManager.GetString("ID1"); } }
        public static string ID5 { get { return ResourceManager.GetString("ID5"); } }
        public static string ID6 { get { return ResourceManager.GetString("ID6"); } }
        public static string ID7 { get { return ResourceManager.GetString("ID7"); } }
        public static string ID8 { get { return ResourceManager.GetString("ID8"); } }
        public static string ID9 { get { return ResourceManager.GetString("ID9"); } }
        public static string ID10 { get { return ResourceManager.GetString("ID10"); } }
        public static string ID11 { get { return ResourceManager.GetString("ID11"); } }
        public static string ID12 { get { return ResourceManager.GetString("ID12"); } }
        public static string ID13 { get { return ResourceManager.GetString("ID13"); } }
        public static string ID14 { get { return ResourceManager.GetString("ID14"); } }
        public static string ID15 { get { return ResourceManager.GetString("ID15"); } }
        public static string ID16 { get { return ResourceManager.GetString("ID16"); } }
        public static string ID17 { get { return ResourceManager.GetString("ID17"); } }
        public static string ID18 { get { return ResourceManager.GetString("ID18"); } }
        public static string ID19 { get { return ResourceManager.GetString("ID19"); } }
        public static string ID20 { get { return ResourceManager.GetString("ID20"); } }
        public static string ID21 { get { return ResourceManager.GetString("ID21"); } }
        public static string ID22 { get { return ResourceManager.GetString("ID22"); } }
        public static string ID23 { get { return ResourceManager.GetString("ID23"); } }
        public static string ID24 { get { return ResourceManager.GetString("ID24"); } }
        public static string ID25 { get { return ResourceManager.GetString("ID25"); } }
        public static string ID26 { get { return ResourceManager.GetString("ID26"); } }
        public static string ID27 { get { return ResourceManager.GetString("ID27"); } }
        public static string ID28 { get { return ResourceManager.GetString("ID28"); } }
        public static string ID29 { get { return ResourceManager.GetString("ID29"); } }
        public static string ID30 { get { return ResourceManager.GetString("ID30"); } }
        public static string ID31 { get { return ResourceManager.GetString("ID31"); } }
        public static string ID32 { get { return ResourceManager.GetString("ID32"); } }
        public static string ID33 { get { return ResourceManager.GetString("ID33"); } }
        public static string ID34 { get { return ResourceManager.GetString("ID34"); } }
        public static string ID35 { get { return ResourceManager.GetString("ID35"); } }
        public static string ID36 { get { return ResourceManager.GetString("ID36"); } }
        public static string ID37 { get { return ResourceManager.GetString("ID37"); } }
        public static string ID38 { get { return ResourceManager.GetString("ID38"); } }
        public static string ID39 { get { return ResourceManager.GetString("ID39"); } }
        public static string ID40 { get { return ResourceManager.GetString("ID40"); } }
        public static string ID41 { get { return ResourceManager.GetString("ID41"); } }
        public static string ID42 { get { return ResourceManager.GetString("ID42"); } }
        public static string ID43 { get { return ResourceManager.GetString("ID43"); } }
        public static string ID44 { get { return ResourceManager.GetString("ID44"); } }
        public static string ID45 { get { return ResourceManager.GetString("ID45"); } }
        public static string ID46 { get { return ResourceManager.GetString("ID46"); } }
        public static string ID48 { get { return ResourceManager.GetString("ID48"); } }
        public static string ID49 { get { return ResourceManager.GetString("ID49"); } }
        public static string ID50 { get { return ResourceManager.GetString("ID50"); } }
        public static string ID51 { get { return ResourceManager.GetString("ID51"); } }
        public static string ID66 { get { return ResourceManager.GetString("ID66"); } }
        public static string ID67 { get { return ResourceManager.GetString("ID67"); } }
        public static string ID68 { get { return ResourceManager.GetString("ID68"); } }
        public static string ID84 { get { return ResourceManager.GetString("ID84"); } }
        public static string ID85 { get { return ResourceManager.GetString("ID85"); } }
        public static string ID86 { get { return ResourceManager.GetString("ID86"); } }
        public static string ID87 { get { return ResourceManager.GetString("ID87"); } }
        public static string ID100 { get { return ResourceManager.GetString("ID100"); } }
    }
}
