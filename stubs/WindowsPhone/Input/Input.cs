// Stand-in for Silverlight's System.Windows.Input: input event args, keys, focus, input scopes, and the host's way to raise input.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point Screen;
        /// <summary>
        /// Only layout offsets are used, so render transforms on relativeTo are ignored, unlike
        /// Silverlight.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return Relative(Screen, relativeTo); }

        internal static Point Relative(Point screen, UIElement to)
        {
            if (to == null) return screen;
            var o = to.ScreenOffset();
            return new Point(screen.X - o.X, screen.Y - o.Y);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs, IHandled
    {
        public bool Handled { get; set; }
    }

    public sealed class GestureEventArgs : RoutedEventArgs, IHandled
    {
        internal Point Screen;
        public bool Handled { get; set; }
        public Point GetPosition(UIElement relativeTo) { return MouseEventArgs.Relative(Screen, relativeTo); }
    }

    public sealed class ManipulationDelta
    {
        public Point Scale { get; internal set; }
        public Point Translation { get; internal set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs, IHandled
    {
        /// <summary>
        /// Unlike Silverlight, these args carry no ManipulationContainer or ManipulationOrigin.
        /// </summary>
        public bool Handled { get; set; }
    }

    public sealed class ManipulationDeltaEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; internal set; }
        public ManipulationDelta DeltaManipulation { get; internal set; }
        public ManipulationDelta CumulativeManipulation { get; internal set; }
    }

    public sealed class ManipulationCompletedEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
        public UIElement ManipulationContainer { get; internal set; }
        public Point ManipulationOrigin { get; internal set; }
        public ManipulationDelta TotalManipulation { get; internal set; }
    }

    /// <summary>
    /// Only Enter is named here, while Silverlight's Key has many more members.
    /// </summary>
    public enum Key { Enter = 3 }

    public sealed class KeyEventArgs : RoutedEventArgs, IHandled
    {
        public bool Handled { get; set; }
        public Key Key { get; internal set; }
    }

    public static class FocusManager
    {
        static object focused;
        public static object GetFocusedElement() { return focused; }

        internal static void SetFocus(Control c)
        {
            if (focused == c) return;
            var old = focused as UIElement;
            focused = c;
            if (old != null) old.RaiseInput(InputKind.LostFocus, new RoutedEventArgs());
            if (c != null) c.RaiseInput(InputKind.GotFocus, new RoutedEventArgs());
        }
    }

    public enum InputScopeNameValue { Number = 29 }

    public sealed class InputScopeName
    {
        public InputScopeName() { }
        public InputScopeNameValue NameValue { get; set; }
    }

    public sealed class InputScope
    {
        readonly List<InputScopeName> names = new List<InputScopeName>();
        public System.Collections.IList Names { get { return names; } }
    }

    // The host's (device's or test's) way to raise input on an element; each event routes up the visual tree.
    public static class InputHost
    {
        static Point Center(UIElement e) { var b = e.ScreenBounds(); return new Point(b.X + b.Width / 2, b.Y + b.Height / 2); }

        public static bool MouseLeftButtonDown(UIElement e, Point? at = null) { return Raise(e, InputKind.MouseLeftButtonDown, new MouseButtonEventArgs { Screen = at ?? Center(e) }); }
        public static bool MouseLeftButtonUp(UIElement e, Point? at = null) { return Raise(e, InputKind.MouseLeftButtonUp, new MouseButtonEventArgs { Screen = at ?? Center(e) }); }
        public static bool Tap(UIElement e, Point? at = null) { return Raise(e, InputKind.Tap, new GestureEventArgs { Screen = at ?? Center(e) }); }
        public static bool DoubleTap(UIElement e, Point? at = null) { return Raise(e, InputKind.DoubleTap, new GestureEventArgs { Screen = at ?? Center(e) }); }
        public static bool Hold(UIElement e, Point? at = null) { return Raise(e, InputKind.Hold, new GestureEventArgs { Screen = at ?? Center(e) }); }
        public static bool KeyDown(UIElement e, Key key) { return Raise(e, InputKind.KeyDown, new KeyEventArgs { Key = key }); }
        public static bool KeyUp(UIElement e, Key key) { return Raise(e, InputKind.KeyUp, new KeyEventArgs { Key = key }); }

        // A touch on an element as the phone reports it: button down, button up, then Tap.
        public static void Touch(UIElement e, Point? at = null)
        {
            var p = at ?? Center(e);
            MouseLeftButtonDown(e, p); MouseLeftButtonUp(e, p); Tap(e, p);
        }

        // A pinch (scale > 1 spreads) or a drag (translation) as started, one delta and completed.
        public static void Manipulate(UIElement e, double scale, Point translation, Point? at = null)
        {
            var b = e.ScreenBounds();
            var p = at ?? Center(e);
            p = new Point(p.X - b.X, p.Y - b.Y);   // the origin is relative to the container
            Raise(e, InputKind.ManipulationStarted, new ManipulationStartedEventArgs());
            var d = new ManipulationDelta { Scale = new Point(scale, scale), Translation = translation };
            Raise(e, InputKind.ManipulationDelta, new ManipulationDeltaEventArgs { ManipulationContainer = e, ManipulationOrigin = p, DeltaManipulation = d, CumulativeManipulation = d });
            Raise(e, InputKind.ManipulationCompleted, new ManipulationCompletedEventArgs { ManipulationContainer = e, ManipulationOrigin = p, TotalManipulation = d });
        }

        public static bool Type(TextBox box, string text) { return box.Type(text); }
        public static bool Focus(Control c) { return c.Focus(); }
        public static void Blur() { FocusManager.SetFocus(null); }

        static bool Raise(UIElement e, InputKind kind, RoutedEventArgs args)
        {
            e.RaiseInput(kind, args);
            var h = args as IHandled;
            return h != null && h.Handled;
        }
    }
}
