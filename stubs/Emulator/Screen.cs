// Stand-in for the phone's screen: prints the shown page's element tree as text and finds elements by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Emulator
{
    static class Screen
    {
        /// <summary>
        /// Prints at most this many items of a list, then its item count, where a real screen shows
        /// whatever fits in its view.
        /// </summary>
        const int MaxItems = 60;

        // ---- reflection over the controls' public members, so any control library prints alike ----
        public static object P(object o, string name)
        {
            if (o == null) return null;
            PropertyInfo p = o.GetType().GetProperties().FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
            return p == null ? null : p.GetValue(o);
        }

        public static bool Has(object o, string name) { return o != null && o.GetType().GetProperties().Any(x => x.Name == name); }

        public static bool Is(object o, string typeName)
        {
            for (Type t = o == null ? null : o.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
            return false;
        }

        public static IEnumerable<DependencyObject> Children(DependencyObject o)
        {
            int n = VisualTreeHelper.GetChildrenCount(o);
            for (int i = 0; i < n; i++) yield return VisualTreeHelper.GetChild(o, i);
        }

        /// <summary>
        /// Only Visibility counts here, so an element with zero Opacity or clipped away is printed
        /// and found, though a real screen would not show it.
        /// </summary>
        static bool Visible(DependencyObject o)
        {
            var u = o as UIElement;
            return u == null || u.Visibility == Visibility.Visible;
        }

        static string Name(object o) { var fe = o as FrameworkElement; return fe == null ? "" : fe.Name ?? ""; }

        // ---- lists ----
        public static bool IsList(object o)
        {
            return o is ItemsControl && !Is(o, "Pivot") && !Is(o, "ListPicker") && !Is(o, "ContextMenu");
        }

        public static IList Items(object list)
        {
            var src = P(list, "Items") as IEnumerable ?? P(list, "ItemsSource") as IEnumerable;
            return src == null ? new object[0] : src.Cast<object>().ToList();
        }

        // The visible realized containers of a list's items, top to bottom, by item index: the generator's, else the topmost
        // element under the list that is an item, shows one as its Content or has one as its own DataContext.
        public static List<KeyValuePair<int, DependencyObject>> Containers(DependencyObject list, IList items)
        {
            var result = new List<KeyValuePair<int, DependencyObject>>();
            Collect((ItemsControl)list, list, items, result);
            return result.OrderBy(c => At(c.Value).Y).ThenBy(c => At(c.Value).X).ToList();
        }

        static void Collect(ItemsControl list, DependencyObject o, IList items, List<KeyValuePair<int, DependencyObject>> found)
        {
            foreach (DependencyObject c in Children(o).Where(Visible))
            {
                var fe = c as FrameworkElement;
                int i = list.ItemContainerGenerator.IndexFromContainer(c);
                if (i < 0 && fe != null) i = IndexOf(items, fe, found);
                if (i < 0 && fe != null && (c is ContentControl || c is ContentPresenter)) i = IndexOf(items, P(c, "Content"), found);
                if (i < 0 && fe != null && fe.DataContext != null && !Equals(fe.DataContext, P(o, "DataContext"))) i = IndexOf(items, fe.DataContext, found);
                if (i >= 0) found.Add(new KeyValuePair<int, DependencyObject>(i, c));
                else Collect(list, c, items, found);
            }
        }

        static Point At(DependencyObject o) { var u = o as UIElement; return u == null ? new Point() : u.TransformToVisual(null).Transform(new Point()); }

        // The first index of the item not yet taken by a container.
        static int IndexOf(IList items, object item, List<KeyValuePair<int, DependencyObject>> found)
        {
            if (item == null) return -1;
            for (int i = 0; i < items.Count; i++) if (Equals(items[i], item) && !found.Any(f => f.Key == i)) return i;
            return -1;
        }

        // ---- addressing: name, name[i], name[i]/name ... ----
        public static DependencyObject Find(DependencyObject root, string address)
        {
            if (address.StartsWith("\"") && address.LastIndexOf('"') > 0)
            {
                // "TEXT" or "TEXT"[i]: the first (i-th) shown unnamed button with that text.
                int q = address.LastIndexOf('"');
                string text = address.Substring(1, q - 1), rest = address.Substring(q + 1);
                DependencyObject b = Shown(root).Where(o => o is System.Windows.Controls.Primitives.ButtonBase && Name(o) == "" && Equals(P(o, "Content"), text))
                    .ElementAtOrDefault(rest.StartsWith("[") ? int.Parse(rest.Trim('[', ']')) : 0);
                if (b == null) throw new UsageException("no button " + address);
                return b;
            }
            DependencyObject scope = root;
            foreach (string seg in address.Split('/'))
            {
                string name = seg; int index = -1;
                int b = seg.IndexOf('[');
                if (b >= 0) { name = seg.Substring(0, b); index = int.Parse(seg.Substring(b + 1).TrimEnd(']')); }
                // A name on the page finds only a shown element; inside a list item or control, any.
                DependencyObject e = name == "" ? scope : scope == root ? Shown(root).FirstOrDefault(o => o != root && Name(o) == name) : ByName(scope, name);
                if (e == null) throw new UsageException("no element named " + name);
                if (index >= 0)
                {
                    if (!IsList(e)) throw new UsageException(name + " is not a list");
                    IList items = Items(e);
                    if (index >= items.Count) throw new UsageException(name + " has " + items.Count + " items");
                    e = Containers(e, items).Where(c => c.Key == index).Select(c => c.Value).FirstOrDefault();
                    if (e == null) throw new UsageException(name + "[" + index + "] is not shown");
                }
                scope = e;
            }
            return scope;
        }

        static IEnumerable<DependencyObject> Shown(DependencyObject o)
        {
            if (!Visible(o)) yield break;
            yield return o;
            foreach (DependencyObject c in Children(o)) foreach (DependencyObject d in Shown(c)) yield return d;
        }

        static DependencyObject ByName(DependencyObject scope, string name)
        {
            DependencyObject hidden = null;
            var stack = new Stack<DependencyObject>(); stack.Push(scope);
            while (stack.Count > 0)
            {
                DependencyObject o = stack.Pop();
                if (o != scope && Name(o) == name) { if (Visible(o)) return o; if (hidden == null) hidden = o; }
                foreach (DependencyObject c in Children(o).Reverse()) stack.Push(c);
            }
            var fe = scope as FrameworkElement;
            return hidden ?? (fe == null ? null : fe.FindName(name) as DependencyObject);
        }

        // ---- printing ----
        public static string Print(DependencyObject root)
        {
            var sb = new StringBuilder();
            Walk(root, 0, sb);
            return sb.ToString();
        }

        static void Walk(DependencyObject o, int depth, StringBuilder sb)
        {
            if (!Visible(o)) return;
            string text = Describe(o);
            string name = Name(o);
            bool show = name != "" || text != null && text != "\"\"" || depth == 0;
            if (show) sb.Append(' ', depth * 2).Append((name + " " + o.GetType().Name).TrimStart()).Append(text == null ? "" : " " + text).AppendLine();
            int d = show ? depth + 1 : depth;
            if (Is(o, "Pivot"))
            {
                var item = P(o, "SelectedItem") as DependencyObject;
                if (item != null) foreach (DependencyObject c in Children(item)) Walk(c, d, sb);
                return;
            }
            if (IsList(o)) { PrintItems(o, d, sb); return; }
            if (text != null && !(o is ContentControl && P(o, "Content") is UIElement) && !(o is UserControl)) return;
            if (Is(o, "ListPicker") || Has(o, "DataSource")) return;
            foreach (DependencyObject c in Children(o)) Walk(c, d, sb);
        }

        // The items shown: the visible realized containers (of a virtualizing list, those in its view); the count when not all print.
        static void PrintItems(DependencyObject list, int depth, StringBuilder sb)
        {
            IList items = Items(list);
            var shown = Containers(list, items);
            // When every item has a visible container, all of them print, including those scrolled
            // out of the viewer, which a real screen would not show.
            bool all = shown.Count == items.Count;
            if (!all) shown = shown.Where(c => InView(list, c.Value)).ToList();
            object selected = P(list, "SelectedItem");
            foreach (var c in shown.Take(MaxItems))
            {
                sb.Append(' ', depth * 2).Append(selected != null && Equals(selected, items[c.Key]) ? "*[" : "[").Append(c.Key).Append("] ").AppendLine(Flat(c.Value));
            }
            if (!all || shown.Count > MaxItems) sb.Append(' ', depth * 2).AppendLine("(" + items.Count + " items)");
        }

        // A virtualizing list shows the containers in the view of its scroll viewer.
        static bool InView(DependencyObject list, DependencyObject c)
        {
            for (DependencyObject p = VisualTreeHelper.GetParent(c); p != null && p != list; p = VisualTreeHelper.GetParent(p))
            {
                var sv = p as ScrollViewer;
                if (sv == null) continue;
                Point a = At(c), b = At(sv);
                Size s = ((UIElement)c).RenderSize;
                // Only the nearest scroll viewer's bounds are checked, so other clipping by
                // ancestors or the page edge is ignored, unlike on a real screen.
                return a.Y - b.Y < sv.ActualHeight && a.Y - b.Y + s.Height > 0 && a.X - b.X < sv.ActualWidth && a.X - b.X + s.Width > 0;
            }
            return true;
        }

        // One line for a list item: its named elements and its texts.
        static string Flat(DependencyObject o)
        {
            var parts = new List<string>();
            Flat(o, parts, true);
            return string.Join(" ", parts);
        }

        static void Flat(DependencyObject o, List<string> parts, bool top)
        {
            if (!Visible(o)) return;
            string text = Describe(o), name = Name(o);
            if (name != "" && (text != null || o is Control)) parts.Add(name + (text == null ? "" : "=" + text));
            else if (text != null && text != "\"\"") parts.Add(text);
            if (IsList(o) && !top)
            {
                IList items = Items(o);
                parts.Add("(" + items.Count + " items)");
                return;
            }
            if (text != null && !(o is ContentControl && P(o, "Content") is UIElement)) return;
            foreach (DependencyObject c in Children(o)) Flat(c, parts, false);
        }

        // What an element shows: text, content, check state, image source, headers, selection.
        public static string Describe(object o)
        {
            var parts = new List<string>();
            if (Is(o, "Pivot"))
            {
                int sel = (int)(P(o, "SelectedIndex") ?? -1), i = 0;
                foreach (object it in Items(o)) { string h = Text(P(it, "Header") ?? Name(it)); parts.Add(i++ == sel ? "[" + h + "]" : h); }
                return string.Join(" | ", parts);
            }
            // A PasswordBox has no Text, so its Password prints in clear, where the phone shows
            // masking characters instead.
            if (o is TextBlock || o is TextBox || Is(o, "PasswordBox")) parts.Add(Quote((string)(P(o, "Text") ?? P(o, "Password"))));
            else if (o is ContentControl)
            {
                object c = P(o, "Content");
                if (c != null && !(c is UIElement) && P(o, "ContentTemplate") == null) parts.Add(Quote(Text(c)));
            }
            if (Has(o, "Header") && P(o, "Header") is string) parts.Add(Quote((string)P(o, "Header")));
            if (Has(o, "IsChecked") && !Is(o, "MenuItem")) { var v = P(o, "IsChecked") as bool?; parts.Add(v == true ? "[x]" : v == false ? "[ ]" : "[-]"); }
            // An image prints as its source address, not as its picture.
            if (o is Image) parts.Add("<" + Text(P(P(o, "Source"), "UriSource") ?? P(o, "Source")) + ">");
            if (Is(o, "ListPicker")) parts.Add("<" + ItemText(o, P(o, "SelectedItem")) + ">");
            if (Has(o, "DataSource") && P(o, "DataSource") != null) parts.Add("<" + ItemText(o, P(P(o, "DataSource"), "SelectedItem")) + ">");
            if (o is Control && !((Control)o).IsEnabled) parts.Add("(disabled)");
            if (FocusManager.GetFocusedElement() == o) parts.Add("(focus)");
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        // An item as its owner's item template shows it, else its text.
        static string ItemText(object owner, object item)
        {
            var t = P(owner, "ItemTemplate") as DataTemplate;
            var fe = t == null || item == null ? null : t.LoadContent() as FrameworkElement;
            if (fe == null) return Text(item);
            fe.DataContext = item;
            string s = Flat(fe);
            return s == "" ? Text(item) : s;
        }

        static string Text(object o) { return o == null ? "" : o.ToString(); }

        /// <summary>
        /// Line breaks become a literal \n, so text the phone shows on several lines prints on one.
        /// </summary>
        static string Quote(string s) { return "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\""; }
    }
}
