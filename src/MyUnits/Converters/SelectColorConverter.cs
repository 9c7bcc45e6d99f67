using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MyUnits.Converters
{
    /// <summary>
    /// Paints a ticked item in SelectColor, which ShowListPage sets per mode (green when ticking,
    /// red when picking for removal or from the catalogue); an unticked item stays white.
    /// </summary>
    public class SelectColorConverter : IValueConverter
    {
        public static Color SelectColor = Colors.Green;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(value is bool && (bool)value ? SelectColor : Colors.White);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
