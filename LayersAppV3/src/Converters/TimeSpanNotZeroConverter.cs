using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// True when a duration is not zero; a duration may come as a TimeSpan or as milliseconds.
    /// </summary>
    public class TimeSpanNotZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan timeSpan)
                return timeSpan != TimeSpan.Zero;
            return value != null && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
