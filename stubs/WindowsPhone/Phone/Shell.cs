// Stand-in for Microsoft.Phone.Shell's application bar and system tray: plain objects the device reads and clicks.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
    }

    [ContentProperty("Buttons")]
    public partial class ApplicationBar : IApplicationBar
    {
        /// <summary>
        /// These lists accept any count, unlike the phone's ApplicationBar, which allows at most
        /// four icon buttons.
        /// </summary>
        readonly ArrayList buttons = new ArrayList(), menuItems = new ArrayList();

        public ApplicationBar() { IsVisible = true; IsMenuEnabled = true; }

        public IList Buttons { get { return buttons; } }
        public IList MenuItems { get { return menuItems; } }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
    }

    public partial class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }

        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public partial class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public partial class SystemTray : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
    }
}
