/*
 * Unit converters that plug into data binding as IValueConverter. SimpleConverter stores the unit
 * names and forwards Convert and ConvertBack to two delegates. LinearSimpleConverter supplies
 * delegates that multiply or divide by a factor k. SimpleConverter also works as an IComparer that
 * orders converters by their concatenated full unit names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows;
using MyUnits.Info;
using MyUnits.CurrencyConverter;

namespace MyUnits.UnitConverter
{
    public class SimpleConverter : IValueConverter, IComparer<SimpleConverter>
    {
        public string category { get; set; }
        public string fromUnit { get; set; }
        public string fromUnitShort { get; set; }
        public string toUnit { get; set; }
        public string toUnitShort { get; set; }
        public bool isDoubleConverter { get; set; }
        public delegate object ConvertDelegat(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public ConvertDelegat convertDelegat { get; set; }
        public ConvertDelegat convertBackDelegat { get; set; }

        /// <summary>
        /// The delegates may be passed as null, but Convert and ConvertBack call them directly, so
        /// they must be set before a binding uses the converter.
        /// </summary>
        public SimpleConverter(string _cat, string _fromU, string _fromUShort, string _toU, string _toUShort, ConvertDelegat _convertDelegat, ConvertDelegat _convertBackDelegat)
        {
            category = _cat;
            fromUnit = _fromU;
            fromUnitShort = _fromUShort;
            toUnit = _toU;
            toUnitShort = _toUShort;
            convertDelegat = _convertDelegat;
            convertBackDelegat = _convertBackDelegat;
        }

        public int Compare(SimpleConverter x, SimpleConverter y)
        {
            return (x.fromUnit + x.toUnit).CompareTo(y.fromUnit + y.toUnit);
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return convertDelegat(value, targetType, parameter, culture);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return   convertBackDelegat(value, targetType, parameter, culture);

        }
    }

    public class LinearSimpleConverter : SimpleConverter
    {
        public double k;

        public LinearSimpleConverter(string _cat, string _fromU, string _fromUShort, string _toU, string _toUShort, double _k)
            : base(_cat, _fromU, _fromUShort, _toU, _toUShort, null, null)
        {

            k = _k;
            // The lambdas read the field k at call time, so a later change to k affects later
            // conversions. The value must be a boxed double, or the cast throws. With k = 0.9, 100
            // converts to 90 and 90 converts back to 100.
            convertDelegat = (object v, Type t, object p, System.Globalization.CultureInfo c) =>
            {
                return (double)v * k;
            };

            // Because this is double division, a k of zero gives Infinity or NaN rather than an
            // exception.
            convertBackDelegat = (object v, Type t, object p, System.Globalization.CultureInfo c) =>
            {
                return (double)v / k;
            };

        }

    }
}
