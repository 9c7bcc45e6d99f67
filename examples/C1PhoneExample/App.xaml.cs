/*
 * Creates the application's one navigation frame at start-up but makes it the root visual only
 * once the frame's first navigation has completed.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace C1PhoneExample
{
    public partial class App : Application
    {
        public static PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            // Unhooking makes the root visual assignment run once, so later navigations leave it
            // alone.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
