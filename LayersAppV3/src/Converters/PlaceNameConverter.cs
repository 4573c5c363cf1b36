using System;
using System.Globalization;
using LayersAppV3.Core.Bindables;
using Xamarin.Forms;

namespace LayersAppV3.Converters
{
    /// <summary>
    /// The name of a place; a text is passed through.
    /// </summary>
    public class PlaceNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is PlaceBindable place ? place.Name : value as string;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
