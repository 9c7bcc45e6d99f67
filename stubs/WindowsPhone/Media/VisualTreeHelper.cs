// Stand-in for Silverlight's VisualTreeHelper: walks the visual tree and hit-tests by arranged bounds.
using System;
using System.Collections.Generic;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) { var e = reference as UIElement; return e != null && e.VisualChildren != null ? e.VisualChildren.Count : 0; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return ((UIElement)reference).VisualChildren[childIndex]; }
        public static DependencyObject GetParent(DependencyObject reference) { var e = reference as UIElement; return e != null ? e.VisualParent : null; }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            return FindElementsInHostCoordinates(new Rect(intersectingPoint.X, intersectingPoint.Y, 0, 0), subtree);
        }

        // Topmost first: later siblings and deeper elements come before their parents.
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            var list = new List<UIElement>();
            if (subtree != null) Hit(subtree, intersectingRect, list);
            return list;
        }

        static void Hit(UIElement e, Rect r, List<UIElement> list)
        {
            if (e.Visibility != Visibility.Visible || !e.IsHitTestVisible) return;
            if (e.VisualChildren != null) for (int i = e.VisualChildren.Count - 1; i >= 0; i--) Hit(e.VisualChildren[i], r, list);
            var b = e.ScreenBounds();
            if (r.X <= b.Right && r.Right >= b.X && r.Y <= b.Bottom && r.Bottom >= b.Y && b.Width > 0 && b.Height > 0) list.Add(e);
        }
    }
}
