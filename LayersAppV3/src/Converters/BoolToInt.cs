using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// true becomes 1 and false 0, e.g. to show or hide a view through its Opacity.
    /// </summary>
    public class BoolToInt : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? 1 : 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
    }
}
