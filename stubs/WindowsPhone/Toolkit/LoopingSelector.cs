// Stand-in for the Windows Phone Toolkit's LoopingSelector and ILoopingSelectorDataSource: shows the selected item between its neighbours.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Phone.Controls.Primitives
{
    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public partial class LoopingSelector : Control
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ILoopingSelectorDataSource), typeof(LoopingSelector), new PropertyMetadata((d, e) => ((LoopingSelector)d).SourceChanged((ILoopingSelectorDataSource)e.OldValue, (ILoopingSelectorDataSource)e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LoopingSelector), new PropertyMetadata((d, e) => ((LoopingSelector)d).Refresh()));
        public static readonly DependencyProperty ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(Size), typeof(LoopingSelector), new PropertyMetadata((d, e) => ((LoopingSelector)d).Refresh()));
        public static readonly DependencyProperty ItemMarginProperty = DependencyProperty.Register("ItemMargin", typeof(Thickness), typeof(LoopingSelector), new PropertyMetadata((d, e) => ((LoopingSelector)d).Refresh()));
        StackPanel panel;

        public ILoopingSelectorDataSource DataSource { get { return (ILoopingSelectorDataSource)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public Size ItemSize { get { return (Size)GetValue(ItemSizeProperty); } set { SetValue(ItemSizeProperty, value); } }
        public Thickness ItemMargin { get { return (Thickness)GetValue(ItemMarginProperty); } set { SetValue(ItemMarginProperty, value); } }

        void SourceChanged(ILoopingSelectorDataSource old, ILoopingSelectorDataSource now)
        {
            if (old != null) old.SelectionChanged -= DataSelectionChanged;
            if (now != null) now.SelectionChanged += DataSelectionChanged;
            Refresh();
        }

        void DataSelectionChanged(object sender, SelectionChangedEventArgs e) { Refresh(); }

        internal override UIElement DefaultTemplate()
        {
            panel = new StackPanel();
            Refresh();
            return panel;
        }

        // Previous, selected and next item, each in a LoopingSelectorItem of ItemSize with ItemMargin.
        void Refresh()
        {
            if (panel == null) return;
            panel.Children.Clear();
            var ds = DataSource;
            object sel = ds != null ? ds.SelectedItem : null;
            if (sel == null) return;
            object prev = ds.GetPrevious(sel), next = ds.GetNext(sel);
            // Only three items are shown and nothing scrolls, whereas the toolkit's selector fills
            // its height with a looping, scrollable list.
            foreach (var o in new[] { prev, sel, next })
            {
                if (o == null || (o != sel && Equals(o, sel))) continue;
                var s = ItemSize;
                panel.Children.Add(new LoopingSelectorItem { Owner = this, ContentTemplate = ItemTemplate, Content = o, Margin = ItemMargin,
                    Width = s.Width > 0 ? s.Width : double.NaN, Height = s.Height > 0 ? s.Height : double.NaN });
            }
        }
    }

    // A tap selects its item.
    public partial class LoopingSelectorItem : ContentControl
    {
        internal LoopingSelector Owner;

        protected override void OnTap(GestureEventArgs e)
        {
            // Every tap selects here, while the toolkit's item first expands a collapsed selector;
            // this stub has no IsExpanded.
            if (Owner != null && Owner.DataSource != null) Owner.DataSource.SelectedItem = Content;
        }
    }
}
