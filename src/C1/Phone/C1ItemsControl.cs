using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using MyUnits;

namespace C1.Phone
{
    /// <summary>
    /// An ItemsControl whose items host realizes containers on demand and hands them back for reuse.
    /// </summary>
    public class C1ItemsControl : ItemsControl
    {
        /// <summary>
        /// Identifies the ItemStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof(Style), typeof(C1ItemsControl), null);

        /// <summary>
        /// Identifies the ItemTemplateSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(C1ItemsControl), null);

        private readonly Stack<DependencyObject> _recycled = new Stack<DependencyObject>();

        /// <summary>
        /// Gets or sets the style of the item containers.
        /// </summary>
        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selector that chooses each item's template (ItemTemplate when it gives none).
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets a container for the item: the item itself, a recycled container or a new one.
        /// </summary>
        internal DependencyObject TakeContainer(object item)
        {
            if (IsItemItsOwnContainerOverride(item)) return (DependencyObject)item;
            return _recycled.Count > 0 ? _recycled.Pop() : GetContainerForItemOverride();
        }

        internal void PrepareContainer(DependencyObject container, object item)
        {
            PrepareContainerForItemOverride(container, item);
        }

        /// <summary>
        /// Clears a container that no longer shows its item and keeps it for reuse.
        /// </summary>
        internal void RecycleContainer(DependencyObject container, object item)
        {
            ClearContainerForItemOverride(container, item);
            if (container != item) _recycled.Push(container);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var control = element as ContentControl;
            if (control == null || element == item) return;
            if (ItemStyle != null) control.Style = ItemStyle;
            var selector = ItemTemplateSelector;
            control.ContentTemplate = (selector != null ? selector.SelectTemplate(item, element) : null) ?? ItemTemplate;
            control.Content = item;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            OnItemsReset();
        }

        /// <summary>
        /// Lets the host recycle the containers of items that moved or left.
        /// </summary>
        internal virtual void OnItemsReset()
        {
            var panel = this.GetItemsHost() as C1ListBoxPanel;
            if (panel != null) panel.Refresh();
        }
    }
}
