using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// True when a (nullable) Guid has a value other than Guid.Empty.
    /// </summary>
    public class GuidNotNullBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Guid guid && guid != Guid.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
