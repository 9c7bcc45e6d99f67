// Stand-in for the phone's layout and load passes: shown roots on a 480x800 screen, Loaded/Unloaded, SizeChanged.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    internal static class LayoutManager
    {
        internal static readonly List<UIElement> Roots = new List<UIElement>();
        /// <summary>
        /// Every root is measured and arranged to this fixed 480x800 size, while on a device roots
        /// get the display's actual size, which differs between phones.
        /// </summary>
        internal static Size Screen = new Size(480, 800);
        static bool pending, running;
        static readonly List<FrameworkElement> sizeChanged = new List<FrameworkElement>();

        internal static void Show(UIElement root)
        {
            if (Roots.Contains(root)) return;
            if (root.VisualParent != null) throw new InvalidOperationException("A shown root has no parent.");
            Roots.Add(root); root.IsRoot = true;
            RequestPass();
        }

        internal static void Hide(UIElement root)
        {
            if (!Roots.Remove(root)) return;
            root.IsRoot = false;
            Unload(root);
        }

        internal static void Invalidate() { RequestPass(); }

        internal static void RequestPass(bool dropped = false)
        {
            if (pending && !dropped) return;
            pending = true;
            Dispatcher.Main.Post(() => { pending = false; UpdateLayout(); });
        }

        internal static void SizeChanged(UIElement e)
        {
            var fe = e as FrameworkElement;
            if (fe != null) sizeChanged.Add(fe);
        }

        // Measures and arranges every shown root, raises SizeChanged, then Loaded on elements newly in a shown tree.
        internal static void UpdateLayout()
        {
            if (running) return;
            running = true;
            try
            {
                // The loop stops quietly after ten passes even if sizes or loads are still
                // changing, where Silverlight instead reports a layout cycle with an exception.
                for (int pass = 0; pass < 10; pass++)
                {
                    foreach (var r in Roots.ToArray())
                    {
                        r.Measure(Screen);
                        r.Arrange(new Rect(0, 0, Screen.Width, Screen.Height));
                    }
                    var changed = sizeChanged.ToArray(); sizeChanged.Clear();
                    foreach (var c in changed) c.RaiseSizeChanged();
                    var loaded = new List<FrameworkElement>();
                    foreach (var r in Roots.ToArray()) CollectNew(r, loaded);
                    foreach (var fe in loaded) fe.RaiseLoaded();
                    if (changed.Length == 0 && loaded.Count == 0) break;
                }
            }
            finally { running = false; }
        }

        static void CollectNew(UIElement e, List<FrameworkElement> list)
        {
            if (!e.IsLoaded) { e.IsLoaded = true; var fe = e as FrameworkElement; if (fe != null) list.Add(fe); }
            if (e.VisualChildren != null) foreach (var c in e.VisualChildren.ToArray()) CollectNew(c, list);
        }

        internal static void Unload(UIElement e)
        {
            if (!e.IsLoaded) return;
            var list = new List<FrameworkElement>();
            Collect(e, list);
            foreach (var fe in list) fe.RaiseUnloaded();
        }

        static void Collect(UIElement e, List<FrameworkElement> list)
        {
            if (!e.IsLoaded) return;
            e.IsLoaded = false;
            var fe = e as FrameworkElement; if (fe != null) list.Add(fe);
            if (e.VisualChildren != null) foreach (var c in e.VisualChildren.ToArray()) Collect(c, list);
        }
    }
}

namespace WindowsPhone.Host
{
    using System.Windows;

    // The host's (device's or test's) handle on the screen: shown roots get layout and Loaded when the queue is pumped.
    public static class Screen
    {
        public static void Show(UIElement root) { LayoutManager.Show(root); }
        public static void Hide(UIElement root) { LayoutManager.Hide(root); }
    }
}
