using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace DorbeTro {
    /// <summary>
    /// The rating comes only from the five template stars, so taps set whole values 1 to 5; code or
    /// bindings may still set any double.
    /// </summary>
    public class StarRatingControl : Control {

        /// <summary>
        /// The dependency property object for exposing the rating.
        /// </summary>
        public static readonly DependencyProperty RatingProperty =
            DependencyProperty.Register(
                   "Rating",
                   typeof(double),
                   typeof(StarRatingControl), null);

        /// <summary>
        /// Initializes a new instance of the StarRatingControl class.
        /// </summary>
        public StarRatingControl() {
            // Identifies the key that locates the default styles for
            // this control. MSDN suggests always including this line in
            // your custom control constructor.
            DefaultStyleKey = typeof(StarRatingControl);
        }

        /// <summary>
        /// Exposed rating property. The develop uses this to grab the rating
        /// property. It is also used to set the state of the star rating control.
        /// </summary>
        public double Rating {
            // With no metadata given, an unset Rating reads as 0.0, which stands for no star
            // chosen.
            get { return (double)GetValue(RatingProperty); }
            set { SetValue(RatingProperty, value); }
        }

        /// <summary>
        /// Whether the control should be read only or not.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Method used to set up user interface event handlers.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // IsReadOnly is read only here, when the template is applied, so setting it later does
            // not add or remove the star handlers.
            if (!IsReadOnly) {
                // The template must supply Paths named Star1 to Star5; a missing or non-Path part
                // makes the cast give null and the handler attach throws.
                Path star1 = GetTemplateChild("Star1") as Path;
                star1.MouseLeftButtonUp += star_MouseLeftButtonUp;

                Path star2 = GetTemplateChild("Star2") as Path;
                star2.MouseLeftButtonUp += star_MouseLeftButtonUp;

                Path star3 = GetTemplateChild("Star3") as Path;
                star3.MouseLeftButtonUp += star_MouseLeftButtonUp;

                Path star4 = GetTemplateChild("Star4") as Path;
                star4.MouseLeftButtonUp += star_MouseLeftButtonUp;

                Path star5 = GetTemplateChild("Star5") as Path;
                star5.MouseLeftButtonUp += star_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// The handler for when a star is clicked.
        /// </summary>
        /// <param name="sender">The star that was selected.</param>
        /// <param name="e">The mouse event args.</param>
        private void star_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // One handler serves all five stars and tells them apart by the template name, so
            // renaming a Path in the style stops its tap from changing Rating.
            Path star = sender as Path;

            // Set the rating to the star that was selected. An unmatched name leaves Rating unchanged.
            switch (star.Name) {
                case "Star1":
                    Rating = 1;
                    break;
                case "Star2":
                    Rating = 2;
                    break;
                case "Star3":
                    Rating = 3;
                    break;
                case "Star4":
                    Rating = 4;
                    break;
                case "Star5":
                    Rating = 5;
                    break;
            }
        }
    }
}
