// Stand-in for the Windows Phone Toolkit's LongListSelector (7.1, flat lists only), ListPicker, ContextMenu/MenuItem and PerformanceProgressBar.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    // Items are ListBoxItem containers: a tap selects the item, then the Tap reaches the selector.
    public partial class LongListSelector : ListBox
    {
        public static readonly DependencyProperty IsFlatListProperty = DependencyProperty.Register("IsFlatList", typeof(bool), typeof(LongListSelector), null);
        public bool IsFlatList { get { return (bool)GetValue(IsFlatListProperty); } set { SetValue(IsFlatListProperty, value); } }
    }

    // Keeps a valid selection while it has items: the first item unless another is chosen.
    public partial class ListPicker : Selector
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
            else base.OnSelectionChanged(e);
        }
    }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), new PropertyMetadata((d, e) =>
        {
            var m = e.NewValue as ContextMenu;
            if (m != null) m.SetBinding(FrameworkElement.DataContextProperty, new Binding("DataContext") { Source = d });
        }));

        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }
        public static void SetContextMenu(DependencyObject element, ContextMenu value) { element.SetValue(ContextMenuProperty, value); }
    }

    // Its MenuItems take the DataContext of the element the menu hangs on.
    public partial class ContextMenu : ItemsControl
    {
        bool open;

        public bool IsOpen
        {
            get { return open; }
            // Unlike the Toolkit's ContextMenu, where IsOpen is a dependency property that shows
            // the menu in a popup, this IsOpen is a plain field: setting it true only applies the
            // template, and nothing is shown or hidden.
            set { open = value; if (value) ApplyTemplate(); }
        }
    }

    public partial class MenuItem : Control
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MenuItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public event RoutedEventHandler Click;

        protected override void OnTap(GestureEventArgs e) { PerformClick(); }

        internal void PerformClick()
        {
            for (var p = VisualParent; p != null; p = p.VisualParent)
                if (p is ContextMenu) { ((ContextMenu)p).IsOpen = false; break; }
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public partial class PerformanceProgressBar : Control
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(PerformanceProgressBar), null);
        /// <summary>
        /// This stub keeps IsIndeterminate as a stored value only; it has no template, so unlike
        /// the Toolkit's bar it draws and animates nothing.
        /// </summary>
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }
}
