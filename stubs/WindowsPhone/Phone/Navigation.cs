// Stand-in for Silverlight navigation on the phone (System.Windows.Navigation, Page) and Microsoft.Phone.Controls' PhoneApplicationFrame and PhoneApplicationPage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Only New and Back exist here; Silverlight's NavigationMode also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode { New, Back }

    public sealed class JournalEntry
    {
        internal Page Page;
        public Uri Source { get; internal set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
    }
}

namespace System.Windows.Controls
{
    public partial class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        /// <summary>
        /// There is no OnNavigatingFrom or Navigating event here, so no navigation can be cancelled
        /// before it happens; Silverlight's Page has OnNavigatingFrom with a cancellable argument.
        /// </summary>
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }
}

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Only Portrait exists in both enums here; on the phone SupportedPageOrientation also has
    /// Landscape and PortraitOrLandscape, and PageOrientation has the landscape values.
    /// </summary>
    public enum SupportedPageOrientation { Portrait = 1 }

    public enum PageOrientation { Portrait = 1 }

    public partial class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void BackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    // The frame shows one page as its Content. Navigate and GoBack run on the dispatcher's queue, as on the phone.
    public partial class PhoneApplicationFrame : ContentControl
    {
        static readonly Dictionary<Assembly, Dictionary<string, Type>> pageTypes = new Dictionary<Assembly, Dictionary<string, Type>>();
        readonly List<JournalEntry> journal = new List<JournalEntry>();  // newest first
        NavigationService service;

        public event NavigatedEventHandler Navigated;

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return journal.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return journal.ToList(); } }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, null));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("The back stack is empty.");
            Dispatcher.BeginInvoke(() => { if (CanGoBack) Go(journal[0].Source, journal[0]); });
        }

        public JournalEntry RemoveBackEntry()
        {
            if (!CanGoBack) return null;
            var e = journal[0];
            journal.RemoveAt(0);
            return e;
        }

        void Go(Uri uri, JournalEntry back)
        {
            var mode = back != null ? NavigationMode.Back : NavigationMode.New;
            Page page;
            if (back != null) { page = back.Page; journal.Remove(back); }
            else page = NewPage(uri);
            var old = Content as Page;
            if (old != null && back == null) journal.Insert(0, new JournalEntry { Source = CurrentSource, Page = old });
            page.NavigationService = service ?? (service = new NavigationService(this));
            CurrentSource = uri;
            System.Windows.Input.FocusManager.SetFocus(null);   // the focused element leaves the screen with its page
            Content = page;
            var e = new NavigationEventArgs(page, uri, mode);
            if (old != null) old.NavigatedFrom(e);
            if (Navigated != null) Navigated(this, e);
            page.NavigatedTo(e);
        }

        // The page whose .xaml has the uri's app path ("/Pages/X.xaml" or "/Assembly;component/Pages/X.xaml"); the query
        // string goes to its NavigationContext.
        static Page NewPage(Uri uri)
        {
            string s = uri.OriginalString, query = "";
            int q = s.IndexOf('?');
            if (q >= 0) { query = s.Substring(q + 1); s = s.Substring(0, q); }
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (c >= 0) s = s.Substring(c + 11);
            Type t;
            if (!PageTypes(Application.Current.GetType().Assembly).TryGetValue(s.TrimStart('/'), out t))
                throw new InvalidOperationException("No XAML was found at the location '" + uri.OriginalString + "'.");
            Page page;
            try { page = (Page)Activator.CreateInstance(t); }
            catch (TargetInvocationException ex) { ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
            var dict = new Dictionary<string, string>();
            foreach (var p in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = p.IndexOf('=');
                dict[Uri.UnescapeDataString(eq < 0 ? p : p.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(p.Substring(eq + 1));
            }
            page.NavigationContext = new NavigationContext(dict);
            return page;
        }

        // App path -> page type, from the x:Class of each .xaml embedded in the app assembly.
        static Dictionary<string, Type> PageTypes(Assembly asm)
        {
            lock (pageTypes)
            {
                Dictionary<string, Type> map;
                if (pageTypes.TryGetValue(asm, out map)) return map;
                map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    using (var r = XmlReader.Create(asm.GetManifestResourceStream(name)))
                    {
                        r.MoveToContent();
                        var cls = r.GetAttribute("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
                        var t = cls != null ? asm.GetType(cls) : null;
                        if (t != null && typeof(Page).IsAssignableFrom(t)) map[name.Replace('\\', '/')] = t;
                    }
                return pageTypes[asm] = map;
            }
        }
    }
}
