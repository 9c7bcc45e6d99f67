using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.Phone
{
    /// <summary>
    /// A zoom factor: content is shown at Value times its layout size.
    /// </summary>
    public struct C1ZoomUnit
    {
        public C1ZoomUnit(double value) : this() { Value = value; }
        /// <summary>
        /// Gets the zoom factor.
        /// </summary>
        public double Value { get; private set; }
        public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Whether the user can zoom a C1ListBox.
    /// </summary>
    public enum ZoomMode { Enabled, Disabled }

    /// <summary>
    /// How a C1ListBoxItem shows its item: a light preview while scrolling, or the full template.
    /// </summary>
    public enum C1ListBoxItemState { Preview, Full }

    /// <summary>
    /// The items host of a C1ListBox: realizes only the items in the viewport and its gaps, recycles the others' containers.
    /// Items have one layout size (ItemWidth x ItemHeight, or the viewport across and the first item's measure along the flow);
    /// they flow top to bottom when the list's Orientation is Horizontal, left to right when Vertical, and are shown at
    /// ActualZoom times their layout size. Gaps are counted in viewports on each side.
    /// </summary>
    public class C1ListBoxPanel : VirtualizingPanel
    {
        /// <summary>
        /// Identifies the Zoom dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(C1ZoomUnit), typeof(C1ListBoxPanel),
            new PropertyMetadata(new C1ZoomUnit(1d), (d, e) => ((C1ListBoxPanel)d).InvalidateMeasure()));

        private readonly Dictionary<int, KeyValuePair<C1ListBoxItem, object>> _realized = new Dictionary<int, KeyValuePair<C1ListBoxItem, object>>();
        private Size _itemSize = Size.Empty;
        private double _fillZoom = double.NaN;
        private Size _viewport;

        /// <summary>
        /// Gets or sets the zoom the list asks for.
        /// </summary>
        public C1ZoomUnit Zoom
        {
            get { return (C1ZoomUnit)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        private C1ListBox Owner
        {
            get
            {
                DependencyObject e = this;
                while (e != null && !(e is C1ListBox)) e = VisualTreeHelper.GetParent(e);
                return e as C1ListBox;
            }
        }

        private bool FlowsDown { get { var o = Owner; return o == null || o.Orientation == Orientation.Horizontal; } }

        private int Count { get { var o = Owner; return o != null ? o.Items.Count : 0; } }

        /// <summary>
        /// The zoom the items are shown at: Zoom kept within the list's MinZoom and MaxZoom.
        /// </summary>
        public double ActualZoom
        {
            get
            {
                var o = Owner;
                var zoom = Zoom.Value;
                if (double.IsNaN(zoom) || zoom <= 0) zoom = 1;
                return o == null ? zoom : Math.Max(o.ActualMinZoom, Math.Min(o.ActualMaxZoom, zoom));
            }
        }

        /// <summary>
        /// The zoom at which an item fills the viewport across the flow.
        /// </summary>
        public double FillZoom
        {
            get
            {
                if (double.IsNaN(_fillZoom))
                {
                    var size = ItemSize;
                    var across = FlowsDown ? size.Width : size.Height;
                    _fillZoom = across > 0 ? (FlowsDown ? _viewport.Width : _viewport.Height) / across : 1;
                }
                return _fillZoom;
            }
        }

        /// <summary>
        /// The layout size of one item.
        /// </summary>
        private Size ItemSize
        {
            get
            {
                if (!_itemSize.IsEmpty) return _itemSize;
                var o = Owner;
                if (o == null) return new Size();
                double w = o.ItemWidth, h = o.ItemHeight;
                if (FlowsDown && double.IsNaN(w)) w = _viewport.Width;
                if (!FlowsDown && double.IsNaN(h)) h = _viewport.Height;
                if ((double.IsNaN(w) || double.IsNaN(h)) && Count > 0)
                {
                    var item = Realize(0).Key;
                    item.Measure(new Size(double.IsNaN(w) ? double.PositiveInfinity : w, double.IsNaN(h) ? double.PositiveInfinity : h));
                    if (double.IsNaN(w)) w = item.DesiredSize.Width;
                    if (double.IsNaN(h)) h = item.DesiredSize.Height;
                }
                _itemSize = new Size(double.IsNaN(w) ? 0 : w, double.IsNaN(h) ? 0 : h);
                return _itemSize;
            }
        }

        /// <summary>
        /// Gets the index of the item at a point in layout units, or -1.
        /// </summary>
        public int GetIndexAt(Point layoutPoint)
        {
            var size = ItemSize;
            double along = FlowsDown ? layoutPoint.Y : layoutPoint.X, across = FlowsDown ? layoutPoint.X : layoutPoint.Y;
            double step = FlowsDown ? size.Height : size.Width, width = FlowsDown ? size.Width : size.Height;
            if (step <= 0 || along < 0 || across < 0 || across >= width) return -1;
            var index = (int)(along / step);
            return index < Count ? index : -1;
        }

        /// <summary>
        /// Gets the bounds of an item in the panel, in pixels.
        /// </summary>
        public Rect GetItemPosition(int index)
        {
            var size = ItemSize;
            var layout = FlowsDown ? new Rect(0, index * size.Height, size.Width, size.Height) : new Rect(index * size.Width, 0, size.Width, size.Height);
            return ConvertFromLayoutCoordinates(layout);
        }

        /// <summary>
        /// Gets the largest item's layout size.
        /// </summary>
        public Size GetMaximumItemSize()
        {
            return ItemSize;
        }

        /// <summary>
        /// Converts a point in pixels to layout units.
        /// </summary>
        public Point ConvertToLayoutCoordinates(Point point)
        {
            var zoom = ActualZoom;
            return new Point(point.X / zoom, point.Y / zoom);
        }

        /// <summary>
        /// Converts a length in pixels to layout units.
        /// </summary>
        public double ConvertToLayoutCoordinates(double value)
        {
            return value / ActualZoom;
        }

        /// <summary>
        /// Converts a rectangle in layout units to pixels.
        /// </summary>
        public Rect ConvertFromLayoutCoordinates(Rect rect)
        {
            var zoom = ActualZoom;
            return new Rect(rect.X * zoom, rect.Y * zoom, rect.Width * zoom, rect.Height * zoom);
        }

        /// <summary>
        /// Recycles every container and lays the items out again.
        /// </summary>
        public void Refresh()
        {
            foreach (var index in _realized.Keys.ToList()) Recycle(index);
            _itemSize = Size.Empty;
            _fillZoom = double.NaN;
            InvalidateMeasure();
        }

        /// <summary>
        /// Measures the item size again at the next layout.
        /// </summary>
        public void InvalidateOneItemZoom()
        {
            _itemSize = Size.Empty;
            InvalidateMeasure();
        }

        /// <summary>
        /// Computes FillZoom again when it is next read.
        /// </summary>
        public void InvalidateFillZoom()
        {
            _fillZoom = double.NaN;
        }

        private KeyValuePair<C1ListBoxItem, object> Realize(int index)
        {
            KeyValuePair<C1ListBoxItem, object> entry;
            if (_realized.TryGetValue(index, out entry)) return entry;
            var o = Owner;
            var item = o.Items[index];
            var container = (C1ListBoxItem)o.TakeContainer(item);
            entry = new KeyValuePair<C1ListBoxItem, object>(container, item);
            _realized[index] = entry;
            Children.Add(container);
            o.PrepareContainer(container, item);
            container.IsPrepared = true;
            return entry;
        }

        private void Recycle(int index)
        {
            var entry = _realized[index];
            _realized.Remove(index);
            Children.Remove(entry.Key);
            entry.Key.IsPrepared = false;
            var o = Owner;
            if (o != null) o.RecycleContainer(entry.Key, entry.Value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var o = Owner;
            var sv = o != null ? o.ScrollViewer : null;
            if (sv == null) return new Size();
            var vw = sv.ViewportWidth > 0 ? sv.ViewportWidth : !double.IsInfinity(availableSize.Width) ? availableSize.Width : ActualSize(sv).Width;
            var vh = sv.ViewportHeight > 0 ? sv.ViewportHeight : !double.IsInfinity(availableSize.Height) ? availableSize.Height : ActualSize(sv).Height;
            if (vw != _viewport.Width || vh != _viewport.Height)
            {
                _viewport = new Size(vw, vh);
                _itemSize = Size.Empty;
                _fillZoom = double.NaN;
            }
            // Entries whose item moved or left the list are recycled.
            foreach (var pair in _realized.ToList())
            {
                if (pair.Key >= o.Items.Count || !Equals(o.Items[pair.Key], pair.Value.Value)) Recycle(pair.Key);
            }
            var size = ItemSize;
            var zoom = ActualZoom;
            var count = o.Items.Count;
            double step = FlowsDown ? size.Height : size.Width;
            if (step > 0 && !(o.IsScrolling && !o.RefreshWhileScrolling))
            {
                double viewport = (FlowsDown ? vh : vw) / zoom, offset = (FlowsDown ? sv.VerticalOffset : sv.HorizontalOffset) / zoom;
                double gap = Math.Max(0, o.ViewportGap) * viewport, previewGap = Math.Max(Math.Max(0, o.ViewportPreviewGap) * viewport, gap);
                int first = Math.Max(0, (int)Math.Floor((offset - previewGap) / step)), last = Math.Min(count - 1, (int)Math.Ceiling((offset + viewport + previewGap) / step) - 1);
                int firstFull = (int)Math.Floor((offset - gap) / step), lastFull = (int)Math.Ceiling((offset + viewport + gap) / step) - 1;
                foreach (var index in _realized.Keys.ToList())
                {
                    if (index < first || index > last) Recycle(index);
                }
                for (int i = first; i <= last; i++)
                {
                    var isNew = !_realized.ContainsKey(i);
                    var item = Realize(i).Key;
                    var full = i >= firstFull && i <= lastFull;
                    if (!full || !o.IsScrolling) item.State = full ? C1ListBoxItemState.Full : C1ListBoxItemState.Preview;
                    else if (isNew) item.State = C1ListBoxItemState.Preview;
                    item.CacheMode = item.State == C1ListBoxItemState.Full ? o.ResizableCache : o.FixedCache;
                }
            }
            foreach (var entry in _realized.Values) entry.Key.Measure(new Size(size.Width * zoom, size.Height * zoom));
            return FlowsDown ? new Size(size.Width * zoom, count * size.Height * zoom) : new Size(count * size.Width * zoom, size.Height * zoom);
        }

        private static Size ActualSize(FrameworkElement e)
        {
            return new Size(e.ActualWidth, e.ActualHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var pair in _realized) pair.Value.Key.Arrange(GetItemPosition(pair.Key));
            return finalSize;
        }
    }
}
