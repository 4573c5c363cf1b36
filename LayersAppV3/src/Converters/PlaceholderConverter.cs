using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// An image address, or the placeholder image when there is none.
    /// </summary>
    public class PlaceholderConverter : IValueConverter
    {
        private const string Placeholder = "placeholder_small";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var url = value as string;
            return string.IsNullOrEmpty(url) ? Placeholder : url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
