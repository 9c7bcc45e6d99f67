using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using MyUnits.Info;

namespace MyUnits
{
    public partial class App : Application
    {
        public static ResourceManager rm = AppResources.ResourceManager;
        public static MainViewModel ViewModel = new MainViewModel();
        public static InfoCountry ViewInfo = new InfoCountry();
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Asked of the store's licence on every read, so a purchase counts at once.
        /// </summary>
        public static bool IsTrial
        {
            get { return new LicenseInformation().IsTrial(); }
        }

        public static void Quit()
        {
            Application.Current.Terminate();
        }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // MainPage drops the pivots not marked visible, and the stores load from
            // AppName + "component/...", so both are set before the first page is built.
            GlobalVars.AppName = "/MyUnits;";
            for (int i = 0; i < GlobalVars.visiblePivot.Length; i++)
                GlobalVars.visiblePivot[i] = true;
            StorageHelper.loadAll();
            // A run may point the Places look-ups at this machine (the web services stand-in).
            LocationManager.Utils.RestHelper.PLACES_URL = System.Environment.GetEnvironmentVariable("PLACES_URL") ?? LocationManager.Utils.RestHelper.PLACES_URL;
        }

        // The frame becomes the root visual once the start page is in it.
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
