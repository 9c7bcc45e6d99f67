// Stand-in for Microsoft.Phone.Controls' Pivot and PivotItem: only the selected item is visible, the others are collapsed.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }

    public partial class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    // Selects the first item when it is loaded with none selected; LoadedPivotItem follows each shown selection.
    public partial class Pivot : Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);
        bool loaded;

        public Pivot()
        {
            ItemsPanel = new ItemsPanelTemplate { Factory = p => new Grid() };
            Loaded += (s, e) =>
            {
                loaded = true;
                if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
                else RaiseLoadedItem();
            };
            Unloaded += (s, e) => loaded = false;
        }

        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        /// <summary>
        /// Only LoadedPivotItem is raised here; the phone's Pivot also raises LoadingPivotItem,
        /// UnloadingPivotItem and UnloadedPivotItem.
        /// </summary>
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowSelected();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            ShowSelected();
            base.OnSelectionChanged(e);
            RaiseLoadedItem();
        }

        void ShowSelected()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var u = Items[i] as UIElement;
                if (u != null) u.Visibility = i == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void RaiseLoadedItem()
        {
            var item = SelectedItem as PivotItem;
            if (loaded && item != null && LoadedPivotItem != null) LoadedPivotItem(this, new PivotItemEventArgs(item));
        }
    }
}
