// Stand-in for Silverlight's System.Windows.UIElement: visual tree, plain layout, input events, hit-test bounds.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public partial class UIElement : DependencyObject
    {
        internal UIElement VisualParent;
        internal List<UIElement> VisualChildren;
        internal Rect LayoutSlot;          // arranged bounds relative to the visual parent
        internal bool IsLoaded, IsRoot;

        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public CacheMode CacheMode { get { return (CacheMode)GetValue(CacheModeProperty); } set { SetValue(CacheModeProperty, value); } }

        internal void AddVisualChild(UIElement child) { InsertVisualChild(VisualChildren == null ? 0 : VisualChildren.Count, child); }

        internal void InsertVisualChild(int index, UIElement child)
        {
            if (child.VisualParent == this) return;
            if (child.VisualParent != null) throw new InvalidOperationException("Element is already the child of another element.");
            var old = child.InheritedValues();
            (VisualChildren ?? (VisualChildren = new List<UIElement>())).Insert(index, child);
            child.VisualParent = this;
            child.InheritedChanged(old);
            if (IsLoaded || IsRoot) LayoutManager.RequestPass();
            InvalidateMeasure();
        }

        internal void RemoveVisualChild(UIElement child)
        {
            if (child == null || child.VisualParent != this) return;
            var old = child.InheritedValues();
            VisualChildren.Remove(child);
            child.VisualParent = null;
            child.InheritedChanged(old);
            LayoutManager.Unload(child);
            InvalidateMeasure();
        }

        internal void ClearVisualChildren()
        {
            while (VisualChildren != null && VisualChildren.Count > 0) RemoveVisualChild(VisualChildren[VisualChildren.Count - 1]);
        }

        internal object[] InheritedValues()
        {
            return new[] { GetValue(FrameworkElement.DataContextProperty), GetValue(FrameworkElement.LanguageProperty) };
        }

        internal void InheritedChanged(object[] old)
        {
            if (Inheriting(FrameworkElement.DataContextProperty)) Changed(FrameworkElement.DataContextProperty, old[0]);
            if (Inheriting(FrameworkElement.LanguageProperty)) Changed(FrameworkElement.LanguageProperty, old[1]);
        }

        internal override DependencyObject InheritanceParent { get { return VisualParent; } }

        internal override void OnInheritedChanged(DependencyProperty dp, object old)
        {
            if (VisualChildren != null) foreach (var c in VisualChildren.ToArray()) if (c.Inheriting(dp)) c.Changed(dp, old);
            var l = LogicalOnlyChild;
            if (l != null && l.VisualParent == null && l.Inheriting(dp)) l.Changed(dp, old);
        }

        // A logical child not yet in the visual tree (a ContentControl's content before its template is applied).
        internal virtual UIElement LogicalOnlyChild { get { return null; } }

        // ---- layout ----
        public Size DesiredSize { get; private set; }
        public Size RenderSize { get; internal set; }

        /// <summary>
        /// Measure runs MeasureCore again on every call, while Silverlight skips an element whose
        /// measure is still valid for the same available size.
        /// </summary>
        public void Measure(Size availableSize)
        {
            DesiredSize = Visibility == Visibility.Collapsed ? new Size() : MeasureCore(availableSize);
        }

        public void Arrange(Rect finalRect)
        {
            if (Visibility == Visibility.Collapsed) { LayoutSlot = new Rect(finalRect.X, finalRect.Y, 0, 0); SetRenderSize(new Size()); return; }
            ArrangeCore(finalRect);
        }

        internal virtual Size MeasureCore(Size available)
        {
            var s = new Size();
            if (VisualChildren != null)
                foreach (var c in VisualChildren) { c.Measure(available); s.Width = Math.Max(s.Width, c.DesiredSize.Width); s.Height = Math.Max(s.Height, c.DesiredSize.Height); }
            return s;
        }

        internal virtual void ArrangeCore(Rect r)
        {
            LayoutSlot = r;
            if (VisualChildren != null) foreach (var c in VisualChildren) c.Arrange(new Rect(0, 0, r.Width, r.Height));
            SetRenderSize(new Size(r.Width, r.Height));
        }

        internal void SetRenderSize(Size s)
        {
            var old = RenderSize;
            RenderSize = s;
            if (old.Width != s.Width || old.Height != s.Height) LayoutManager.SizeChanged(this);
        }

        /// <summary>
        /// This queues a pass over every shown root, whereas Silverlight marks only this element
        /// for re-measure.
        /// </summary>
        public void InvalidateMeasure() { LayoutManager.Invalidate(); }
        public void UpdateLayout() { LayoutManager.UpdateLayout(); }

        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Any property change on a shown element queues a full layout pass here, not only
            // changes to properties that affect layout.
            if (IsLoaded || IsRoot) LayoutManager.Invalidate();
        }

        // Offset of this element's top-left corner on the screen.
        internal Point ScreenOffset()
        {
            double x = 0, y = 0;
            for (var e = this; e != null; e = e.VisualParent) { x += e.LayoutSlot.X; y += e.LayoutSlot.Y; }
            return new Point(x, y);
        }

        internal Rect ScreenBounds() { var p = ScreenOffset(); return new Rect(p.X, p.Y, RenderSize.Width, RenderSize.Height); }

        // ---- input ----
        public event MouseButtonEventHandler MouseLeftButtonDown, MouseLeftButtonUp;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus, LostFocus;

        internal virtual void OnInput(InputKind kind, RoutedEventArgs e) { }

        // Raises an input event here and on the visual parents, as Silverlight routes it.
        internal void RaiseInput(InputKind kind, RoutedEventArgs e)
        {
            var handled = e as IHandled;
            for (var el = this; el != null; el = el.VisualParent)
            {
                if (handled != null && handled.Handled) break;
                if (kind != InputKind.GotFocus && kind != InputKind.LostFocus || el == this) el.OnInput(kind, e);
                if (handled != null && handled.Handled) break;
                el.Fire(kind, e);
            }
        }

        /// <summary>
        /// DoubleTap, Hold, ManipulationStarted and KeyDown have no case and no public event here,
        /// so only OnInput overrides see them, while Silverlight's UIElement has an event for each
        /// of the four.
        /// </summary>
        void Fire(InputKind kind, RoutedEventArgs e)
        {
            switch (kind)
            {
                case InputKind.MouseLeftButtonDown: if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, (MouseButtonEventArgs)e); break;
                case InputKind.MouseLeftButtonUp: if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, (MouseButtonEventArgs)e); break;
                case InputKind.Tap: if (Tap != null) Tap(this, (GestureEventArgs)e); break;
                case InputKind.ManipulationDelta: if (ManipulationDelta != null) ManipulationDelta(this, (ManipulationDeltaEventArgs)e); break;
                case InputKind.ManipulationCompleted: if (ManipulationCompleted != null) ManipulationCompleted(this, (ManipulationCompletedEventArgs)e); break;
                case InputKind.KeyUp: if (KeyUp != null) KeyUp(this, (KeyEventArgs)e); break;
                case InputKind.GotFocus: if (GotFocus != null) GotFocus(this, e); break;
                case InputKind.LostFocus: if (LostFocus != null) LostFocus(this, e); break;
            }
        }
    }

    internal enum InputKind { MouseLeftButtonDown, MouseLeftButtonUp, Tap, DoubleTap, Hold, ManipulationStarted, ManipulationDelta, ManipulationCompleted, KeyDown, KeyUp, GotFocus, LostFocus }

    internal interface IHandled { bool Handled { get; } }
}
