using System;
using System.Collections.Generic;

namespace MyUnits.UnitConverter
{
    /// <summary>
    /// The unit pairs the converter offers, in the order the selector shows them. Each pair
    /// converts from its first unit to its second and back; values are boxed doubles, except the
    /// metres to feet+inches pair, which gives and takes object[] { (int)feet, (double)inches }.
    /// </summary>
    public class ConvertersLibrary
    {
        private const double INCH = 0.0254;

        public static List<SimpleConverter> libraries = new List<SimpleConverter>
        {
            new LinearSimpleConverter("Length", "Meter", "m", "Foot", "ft", 1 / 0.3048),
            new SimpleConverter("Length", "Meter", "m", "Foot and inch", "ft in", toFeetInches, fromFeetInches) { isDoubleConverter = true },
            new LinearSimpleConverter("Length", "Kilometer", "km", "Mile", "mi", 1 / 1.609344),
            new LinearSimpleConverter("Length", "Centimeter", "cm", "Inch", "in", 1 / 2.54),
            new LinearSimpleConverter("Length", "Meter", "m", "Yard", "yd", 1 / 0.9144),
            new LinearSimpleConverter("Weight", "Kilogram", "kg", "Pound", "lb", 1 / 0.45359237),
            new LinearSimpleConverter("Weight", "Gram", "g", "Ounce", "oz", 1 / 28.349523125),
            new LinearSimpleConverter("Volume", "Liter", "l", "Gallon (US)", "gal", 1 / 3.785411784),
            new SimpleConverter("Temperature", "Celsius", "°C", "Fahrenheit", "°F",
                (v, t, p, c) => (double)v * 9 / 5 + 32, (v, t, p, c) => ((double)v - 32) * 5 / 9),
            new LinearSimpleConverter("Speed", "Kilometer per hour", "km/h", "Mile per hour", "mph", 1 / 1.609344),
            new LinearSimpleConverter("Area", "Square meter", "m²", "Square foot", "ft²", 1 / 0.09290304),
            new LinearSimpleConverter("Area", "Hectare", "ha", "Acre", "ac", 1 / 0.40468564224),
            new SimpleConverter("Fuel consumption", "Liter per 100 km", "l/100km", "Mile per gallon (US)", "mpg",
                (v, t, p, c) => 235.214583 / (double)v, (v, t, p, c) => 235.214583 / (double)v),
        };

        // Inches are rounded to hundredths first, so 1.8288 m gives 6 ft 0 in rather than 5 ft 12 in.
        private static object toFeetInches(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double inches = Math.Round((double)value / INCH, 2);
            int feet = (int)(inches / 12);
            return new object[] { feet, inches - feet * 12 };
        }

        private static object fromFeetInches(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object[] v = (object[])value;
            return ((int)v[0] * 12 + (double)v[1]) * INCH;
        }
    }
}
