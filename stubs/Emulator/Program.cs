// Stand-in for the phone itself: starts an app's App, shows its frame on the start page and runs the commands read from stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using WindowsPhone.Host;

namespace Emulator
{
    static class Program
    {
        static int Main(string[] args)
        {
            string path = null, culture = "en-US";
            bool reset = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--culture" && i + 1 < args.Length) culture = args[++i];
                else if (args[i] == "--reset") reset = true;
                else path = args[i];
            }
            if (path == null || !File.Exists(path))
            {
                Console.Error.WriteLine("usage: Emulator APP.dll [--culture xx-XX] [--reset]");
                return 2;
            }
            var ci = new CultureInfo(culture);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
            var device = new Device(Console.In, Console.IsInputRedirected);
            PhoneHost.Device = device;
            if (reset) PhoneHost.ResetStore();

            Assembly asm = Assembly.LoadFrom(Path.GetFullPath(path));
            Type appType = asm.GetTypes().Where(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Name == "App" ? 0 : 1).FirstOrDefault();
            if (appType == null) { Console.Error.WriteLine("no Application class in " + path); return 2; }
            Dispatcher.Main.Attach();
            var phone = new Phone(device);
            Application app = (Application)Activator.CreateInstance(appType);
            app.Exit += (s, e) => phone.Ended = true;
            PropertyInfo rf = appType.GetProperty("RootFrame", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            var frame = (rf != null ? rf.GetValue(null) : null) as PhoneApplicationFrame ?? app.RootVisual as PhoneApplicationFrame;
            if (frame == null) { frame = new PhoneApplicationFrame(); app.RootVisual = frame; }
            phone.Frame = frame;
            frame.Navigate(new Uri("/" + StartPage(asm, path), UriKind.Relative));
            phone.Run();
            return 0;
        }

        // DefaultTask NavigationPage of Properties/WMAppManifest.xml, embedded or beside the project.
        static string StartPage(Assembly asm, string path)
        {
            string name = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("WMAppManifest.xml", StringComparison.OrdinalIgnoreCase));
            XDocument doc = null;
            if (name != null) using (Stream s = asm.GetManifestResourceStream(name)) doc = XDocument.Load(s);
            for (var dir = new FileInfo(path).Directory; doc == null && dir != null; dir = dir.Parent)
            {
                string f = Path.Combine(dir.FullName, "Properties", "WMAppManifest.xml");
                if (File.Exists(f)) doc = XDocument.Load(f);
            }
            XElement task = doc == null ? null : doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "DefaultTask");
            string page = task == null ? null : (string)task.Attribute("NavigationPage");
            return string.IsNullOrEmpty(page) ? "MainPage.xaml" : page.TrimStart('/');
        }
    }
}
