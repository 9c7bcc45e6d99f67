// Stand-in for Silverlight's ItemsControl, ItemsPresenter, Selector, ListBox and ListBoxItem: items, containers, selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    public sealed class ItemCollection : ObservableCollection<object>
    {
        internal bool ReadOnly;
        void Check() { if (ReadOnly) throw new InvalidOperationException("Operation not supported while ItemsSource is in use."); }
        protected override void InsertItem(int index, object item) { Check(); base.InsertItem(index, item); }
        protected override void RemoveItem(int index) { Check(); base.RemoveItem(index); }
        protected override void SetItem(int index, object item) { Check(); base.SetItem(index, item); }
        protected override void ClearItems() { Check(); base.ClearItems(); }
        internal void Fill(IEnumerable source)
        {
            Items.Clear();
            if (source != null) foreach (var o in source) Items.Add(o);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Only the container-to-index lookup is offered here, while Silverlight's
    /// ItemContainerGenerator also has ContainerFromIndex, ContainerFromItem and ItemFromContainer.
    /// </summary>
    public sealed class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }
        public int IndexFromContainer(DependencyObject container) { return owner.Containers.IndexOf(container); }
    }

    [ContentProperty("Items")]
    public partial class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata((d, e) => ((ItemsControl)d).SourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata((d, e) => ((ItemsControl)d).Regenerate()));
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), new PropertyMetadata((d, e) => ((ItemsControl)d).NewPanel()));

        readonly ItemCollection items = new ItemCollection();
        internal readonly List<DependencyObject> Containers = new List<DependencyObject>();
        internal ItemsPresenter Presenter;
        internal Panel Host;
        ItemContainerGenerator generator;

        public ItemsControl() { items.CollectionChanged += (s, e) => { OnItemsChanged(e); Regenerate(); }; }

        public ItemCollection Items { get { return items; } }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); } set { SetValue(ItemsPanelProperty, value); } }
        public ItemContainerGenerator ItemContainerGenerator { get { return generator ?? (generator = new ItemContainerGenerator(this)); } }

        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            var e = container as UIElement;
            var p = e != null ? e.VisualParent as Panel : null;
            var ic = p != null && p.VisualParent is ItemsPresenter ? ((ItemsPresenter)p.VisualParent).Owner : null;
            return ic != null && ic.Containers.Contains(container) ? ic : null;
        }

        void SourceChanged(IEnumerable old, IEnumerable now)
        {
            var o = old as INotifyCollectionChanged; if (o != null) o.CollectionChanged -= SourceCollectionChanged;
            var n = now as INotifyCollectionChanged; if (n != null) n.CollectionChanged += SourceCollectionChanged;
            items.ReadOnly = false;
            if (now == null) items.Clear(); else items.Fill(now);
            items.ReadOnly = now != null;
        }

        void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { items.ReadOnly = false; items.Fill(ItemsSource); items.ReadOnly = true; }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenter(); }
        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var cc = element as ContentControl;
            var cp = element as ContentPresenter;
            if (element == item) return;
            if (cc != null) { cc.ContentTemplate = ItemTemplate; cc.Content = item; }
            else if (cp != null) { cp.ContentTemplate = ItemTemplate; cp.Content = item; }
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var cc = element as ContentControl;
            if (cc != null && element != item) cc.Content = null;
            var cp = element as ContentPresenter;
            if (cp != null && element != item) cp.Content = null;
        }

        internal override UIElement DefaultTemplate() { return new ItemsPresenter { TemplatedParent = this }; }

        internal override void OnTemplateInstantiated()
        {
            foreach (var e in TemplateElements())
            {
                var ip = e as ItemsPresenter;
                if (ip != null && ip.TemplatedParent == this) { Attach(ip); break; }
            }
        }

        internal void Attach(ItemsPresenter ip)
        {
            Presenter = ip; ip.Owner = this;
            NewPanel();
        }

        void NewPanel()
        {
            if (Presenter == null) return;
            ClearContainers();
            Presenter.ClearVisualChildren();
            Host = ItemsPanel != null && ItemsPanel.Factory != null ? ItemsPanel.Factory(null) as Panel : null;
            if (Host == null) Host = new StackPanel();
            Presenter.AddVisualChild(Host);
            Regenerate();
        }

        void ClearContainers()
        {
            for (int i = 0; i < Containers.Count; i++)
            {
                var c = Containers[i];
                if (Host != null) Host.Children.Remove((UIElement)c);
                ClearContainerForItemOverride(c, i < items.Count ? items[i] : null);
            }
            Containers.Clear();
        }

        internal void Regenerate()
        {
            if (Host == null || Host is VirtualizingPanel) return;
            ClearContainers();
            foreach (var item in items)
            {
                DependencyObject c = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
                Containers.Add(c);
                var ui = c as UIElement;
                if (ui != null) Host.Children.Add(ui);
                PrepareContainerForItemOverride(c, item);
            }
            OnContainersRegenerated();
        }

        internal virtual void OnContainersRegenerated() { }
    }

    // A panel that makes its own containers through the owner's container overrides; ItemsControl leaves it alone.
    public abstract class VirtualizingPanel : Panel
    {
        protected VirtualizingPanel() { }
    }

    public sealed partial class ItemsPresenter : FrameworkElement
    {
        internal ItemsControl Owner;

        protected override Size MeasureOverride(Size availableSize)
        {
            var ic = TemplatedParent as ItemsControl;
            if (Owner == null && ic != null && ic.Presenter == null) ic.Attach(this);
            return base.MeasureOverride(availableSize);
        }
    }

    public sealed class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The removedItems argument is dropped and there is no RemovedItems property, unlike
        /// Silverlight, whose SelectionChangedEventArgs exposes both AddedItems and RemovedItems.
        /// </summary>
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public partial class ListBox : Selector
    {

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }

        internal override UIElement DefaultTemplate()
        {
            var sv = new ScrollViewer { TemplatedParent = this };
            sv.Content = new ItemsPresenter { TemplatedParent = this };
            return sv;
        }
    }

    public partial class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata((d, e) => ((ListBoxItem)d).SelectedChanged((bool)e.NewValue)));
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        void SelectedChanged(bool now)
        {
            var s = ItemsControl.ItemsControlFromItemContainer(this) as Selector;
            if (s != null) s.ContainerSelected(this, now);
        }

        protected override void OnTap(GestureEventArgs e)
        {
            if (IsEnabled) IsSelected = true;
            base.OnTap(e);
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract partial class Selector : ItemsControl
    {
        /// <summary>
        /// Selection here holds at most one item, through SelectedIndex and SelectedItem only,
        /// while Silverlight's ListBox also has SelectionMode and SelectedItems for selecting
        /// several items.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata((d, e) => ((Selector)d).Select(((Selector)d).Items.IndexOf(e.NewValue))));
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, (d, e) => ((Selector)d).Select((int)e.NewValue)));
        bool selecting;

        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        object lastItem;

        // Brings SelectedIndex, SelectedItem and the containers' IsSelected in line, then raises SelectionChanged once.
        void Select(int index)
        {
            if (selecting) return;
            if (index < 0 || index >= Items.Count) index = -1;
            object item = index >= 0 ? Items[index] : null;
            object old = lastItem;
            selecting = true;
            try
            {
                SetValue(SelectedIndexProperty, index);
                SetValue(SelectedItemProperty, item);
                for (int i = 0; i < Containers.Count; i++)
                {
                    var lbi = Containers[i] as ListBoxItem;
                    if (lbi != null) lbi.IsSelected = i == index;
                }
            }
            finally { selecting = false; }
            if (!Equals(old, item))
            {
                lastItem = item;
                OnSelectionChanged(new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, item == null ? new object[0] : new[] { item }));
            }
        }

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e) { if (SelectionChanged != null) SelectionChanged(this, e); }

        internal void ContainerSelected(ListBoxItem c, bool now)
        {
            if (selecting) return;
            int i = Containers.IndexOf(c);
            if (now) Select(i);
            else if (i == SelectedIndex) Select(-1);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            int i = lastItem != null ? Items.IndexOf(lastItem) : -1;
            if (i < 0 && lastItem != null) Select(-1);
            else if (i != SelectedIndex) { selecting = true; SetValue(SelectedIndexProperty, i); selecting = false; }
        }

        internal override void OnContainersRegenerated()
        {
            for (int i = 0; i < Containers.Count; i++)
            {
                var lbi = Containers[i] as ListBoxItem;
                if (lbi != null) { selecting = true; lbi.IsSelected = i == SelectedIndex; selecting = false; }
            }
        }
    }
}
