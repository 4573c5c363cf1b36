using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// True when a (nullable) date is set; the default DateTime counts as not set.
    /// </summary>
    public class DateNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date && date != default;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
