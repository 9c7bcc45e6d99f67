/*
 * Checks StarRatingControl through the app, where a tapped star on the country edit page is saved
 * to the country's HumanDevelIndex and shown again on reopening, and directly, by templating a
 * read-only control and touching a star. Star finds a named Path in the visual tree, and Rating
 * reads the control on the current page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DorbeTro;
using Emulator;
using Xunit;

namespace MyUnits.Tests
{
    // The star rating on the country page (default template from the program's Themes/generic.xaml).
    public class StarRatingTests
    {
        /// <summary>
        /// Depth-first search returning the first Path with the given name, or null when no
        /// descendant matches.
        /// </summary>
        static Path Star(DependencyObject e, string name)
        {
            var p = e as Path;
            if (p != null && p.Name == name) return p;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
            {
                var found = Star(VisualTreeHelper.GetChild(e, i), name);
                if (found != null) return found;
            }
            return null;
        }

        static double Rating(Phone phone) { return ((StarRatingControl)phone.Find("starRatingControl_HumanDevelIndex")).Rating; }

        [Fact]
        public void TappedStarIsSavedAsTheCountrysIndexAndShownAgain()
        {
            var phone = TestPhone.Start();
            // Every seeded country's index must fit the five-star scale.
            Assert.All(GlobalVars.countryList, c => Assert.InRange(c.HumanDevelIndex, 0m, 5m));
            phone.Do("menu InfoListBox[2] edit");
            Assert.Equal(5.0, Rating(phone));
            // Star4 sets the rating to 4, which is saved as 4m.
            phone.Do("tap starRatingControl_HumanDevelIndex/Star4");
            phone.Answer("ok");
            phone.Do("appbar save");

            // Checked on the live phone and again after a restart on the kept store, so the value
            // is shown to persist.
            Action<Phone> reopened = p =>
            {
                p.Do("tap InfoListBox[2]");
                Assert.Equal("France", GlobalVars.currentCountry.Name);
                Assert.Equal(4m, GlobalVars.currentCountry.HumanDevelIndex);
                Assert.Equal(4.0, Rating(p));
            };
            reopened(phone);
            reopened(TestPhone.Start(reset: false));
        }

        [Fact]
        public void ReadOnlyControlIgnoresTaps()
        {
            var control = new StarRatingControl { IsReadOnly = true, Rating = 3 };
            // Applying the template creates the star Paths that Star searches for.
            Assert.True(control.ApplyTemplate());
            InputHost.Touch(Star(control, "Star5"));
            Assert.Equal(3.0, control.Rating);
        }
    }
}
