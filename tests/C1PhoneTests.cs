/*
 * Tests for the C1.Phone date and time selectors, looping lists and zooming list box: each control
 * is put on the screen host, the main dispatcher queue is pumped, and results are read back from
 * the visible visual tree. Show records every root so Dispose can hide them all and pump once
 * more. Every input or property change is followed by Pump, so queued layout and event work has
 * run before an assertion. Tree, Part, Text and Shown look only at visible elements, so collapsed
 * parts of a template drop out of every check. The constructor makes sure an Application exists
 * and sets both thread cultures to invariant before any control is built.
 */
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
    // The C1.Phone controls with their default templates from the program's Themes/generic.xaml, shown on the screen.
    public class C1PhoneTests : IDisposable
    {
        /// <summary>
        /// Every root passed to Show, in the order shown; Dispose hides each of them.
        /// </summary>
        readonly List<UIElement> shown = new List<UIElement>();

        // The selectors ask the application's root visual for the phone's language, as on the phone.
        // A selector's culture falls back to the thread's, which a device test may have set: the tests pin it.
        public C1PhoneTests()
        {
            // Only creates an Application when none exists, so tests in the same process share the
            // first one.
            if (Application.Current == null) new Application();
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            // Pumping after the hides lets the queued unload work finish before the next test
            // shows its controls.
            foreach (var root in shown) Screen.Hide(root);
            Pump();
        }

        static void Pump() { Dispatcher.Main.ProcessQueue(); }

        /// <summary>
        /// Returns the root so a test can build, show and keep the control in one expression.
        /// </summary>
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
            // A non-Visible element ends the walk for its whole subtree. The walk is depth-first
            // with the parent before its children in child-index order, which is the order Text
            // and Shown report. The cast assumes every visual child is a UIElement.
            if (((UIElement)e).Visibility != Visibility.Visible) yield break;
            yield return e;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
                foreach (var d in Tree(VisualTreeHelper.GetChild(e, i))) yield return d;
        }

        static T Part<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            // First throws InvalidOperationException when no visible element of type T has that
            // name, which fails the test.
            return Tree(root).OfType<T>().First(e => e.Name == name);
        }

        static string Text(DependencyObject e)
        {
            // Joins every visible TextBlock in tree order with single spaces; a day container
            // holding "31" and "Wednesday" gives "31 Wednesday".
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
            // The first tap goes to the first visible container, which expands a collapsed list so
            // that the other items become visible and tappable.
            InputHost.Tap(Tree(list).OfType<C1LoopingListItem>().First());
            Pump();
            // Matches the whole text or the text followed by a space, so "2" picks "2 February"
            // but not "12 December" or "20".
            InputHost.Tap(Tree(list).OfType<C1LoopingListItem>().First(i => Text(i) == text || Text(i).StartsWith(text + " ")));
            Pump();
        }

        // Drags a list by a number of items (up: later items).
        static void Drag(C1LoopingList list, int items)
        {
            // Uses the first container's height as the step, so a move of -items times that height
            // takes the list forward by items; with items = -15 the list moves back fifteen
            // entries.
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
            // Collapsed, each list shows only its selected entry: the month number with its name,
            // the day number with its weekday.
            Assert.Equal(new[] { "1 January" }, Shown(months));
            Assert.Equal("31 Wednesday", Shown(days).Single());

            // Picking February from January 31 2024 clamps the day to 29, the last day of that
            // leap-year February, and the days list shrinks to 29 entries.
            Pick(months, "2");
            Assert.Equal(new DateTime(2024, 2, 29), selector.SelectedDate);
            Assert.Equal(29, days.Items.Count);
            // Moving the days back fifteen steps from 29 gives 14; the settled list then shows
            // five days, two on each side of the selection.
            Drag(days, -15);
            Assert.Equal(new DateTime(2024, 2, 14), selector.SelectedDate);
            Assert.Equal("12 Monday,13 Tuesday,14 Wednesday,15 Thursday,16 Friday", string.Join(",", Shown(days)));

            // Expanding the months list leaves the days list showing only its selected day again.
            InputHost.Tap(Tree(months).OfType<C1LoopingListItem>().First());
            Pump();
            Assert.True(months.IsExpanded);
            Assert.Equal(new[] { "14 Wednesday" }, Shown(days));
        }

        static C1ListBox ListBox(int count)
        {
            // 100 string items "Item 0" to "Item 99", each 80 pixels tall, so item n starts at n *
            // 80 in unzoomed content.
            return new C1ListBox { ItemHeight = 80, ViewportPreviewGap = 1, ItemsSource = Enumerable.Range(0, count).Select(i => "Item " + i).ToList() };
        }

        static Dictionary<string, C1ListBoxItemState> Realized(C1ListBox list)
        {
            // ToDictionary throws on a repeated content, so this also proves that no two visible
            // containers show the same item.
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
            // Before any scroll 20 containers exist: Item 14 is drawn full and Item 15 only as a
            // preview.
            Assert.Equal(20, realized.Count);
            Assert.Equal(C1ListBoxItemState.Full, realized["Item 14"]);
            Assert.Equal(C1ListBoxItemState.Preview, realized["Item 15"]);

            // 4000 / 80 = 50, so Item 50 is at the top of the viewport after this scroll.
            list.ScrollToVerticalOffset(4000);
            Pump();
            Assert.True(list.IsScrolling);
            Assert.Equal(1, offsetChanges);
            realized = Realized(list);
            // The keys are sorted by the number after the five characters "Item ", because
            // dictionary order is not defined; while scrolling, items 40 to 69 are realized.
            Assert.Equal(Enumerable.Range(40, 30).Select(i => "Item " + i), realized.Keys.OrderBy(k => int.Parse(k.Substring(5))));
            Assert.All(realized.Values, v => Assert.Equal(C1ListBoxItemState.Preview, v));
            // At least 20 unloads means every first-screen container left its item, and at most 30
            // distinct loaded containers means containers were reused rather than created for each
            // of the 30 items.
            Assert.True(unloading >= 20);
            Assert.True(containers.Count <= 30);

            // Moving the dispatcher clock one second lets the scroll settle; afterwards Items 45
            // to 64 are full and their neighbours 44 and 65 stay previews.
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
            // At offset 4000 a tap at y = 130 hits (4000 + 130) / 80 = 51.6, Item 51, and a hold
            // at y = 770 hits 4770 / 80 = 59.6, Item 59.
            InputHost.Tap(list, new Point(100, 130));
            InputHost.Hold(list, new Point(100, 770));
            Assert.Equal(new object[] { "Item 51", "hold Item 59" }, tapped);
        }

        [Fact]
        public void ListBoxZooms()
        {
            var list = Show(ListBox(100));
            bool zooming = false;
            // Latches true if IsZooming was ever reported true, so the check still passes after
            // zooming has ended.
            list.PropertyChanged += (s, e) => zooming |= e.PropertyName == "IsZooming" && list.IsZooming;
            // A pinch to factor 2 around (240, 400) keeps that point under the fingers: 400 * 2 -
            // 400 = 400 is the new vertical offset.
            InputHost.Manipulate(list, 2, new Point(), new Point(240, 400));
            Pump();
            Assert.True(zooming);
            Assert.False(list.IsZooming);
            Assert.Equal(2, list.ActualZoom);
            Assert.Equal(400, Part<ScrollViewer>(list, "ScrollViewer").VerticalOffset);
            // With 160-pixel items at offset 400, y = 0 maps to 400 / 160 = 2.5, index 2, and y =
            // 100 to 500 / 160 = 3.1, index 3; a point above the content gives -1.
            Assert.Equal(2, list.GetIndexAt(new Point(10, 0)));
            Assert.Equal(3, list.GetIndexAt(new Point(10, 100)));
            Assert.Equal(-1, list.GetIndexAt(new Point(10, -1000)));

            // A double tap returns zoom 2 to 1, and a second double tap brings it back to 2.
            InputHost.DoubleTap(list, new Point(240, 400));
            Pump();
            Assert.Equal(1, list.ActualZoom);
            InputHost.DoubleTap(list, new Point(0, 0));
            Pump();
            Assert.Equal(2, list.ActualZoom);

            int done = 0;
            // Each call runs its callback once its work is done; done reaching 2 after the pumps
            // shows that both ran, and BringIndexIntoView leaves the zoom at 0.5.
            list.ZoomAnimation(0.5, new Point(), () => done++);
            Pump();
            Assert.Equal(0.5, list.ActualZoom);
            list.BringIndexIntoView(50, Rect.Empty, () => done++);
            Pump();
            Assert.Equal(2, done);
            Assert.Equal(0.5, list.ActualZoom);
            Assert.Equal(50, list.GetIndexAt(new Point(100, 400)));
        }

        static C1TimeSelector TimeSelector(string culture, TimeSpan time)
        {
            return new C1TimeSelector { Language = XmlLanguage.GetLanguage(culture), SelectedTime = time };
        }

        [Fact]
        public void TimeSelectorFollowsTheCulturesClock()
        {
            // At 13:05 en-US uses a 12-hour list showing "1 05 PM"; moving the hours two steps
            // forward gives 3, and AM makes it 03:05.
            var us = Show(TimeSelector("en-US", new TimeSpan(13, 5, 0)));
            var hours = Part<C1LoopingList>(us, "HoursList");
            Assert.Equal(12, hours.Items.Count);
            Assert.Equal("1 05 PM", Text(us));
            Drag(hours, 2);
            Pick(Part<C1LoopingList>(us, "AMPMList"), "AM");
            Assert.Equal(new TimeSpan(3, 5, 0), us.SelectedTime);

            // de-DE uses a 24-hour list and no AM/PM list, so the text is just "13 05".
            var de = Show(TimeSelector("de-DE", new TimeSpan(13, 5, 0)));
            Assert.Equal(24, Part<C1LoopingList>(de, "HoursList").Items.Count);
            Assert.Equal("13 05", Text(de));
            // The minutes list loops: ten steps back from 05 give 55 without changing the hour.
            Drag(Part<C1LoopingList>(de, "MinutesList"), -10);
            Assert.Equal(new TimeSpan(13, 55, 0), de.SelectedTime);

            // A language changed while the selector is off screen: shown again, it has the new clock's hours.
            Screen.Hide(de);
            de.Language = XmlLanguage.GetLanguage("en-US");
            Show(de);
            // After the switch to en-US the hours are 12 again and 13:55 shows as 1 PM, with
            // SelectedTime unchanged.
            Assert.Equal(12, Part<C1LoopingList>(de, "HoursList").Items.Count);
            Assert.Equal("1 PM", Text(Part<C1LoopingList>(de, "HoursList")) + " " + Text(Part<C1LoopingList>(de, "AMPMList")));
            Assert.Equal(new TimeSpan(13, 55, 0), de.SelectedTime);

            // A tag the platform has no culture for falls back to en-US.
            Assert.Equal("1 05 PM", Text(Show(TimeSelector("verylongname", new TimeSpan(13, 5, 0)))));
        }

        [Fact]
        public void TwelveOClockShowsAsTwelve()
        {
            // The 12-hour list has no 0: noon shows as 12 PM and midnight as 12 AM.
            Assert.Equal("12 30 PM", Text(Show(TimeSelector("en-US", new TimeSpan(12, 30, 0)))));
            Assert.Equal("12 00 AM", Text(Show(TimeSelector("en-US", new TimeSpan(0, 0, 0)))));
        }

        [Fact]
        public void DateConvertersReadAndWriteInvariantDates()
        {
            var plain = new DateTimeTypeConverter();
            // The month-first text is read the same way whatever culture is passed, so de-DE does
            // not turn 03/14 into day 3 of month 14.
            Assert.Equal(new DateTime(2012, 3, 14), plain.ConvertFrom(null, CultureInfo.GetCultureInfo("de-DE"), "03/14/2012"));
            Assert.Equal("03/14/2012", plain.ConvertTo(null, null, new DateTime(2012, 3, 14), typeof(string)));
            // Null is written as an empty string, and an empty string is read back as null.
            Assert.Equal("", plain.ConvertTo(null, null, null, typeof(string)));
            Assert.Null(plain.ConvertFrom(null, null, ""));

            var nullable = new NullableDateTimeConverter();
            Assert.Equal(new DateTime(2012, 3, 14), nullable.ConvertFrom(null, null, "03/14/2012"));
            Assert.Null(nullable.ConvertFrom(null, null, ""));
            Assert.Null(nullable.ConvertFrom(null, null, null));
            Assert.Equal("03/14/2012", nullable.ConvertTo(null, null, new DateTime(2012, 3, 14), typeof(string)));
            // The nullable converter accepts null and strings only; an int gives
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => nullable.ConvertFrom(null, null, 5));
        }

        [Fact]
        public void DaysFollowTheMonthAndYear()
        {
            var selector = Show(DateSelector("en-US", new DateTime(2024, 2, 29)));
            var days = Part<C1LoopingList>(selector, "DaysList");
            // One year back from February 29 2024 clamps to February 28 2023, and the days list
            // shrinks to 28.
            Drag(Part<C1LoopingList>(selector, "YearsList"), -1);
            Assert.Equal(new DateTime(2023, 2, 28), selector.SelectedDate);
            Assert.Equal(28, days.Items.Count);
            // One month forward keeps day 28 and the list grows to March's 31 days.
            Drag(Part<C1LoopingList>(selector, "MonthsList"), 1);
            Assert.Equal(new DateTime(2023, 3, 28), selector.SelectedDate);
            Assert.Equal(31, days.Items.Count);

            selector.SelectedDate = new DateTime(2024, 1, 31);
            // Going through January 31 does not leave a clamped day behind; February 15 is index
            // 14 of the 29 days.
            selector.SelectedDate = new DateTime(2024, 2, 15);
            Assert.Equal(new DateTime(2024, 2, 15), selector.SelectedDate);
            Assert.Equal(29, days.Items.Count);
            Assert.Equal(14, days.SelectedIndex);
        }

        [Fact]
        public void ListsFollowTheCulturesDateOrderAndNames()
        {
            // Sorts the three list names by their Grid.Column, giving their left-to-right order on
            // screen.
            Func<C1DateSelector, string> order = d => string.Join(",", new[] { "YearsList", "MonthsList", "DaysList" }.OrderBy(n => (int)Part<C1LoopingList>(d, n).GetValue(Grid.ColumnProperty)));
            var de = Show(DateSelector("de-DE", new DateTime(2024, 2, 5)));
            Assert.Equal("DaysList,MonthsList,YearsList", order(de));
            // The text still follows tree order, years then months then days, because the lists
            // only change column, not place in the tree.
            Assert.Equal("2024 02 Februar 05 Montag", Text(de));
            Assert.Equal("MonthsList,DaysList,YearsList", order(Show(DateSelector("en-US", new DateTime(2024, 2, 5)))));
            Assert.Equal("YearsList,MonthsList,DaysList", order(Show(DateSelector("ja-JP", new DateTime(2024, 2, 5)))));
        }

        [Fact]
        public void ZoomStaysWithinItsLimits()
        {
            var list = Show(ListBox(100));
            // A pinch by 10 stops at 3 and one by 0.01 at 0.3.
            InputHost.Manipulate(list, 10, new Point(), new Point(240, 400));
            Pump();
            Assert.Equal(3, list.ActualZoom);
            InputHost.Manipulate(list, 0.01, new Point(), new Point(240, 400));
            Pump();
            Assert.Equal(0.3, list.ActualZoom);
            // Zoom 5 is capped at MaxZoom 3; MaxZoom NaN removes the cap and 5 applies.
            list.Zoom = new C1ZoomUnit(5);
            Assert.Equal(3, list.ActualZoom);
            list.MaxZoom = double.NaN;
            Assert.Equal(5, list.ActualZoom);

            // With zooming disabled, neither a pinch nor a double tap moves the zoom away from 5.
            list.ZoomMode = ZoomMode.Disabled;
            InputHost.Manipulate(list, 0.5, new Point(), new Point(240, 400));
            InputHost.DoubleTap(list);
            Pump();
            Assert.Equal(5, list.ActualZoom);
        }

        [Fact]
        public void ContainersAreReusedWhenTheItemsChange()
        {
            var list = Show(ListBox(100));
            var containers = new HashSet<object>();
            int unloading = 0;
            list.ItemContainerLoaded += (s, e) => containers.Add(s);
            list.ItemContainerUnloading += (s, e) => unloading++;
            var before = new HashSet<C1ListBoxItem>(Tree(list).OfType<C1ListBoxItem>());
            // Going from 100 items to 10 unloads all 20 old containers, and the 10 new items all
            // load into containers that existed before.
            list.ItemsSource = Enumerable.Range(0, 10).Select(i => "New " + i).ToList();
            Pump();
            Assert.Equal(20, unloading);
            Assert.Equal(10, containers.Count);
            Assert.True(containers.All(c => before.Contains((C1ListBoxItem)c)));
            Assert.Equal("New 0", Text(Tree(list).OfType<C1ListBoxItem>().First(i => (string)i.Content == "New 0")));
            // Ten items of 80 pixels end at 800, so a point at 801 lies past the last item and
            // gives -1.
            Assert.Equal(-1, list.GetIndexAt(new Point(10, 10 * 80 + 1)));
        }
    }
}
