// Stand-in for Silverlight's ScrollViewer: content measured unbounded, offsets, extent and viewport, no scroll bars drawn.
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows.Controls
{
    public sealed partial class ScrollViewer : ContentControl
    {
        static DependencyProperty P(string name, Type t, object def = null) { return DependencyProperty.Register(name, t, typeof(ScrollViewer), def == null ? null : new PropertyMetadata(def)); }
        public static readonly DependencyProperty HorizontalOffsetProperty = P("HorizontalOffset", typeof(double));
        public static readonly DependencyProperty VerticalOffsetProperty = P("VerticalOffset", typeof(double));
        public static readonly DependencyProperty ExtentWidthProperty = P("ExtentWidth", typeof(double));
        public static readonly DependencyProperty ViewportWidthProperty = P("ViewportWidth", typeof(double));
        public static readonly DependencyProperty ViewportHeightProperty = P("ViewportHeight", typeof(double));
        public static readonly DependencyProperty ScrollableWidthProperty = P("ScrollableWidth", typeof(double));
        public static readonly DependencyProperty ScrollableHeightProperty = P("ScrollableHeight", typeof(double));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));

        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } }
        public double ExtentWidth { get { return (double)GetValue(ExtentWidthProperty); } }
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } }
        public double ViewportHeight { get { return (double)GetValue(ViewportHeightProperty); } }
        public double ScrollableWidth { get { return (double)GetValue(ScrollableWidthProperty); } }
        public double ScrollableHeight { get { return (double)GetValue(ScrollableHeightProperty); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }

        bool measured;
        DispatcherTimer settle;

        public void ScrollToHorizontalOffset(double offset) { Scroll(HorizontalOffsetProperty, Clamp(offset, ScrollableWidth)); }
        public void ScrollToVerticalOffset(double offset) { Scroll(VerticalOffsetProperty, Clamp(offset, ScrollableHeight)); }

        // A change of offset passes through the "Scrolling" state; 300 ms later on the phone's clock it settles to "NotScrolling".
        void Scroll(DependencyProperty dp, double v)
        {
            if ((double)GetValue(dp) == v) return;
            VisualStateManager.GoToState(this, "Scrolling", true);
            SetLocal(dp, v);
            InvalidateMeasure();
            if (settle == null)
            {
                settle = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
                settle.Tick += (s, e) => { settle.Stop(); VisualStateManager.GoToState(this, "NotScrolling", true); };
            }
            settle.Stop(); settle.Start();
        }

        internal override UIElement DefaultTemplate()
        {
            var root = (FrameworkElement)base.DefaultTemplate();
            var g = new VisualStateGroup { Name = "ScrollStates" };
            g.States.Add(new VisualState { Name = "Scrolling" });
            g.States.Add(new VisualState { Name = "NotScrolling" });
            VisualStateManager.GetVisualStateGroups(root).Add(g);
            return root;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisualStateManager.GoToState(this, "NotScrolling", false);
        }

        /// <summary>
        /// Each drag delta moves the offsets by the same amount and nothing moves after the finger
        /// lifts, whereas the phone's own ScrollViewer also carries a flick on with inertia.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e.DeltaManipulation == null) return;
            ScrollToHorizontalOffset(HorizontalOffset - e.DeltaManipulation.Translation.X);
            ScrollToVerticalOffset(VerticalOffset - e.DeltaManipulation.Translation.Y);
        }
        double Clamp(double v, double max) { return double.IsNaN(v) ? 0 : Math.Max(0, measured ? Math.Min(v, max) : v); }

        protected override Size MeasureOverride(Size availableSize)
        {
            ApplyTemplate();
            var c = TemplateRoot;
            if (c == null) return new Size();
            c.Measure(new Size(HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled ? availableSize.Width : double.PositiveInfinity,
                               VerticalScrollBarVisibility == ScrollBarVisibility.Disabled ? availableSize.Height : double.PositiveInfinity));
            return new Size(Math.Min(c.DesiredSize.Width, availableSize.Width), Math.Min(c.DesiredSize.Height, availableSize.Height));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var c = TemplateRoot;
            if (c == null) return finalSize;
            double ew = c.DesiredSize.Width, eh = c.DesiredSize.Height;
            SetLocal(ExtentWidthProperty, ew);
            SetLocal(ViewportWidthProperty, finalSize.Width); SetLocal(ViewportHeightProperty, finalSize.Height);
            SetLocal(ScrollableWidthProperty, Math.Max(0, ew - finalSize.Width)); SetLocal(ScrollableHeightProperty, Math.Max(0, eh - finalSize.Height));
            measured = true;
            SetLocal(HorizontalOffsetProperty, Clamp(HorizontalOffset, ScrollableWidth));
            SetLocal(VerticalOffsetProperty, Clamp(VerticalOffset, ScrollableHeight));
            c.Arrange(new Rect(-HorizontalOffset, -VerticalOffset, Math.Max(ew, finalSize.Width), Math.Max(eh, finalSize.Height)));
            return finalSize;
        }
    }
}
