// Stand-in for the Xamarin.Forms.PancakeView package (not served here): the stops of a
// PancakeView's background gradient, as the XAML lists them.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.PancakeView
{
    public class GradientStop
    {
        public Color Color { get; set; }

        /// <summary>Position along the gradient, from 0 to 1.</summary>
        public float Offset { get; set; }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}
