using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DorbeTro;
using Xunit;

namespace MyUnits.Tests
{
    // Job 32: the star rating control with its default template from the program's Themes/generic.xaml.
    public class StarRatingTests
    {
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

        [Fact]
        public void TapOnStarSetsRating()
        {
            var control = new StarRatingControl();
            Assert.True(control.ApplyTemplate());
            Assert.Equal(0.0, control.Rating);

            InputHost.Touch(Star(control, "Star4"));
            Assert.Equal(4.0, control.Rating);
        }

        [Fact]
        public void ReadOnlyControlIgnoresTaps()
        {
            var control = new StarRatingControl { IsReadOnly = true, Rating = 3 };
            Assert.True(control.ApplyTemplate());
            InputHost.Touch(Star(control, "Star5"));
            Assert.Equal(3.0, control.Rating);
        }
    }
}
