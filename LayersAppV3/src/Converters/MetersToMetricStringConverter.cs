using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// A length in metres as text: below 1000 in whole metres ("850 m"), from 1000 up in
    /// kilometres with at most two decimals ("1.23 km").
    /// </summary>
    public class MetersToMetricStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            var meters = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return meters < 1000
                ? $"{Math.Round(meters)} m"
                : $"{Math.Round(meters / 1000, 2)} km";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
