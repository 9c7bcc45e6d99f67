using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.Phone
{
    /// <summary>
    /// A control whose looping lists work as one group: one list is expanded at a time.
    /// </summary>
    public interface ILoopingListGroupOwner
    {
        /// <summary>
        /// Gets the lists of the group.
        /// </summary>
        IList<C1LoopingList> Group { get; }
    }

    /// <summary>
    /// The container of an item in a C1LoopingList.
    /// </summary>
    public class C1LoopingListItem : ContentControl
    {
        public C1LoopingListItem()
        {
            DefaultStyleKey = typeof(C1LoopingListItem);
        }

        internal C1LoopingList Owner { get; set; }

        internal int Index { get; set; }

        protected override void OnTap(GestureEventArgs e)
        {
            base.OnTap(e);
            if (Owner != null) Owner.OnItemTap(this);
        }
    }

    /// <summary>
    /// A list that loops: the item after the last is the first. It shows the selected item in the middle of its neighbours
    /// (a window of them when virtualizing, every item otherwise), and only the selected one while not expanded.
    /// A tap or a drag on a collapsed list expands it (collapsing the other lists of its group); a tap on an item of an expanded list
    /// selects it, a drag moves the selection.
    /// </summary>
    [TemplatePart(Name = ItemsHostElementName, Type = typeof(Panel))]
    public class C1LoopingList : C1ItemsControl
    {
        internal const string ItemsHostElementName = "ItemsHost";
        private const int WindowSize = 5;

        /// <summary>
        /// Identifies the SelectedIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1LoopingList),
            new PropertyMetadata(-1, (d, e) => ((C1LoopingList)d).OnSelectedIndexChanged()));

        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(C1LoopingList),
            new PropertyMetadata(false, (d, e) => ((C1LoopingList)d).Refresh()));

        private readonly Dictionary<int, C1LoopingListItem> _realized = new Dictionary<int, C1LoopingListItem>();
        private Panel _host;
        private object _selectedItem;
        private int _dragStart;

        public C1LoopingList()
        {
            DefaultStyleKey = typeof(C1LoopingList);
        }

        /// <summary>
        /// Occurs when the selected item changes.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Gets or sets whether only a window of items around the selection gets containers.
        /// </summary>
        public bool IsVirtualizing { get; set; }

        /// <summary>
        /// Gets or sets the control whose group the list belongs to.
        /// </summary>
        public ILoopingListGroupOwner GroupOwner { get; set; }

        /// <summary>
        /// Gets or sets the index of the selected item, or -1.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets the selected item, or null.
        /// </summary>
        public object SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null; }
        }

        /// <summary>
        /// Gets or sets whether the list shows the neighbours of the selected item.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (var index in _realized.Keys.ToList()) Recycle(index);
            _host = GetTemplateChild(ItemsHostElementName) as Panel;
            Refresh();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1LoopingListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1LoopingListItem;
        }

        internal override void OnItemsReset()
        {
            foreach (var index in _realized.Keys.ToList()) Recycle(index);
            if (SelectedIndex >= Items.Count) SelectedIndex = Items.Count - 1;
            else Refresh();
        }

        private void OnSelectedIndexChanged()
        {
            var old = _selectedItem;
            _selectedItem = SelectedItem;
            Refresh();
            if (SelectionChanged != null && !Equals(old, _selectedItem))
            {
                SelectionChanged(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, _selectedItem == null ? new object[0] : new[] { _selectedItem }));
            }
        }

        internal void OnItemTap(C1LoopingListItem item)
        {
            if (IsExpanded) SelectedIndex = item.Index;
            else Expand();
        }

        private void Expand()
        {
            IsExpanded = true;
            if (GroupOwner != null)
            {
                foreach (var list in GroupOwner.Group) if (list != this) list.IsExpanded = false;
            }
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            _dragStart = Math.Max(0, SelectedIndex);
            Expand();
            e.Handled = true;
        }

        /// <summary>
        /// A drag moves the selection by one item per item height, looping; dragging up brings the next items.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            var height = _realized.Values.Select(c => c.RenderSize.Height).FirstOrDefault(h => h > 0);
            int count = Items.Count;
            if (height > 0 && count > 0)
            {
                var index = _dragStart - (int)Math.Round(e.CumulativeManipulation.Translation.Y / height);
                SelectedIndex = (index % count + count) % count;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Realizes the items around the selection in loop order and recycles the others.
        /// </summary>
        private void Refresh()
        {
            if (_host == null) return;
            int count = Items.Count, selected = Math.Max(0, SelectedIndex);
            int size = IsVirtualizing ? Math.Min(count, WindowSize) : count;
            var window = Enumerable.Range(0, size).Select(k => ((selected + k - (size - 1) / 2) % count + count) % count).ToList();
            foreach (var index in _realized.Keys.Except(window).ToList()) Recycle(index);
            foreach (var index in window)
            {
                if (_realized.ContainsKey(index)) continue;
                var item = Items[index];
                var container = (C1LoopingListItem)TakeContainer(item);
                container.Owner = this;
                container.Index = index;
                PrepareContainer(container, item);
                _realized[index] = container;
            }
            var ordered = window.Select(i => (UIElement)_realized[i]).ToList();
            if (!_host.Children.SequenceEqual(ordered))
            {
                _host.Children.Clear();
                foreach (var element in ordered) _host.Children.Add(element);
            }
            foreach (var index in window)
            {
                _realized[index].Visibility = IsExpanded || index == selected ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void Recycle(int index)
        {
            var container = _realized[index];
            _realized.Remove(index);
            if (_host != null) _host.Children.Remove(container);
            RecycleContainer(container, container.Content);
        }
    }
}
