// Stand-in for the phone's own buttons and gestures on the shell: start, hardware Back, app bar, context menus, looping selectors.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;

namespace WindowsPhone.Host
{
    // Navigation runs on the dispatcher's queue: pump it (Dispatcher.Main.ProcessQueue) after Start, Back and clicks.
    public static class PhoneUI
    {
        public static PhoneApplicationFrame Frame { get { return Application.Current != null ? Application.Current.RootVisual as PhoneApplicationFrame : null; } }
        public static PhoneApplicationPage Page { get { return Frame != null ? Frame.Content as PhoneApplicationPage : null; } }

        // The app's frame (RootVisual, else a PhoneApplicationFrame property of the app, else a new frame made the
        // RootVisual) navigates to the start page.
        public static PhoneApplicationFrame Start(Application app, Uri startPage)
        {
            var frame = app.RootVisual as PhoneApplicationFrame ?? app.GetType().GetProperties().Where(p => p.PropertyType == typeof(PhoneApplicationFrame))
                .Select(p => (PhoneApplicationFrame)p.GetValue(app)).FirstOrDefault(f => f != null);
            if (frame == null) app.RootVisual = frame = new PhoneApplicationFrame();
            frame.Navigate(startPage);
            return frame;
        }

        // The hardware Back key: the page's OnBackKeyPress, then GoBack unless cancelled; with an empty back stack the
        // app is left (Exit). False when the app was left.
        public static bool Back()
        {
            var e = new CancelEventArgs();
            if (Page != null) Page.BackKeyPress(e);
            if (e.Cancel) return true;
            if (Frame != null && Frame.CanGoBack) { Frame.GoBack(); return true; }
            Application.Current.Terminate();
            return false;
        }

        // Clicks the current page's app bar button (or else menu item) with that text (case ignored); false if none.
        public static bool ClickAppBar(string text)
        {
            var bar = Page != null ? Page.ApplicationBar : null;
            if (bar == null || !bar.IsVisible) return false;
            var item = bar.Buttons.Cast<object>().Concat(bar.IsMenuEnabled ? bar.MenuItems.Cast<object>() : new object[0]).OfType<ApplicationBarMenuItem>()
                .FirstOrDefault(b => b.IsEnabled && string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (item == null) return false;
            item.RaiseClick();
            return true;
        }

        // Opens the context menu of the element or of the first element under it that has one (null if none).
        public static ContextMenu OpenContextMenu(DependencyObject element)
        {
            var m = FindMenu(element);
            if (m != null) m.IsOpen = true;
            return m;
        }

        static ContextMenu FindMenu(DependencyObject e)
        {
            var m = ContextMenuService.GetContextMenu(e);
            for (int i = 0; m == null && i < VisualTreeHelper.GetChildrenCount(e); i++) m = FindMenu(VisualTreeHelper.GetChild(e, i));
            return m;
        }

        // Opens the element's context menu and clicks its MenuItem with that header; false if none.
        public static bool ClickMenuItem(DependencyObject element, string header)
        {
            var m = OpenContextMenu(element);
            var item = m == null ? null : m.Items.OfType<MenuItem>().FirstOrDefault(i => i.Header != null && i.Header.ToString() == header);
            if (item == null) return false;
            item.PerformClick();
            return true;
        }

        // Moves a looping selector's selection by steps items (negative: back).
        public static void Spin(LoopingSelector selector, int steps)
        {
            var ds = selector.DataSource;
            for (; steps != 0; steps -= Math.Sign(steps)) ds.SelectedItem = steps > 0 ? ds.GetNext(ds.SelectedItem) : ds.GetPrevious(ds.SelectedItem);
        }
    }
}
