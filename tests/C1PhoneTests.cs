using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using C1.Phone;
using WindowsPhone.Host;
using Xunit;

namespace MyUnits.Tests
{
    // Jobs 27-31: the C1.Phone controls with their default templates from the program's Themes/generic.xaml, shown on the screen.
    [Collection("Phone screen")]
    public class C1PhoneTests : IDisposable
    {
        readonly List<UIElement> shown = new List<UIElement>();

        // The selectors ask the application's root visual for the phone's language, as on the phone.
        public C1PhoneTests() { if (Application.Current == null) new Application(); }

        public void Dispose()
        {
            foreach (var root in shown) Screen.Hide(root);
            Pump();
        }

        static void Pump() { Dispatcher.Main.ProcessQueue(); }

        T Show<T>(T root) where T : UIElement
        {
            shown.Add(root);
            Screen.Show(root);
            Pump();
            return root;
        }

        // The visible elements under e.
        static IEnumerable<DependencyObject> Tree(DependencyObject e)
        {
            if (((UIElement)e).Visibility != Visibility.Visible) yield break;
            yield return e;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
                foreach (var d in Tree(VisualTreeHelper.GetChild(e, i))) yield return d;
        }

        static T Part<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            return Tree(root).OfType<T>().First(e => e.Name == name);
        }

        static string Text(DependencyObject e)
        {
            return string.Join(" ", Tree(e).OfType<TextBlock>().Select(t => t.Text));
        }

        // The visible containers of a looping list, top to bottom, by their text.
        static List<string> Shown(C1LoopingList list)
        {
            return Tree(list).OfType<C1LoopingListItem>().Select(i => Text(i)).ToList();
        }

        // Taps a list (expanding it), then the item whose text starts with the given words.
        static void Pick(C1LoopingList list, string text)
        {
            InputHost.Tap(Tree(list).OfType<C1LoopingListItem>().First());
            Pump();
            InputHost.Tap(Tree(list).OfType<C1LoopingListItem>().First(i => Text(i) == text || Text(i).StartsWith(text + " ")));
            Pump();
        }

        // Drags a list by a number of items (up: later items).
        static void Drag(C1LoopingList list, int items)
        {
            var height = Tree(list).OfType<C1LoopingListItem>().First().RenderSize.Height;
            InputHost.Manipulate(list, 1, new Point(0, -items * height));
            Pump();
        }

        static C1DateSelector DateSelector(string culture, DateTime date)
        {
            return new C1DateSelector { Language = XmlLanguage.GetLanguage(culture), SelectedDate = date };
        }

        [Fact]
        public void DateSelectorPicksADate()
        {
            var selector = Show(DateSelector("en-US", new DateTime(2024, 1, 31)));
            var months = Part<C1LoopingList>(selector, "MonthsList");
            var days = Part<C1LoopingList>(selector, "DaysList");
            Assert.Equal(new[] { "1 January" }, Shown(months));
            Assert.Equal("31 Wednesday", Shown(days).Single());

            Pick(months, "2");
            Assert.Equal(new DateTime(2024, 2, 29), selector.SelectedDate);
            Assert.Equal(29, days.Items.Count);
            Drag(days, -15);
            Assert.Equal(new DateTime(2024, 2, 14), selector.SelectedDate);
            Assert.Equal("12 Monday,13 Tuesday,14 Wednesday,15 Thursday,16 Friday", string.Join(",", Shown(days)));

            InputHost.Tap(Tree(months).OfType<C1LoopingListItem>().First());
            Pump();
            Assert.True(months.IsExpanded);
            Assert.Equal(new[] { "14 Wednesday" }, Shown(days));
        }

        static C1ListBox ListBox(int count)
        {
            return new C1ListBox { ItemHeight = 80, ViewportPreviewGap = 1, ItemsSource = Enumerable.Range(0, count).Select(i => "Item " + i).ToList() };
        }

        static Dictionary<string, C1ListBoxItemState> Realized(C1ListBox list)
        {
            return Tree(list).OfType<C1ListBoxItem>().ToDictionary(i => (string)i.Content, i => i.State);
        }

        [Fact]
        public void ListBoxRecyclesContainersAndPreviewsWhileScrolling()
        {
            var list = Show(ListBox(100));
            var containers = new HashSet<object>();
            int unloading = 0, offsetChanges = 0;
            list.ItemContainerLoaded += (s, e) => containers.Add(s);
            list.ItemContainerUnloading += (s, e) => unloading++;
            list.VerticalOffsetChanged += (s, e) => offsetChanges++;
            var realized = Realized(list);
            Assert.Equal(20, realized.Count);
            Assert.Equal(C1ListBoxItemState.Full, realized["Item 14"]);
            Assert.Equal(C1ListBoxItemState.Preview, realized["Item 15"]);

            list.ScrollToVerticalOffset(4000);
            Pump();
            Assert.True(list.IsScrolling);
            Assert.Equal(1, offsetChanges);
            realized = Realized(list);
            Assert.Equal(Enumerable.Range(40, 30).Select(i => "Item " + i), realized.Keys.OrderBy(k => int.Parse(k.Substring(5))));
            Assert.All(realized.Values, v => Assert.Equal(C1ListBoxItemState.Preview, v));
            Assert.True(unloading >= 20);
            Assert.True(containers.Count <= 30);

            Dispatcher.Main.AdvanceTime(TimeSpan.FromSeconds(1));
            realized = Realized(list);
            Assert.False(list.IsScrolling);
            Assert.Equal(C1ListBoxItemState.Full, realized["Item 45"]);
            Assert.Equal(C1ListBoxItemState.Preview, realized["Item 44"]);
            Assert.Equal(C1ListBoxItemState.Full, realized["Item 64"]);
            Assert.Equal(C1ListBoxItemState.Preview, realized["Item 65"]);
            var item = Tree(list).OfType<C1ListBoxItem>().First(i => (string)i.Content == "Item 45");
            Assert.Equal("Item 45", Text(item));

            var tapped = new List<object>();
            list.ItemTap += (s, e) => tapped.Add(((C1ListBoxItem)s).Content);
            list.ItemHold += (s, e) => tapped.Add("hold " + ((C1ListBoxItem)s).Content);
            InputHost.Tap(list, new Point(100, 130));
            InputHost.Hold(list, new Point(100, 770));
            Assert.Equal(new object[] { "Item 51", "hold Item 59" }, tapped);
        }
    }
}
