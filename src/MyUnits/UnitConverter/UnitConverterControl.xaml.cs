/*
 * Converts a number between two units in either direction, using the converter picked in a looping
 * selector. On load, a looping data source is filled from the converter library, and its selection
 * change drives setSelection. setSelection relabels the unit fields, shows the extra
 * feet-and-inches boxes for the double converter, and then reconverts. convert parses the text
 * boxes and calls the selected converter's Convert or ConvertBack, depending on
 * isInverseDirection; it writes formatted results and clears them on any failure. Tapping the
 * direction grid flips the direction, moves the outputs into the inputs and reconverts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyUnits.Utils;
using Microsoft.Phone.Controls.Primitives;

namespace MyUnits.UnitConverter
{
    public partial class UnitConverterControl : UserControl
    {
        /// <summary>
        /// False means the from-unit is converted to the to-unit with Convert; true swaps the unit
        /// labels and uses ConvertBack. Only Grid_Tap changes it.
        /// </summary>
        bool isInverseDirection;
        public UnitConverterControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UnitConverterControl_Loaded);
        }

        void UnitConverterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The comparer orders converters by their from-unit and to-unit names joined together.
            var ds = new ListLoopingDataSource<SimpleConverter>
            {
                Comparer = new fromComparer(),
            };
            ds.Items = ConvertersLibrary.libraries;
            // The first library entry starts selected, so the library must not be empty or this
            // indexing throws.
            ds.SelectedItem = ConvertersLibrary.libraries[0];
            ds.SelectionChanged += new EventHandler<SelectionChangedEventArgs>(ds_SelectionChanged);
            fromSelector.DataSource = ds;
            headerText.Text = ConvertersLibrary.libraries[0].category;
            // Starting with an input of 1 makes the first result show what one unit equals.
            inputText.Text = (1).ToString();
            setSelection();
        }

        void DataSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
        void setSelection()
        {
            // Labels are first written for a plain single-unit pair; for the double converter, the
            // branch below then overwrites the feet side with fixed ft and in labels.
            var s = fromSelector.DataSource.SelectedItem as SimpleConverter;
            headerText.Text = s.category;
            toUnitShortText.Text = s.toUnitShort;
            toUnitText.Text = s.toUnit;

            if (isInverseDirection)
            {
                inputUntiShort.Text = s.toUnitShort;
                outputUntiShort.Text = s.fromUnitShort;
            }else
            {
                inputUntiShort.Text = s.fromUnitShort;
                outputUntiShort.Text = s.toUnitShort;
            }

            if(s.isDoubleConverter)
            {
                //double converter has always 'fixed' direction - ft<->m
                doubleUnitGrid.Visibility = System.Windows.Visibility.Visible;
                // In the inverse direction, feet and inches are typed into two input boxes and a
                // single output shows meters, so the second output is hidden.
                if (isInverseDirection)
                {
                    inputUntiShort.Text = "ft";
                    inputUntiShort2.Text = "in";
                    inputUntiShort2.Visibility = System.Windows.Visibility.Visible;
                    outputUntiShort2.Visibility = System.Windows.Visibility.Collapsed;
                    inputText2.Visibility = System.Windows.Visibility.Visible;
                    outputText2.Visibility = System.Windows.Visibility.Collapsed;

                }
                else
                {
                    // In the forward direction, one input is split into a feet box and an inches
                    // box on the output side.
                    outputUntiShort.Text = "ft";
                    outputUntiShort2.Text = "in";
                    outputUntiShort2.Visibility = System.Windows.Visibility.Visible;
                    inputUntiShort2.Visibility = System.Windows.Visibility.Collapsed;
                    inputText2.Visibility = System.Windows.Visibility.Collapsed;
                    outputText2.Visibility = System.Windows.Visibility.Visible;

                }

            }
            else
            {
                doubleUnitGrid.Visibility = Visibility.Collapsed;
            }
            // A new converter or direction changes what the typed number means, so the result is
            // recomputed at once.
            convert();

        }

        void ds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setSelection();

        }

        private void fromSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void convert()
        {
            double value = 0;
            
            // A parse or cast failure clears the outputs.
            try
            {
                // The selection is read again on every call, so the result always follows the
                // converter that setSelection last labeled.
                SimpleConverter c = (SimpleConverter)fromSelector.DataSource.SelectedItem;
                if (c.isDoubleConverter)
                {
                    if (isInverseDirection)
                    {
                        // Feet must be a whole number here; "5.5" fails to parse and the outputs
                        // are cleared.
                        int feet = int.Parse(inputText.Text, System.Globalization.NumberStyles.Number);
                        double inches = double.Parse(inputText2.Text);
                        // For the double converter, ConvertBack is given a two-element object
                        // array holding int feet and double inches, and its boxed result is cast
                        // to double meters.
                        double meters = (double)c.ConvertBack(new object[] { feet, inches }, null, null, null);
                        outputText.Text = meters.ToString("F");
                    }
                    else
                    {
                        value = double.Parse(inputText.Text);
                        // Convert returns an object array holding whole feet as an int in slot 0
                        // and the remaining inches as a double in slot 1; the casts below depend
                        // on that shape.
                        object[] feetInches = (object[])c.Convert(value, null, null, null);
                        int feet = (int)feetInches[0];
                        double inches = (double)feetInches[1];
                        outputText.Text = feet.ToString();
                        outputText2.Text = inches.ToString("F");
                    }
                }
                else
                {
                    
                        // double.Parse uses the current culture, so the accepted decimal separator
                        // follows the device settings until LostFocus normalizes the text.
                        value = double.Parse(inputText.Text);
                        double result = 0;
                        if (isInverseDirection)
                        {
                            result = (double)c.ConvertBack(value, null, null, null);
                        }
                        else
                        {
                            result = (double)c.Convert(value, null, null, null);
                        }
                        // The F format gives fixed-point output with the current culture's default
                        // number of decimals.
                        outputText.Text = result.ToString("F");

                    
                }
            }
            catch (Exception ee)
            {
                // No number, no result: the old one is not left showing.
                outputText.Text = outputText2.Text = "";
            }
        }

        /// <summary>
        /// Every keystroke reconverts; partial text such as "-" or an empty box fails to parse, and
        /// the outputs are emptied.
        /// </summary>
        private void inputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            convert();
        }

        

        private void Grid_Tap(object sender, GestureEventArgs e)
        {
            // Flipping the direction also swaps the arrow icon, so the arrow always matches
            // isInverseDirection.
            isInverseDirection = !isInverseDirection;
            if (isInverseDirection)
            {
                dirImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Icons/appbar.back.rest.png", UriKind.Relative));
            }else
            {
                dirImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Icons/appbar.next.rest.png", UriKind.Relative));
            }
            // The old result becomes the new input, so a second tap converts it back, within the
            // rounding of the F format.
            inputText.Text = outputText.Text;
            inputText2.Text = outputText2.Text;
            setSelection();
            convert();
        }

        private void inputText_GotFocus(object sender, RoutedEventArgs e)
        {
            inputText.SelectAll();
        }

        private void inputText_GotFocus_1(object sender, RoutedEventArgs e)
        {
            inputText.SelectAll();
        }

        private void inputText2_GotFocus(object sender, RoutedEventArgs e)
        {
            inputText2.SelectAll();
        }

        /// <summary>
        /// A comma becomes a dot and the text is parsed with invariant culture, so "2,5" is
        /// rewritten as 2.5 in F format (for example "2.50"), and "1,000" becomes 1. Text that
        /// still fails to parse is left unchanged. Writing inputText here raises TextChanged, which
        /// reconverts.
        /// </summary>
        private void inputText_LostFocus(object sender, RoutedEventArgs e)
        {
            
            var ss = inputText.Text;
            if (ss != null)
            {
                ss = ss.Replace(",", ".");
                double parsed;
                if (double.TryParse(ss, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
                {
                    inputText.Text = parsed.ToString("F");
                }
            }
        }

        /// <summary>
        /// Sorts by the joined from-unit and to-unit names with string.CompareTo: "foot"+"meter"
        /// gives "footmeter", which sorts before "inchcentimeter".
        /// </summary>
        public class fromComparer : IComparer<SimpleConverter>
        {
            #region IComparer<SimpleConverter> Members

            public int Compare(SimpleConverter x, SimpleConverter y)
            {
                // Nulls sort after every converter, and two nulls are equal.
                if (y == null) return x == null ? 0 : -1;
                if (x == null) return 1;

                return string.Concat(x.fromUnit, x.toUnit)
                    .CompareTo(string.Concat(y.fromUnit, y.toUnit));
            }
            #endregion
        }
    }
}
