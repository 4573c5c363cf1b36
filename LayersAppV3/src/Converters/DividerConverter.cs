using System;
using System.Globalization;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// Divides the value by the ConverterParameter, e.g. 2500 metres with parameter 1000 gives 2.5.
    /// Without a parameter the value is returned as a number unchanged.
    /// </summary>
    public class DividerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0d;
            var number = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var divider = parameter == null ? 1d : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return number / divider;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
