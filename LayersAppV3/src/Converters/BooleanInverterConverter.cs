using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// true becomes false and the other way round; works both ways.
    /// </summary>
    public class BooleanInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);
    }
}
