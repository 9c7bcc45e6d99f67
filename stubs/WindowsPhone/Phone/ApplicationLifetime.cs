// Stand-in for Silverlight's Application lifetime on the phone: the root visual shown on the screen, Exit and Terminate.
using System;
using WindowsPhone.Host;

namespace System.Windows
{
    public partial class Application
    {
        static UIElement shown;
        UIElement rootVisual;
        bool exited;

        public event EventHandler Exit;

        // Setting it shows the element on the phone's screen in place of the root shown before (of any app).
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                if (shown == value) return;
                if (shown != null) Screen.Hide(shown);
                shown = value;
                if (value != null) Screen.Show(value);
            }
        }

        // Ends the app: Exit is raised once; the device watches it and ends the run.
        public void Terminate()
        {
            if (exited) return;
            exited = true;
            if (Exit != null) Exit(this, EventArgs.Empty);
        }
    }
}
