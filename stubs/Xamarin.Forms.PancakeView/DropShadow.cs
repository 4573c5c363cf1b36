// Stand-in for the Xamarin.Forms.PancakeView package (not served here): the shadow of a
// PancakeView and the {ShadowMarkup} extension that the XAML builds it with.
using System;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    public class DropShadow
    {
        public Point Offset { get; set; }
    }

    public class ShadowMarkup : IMarkupExtension<DropShadow>
    {
        /// <summary>Distance of the shadow, down and to the right, in device-independent units.</summary>
        public double Offset { get; set; }

        public DropShadow ProvideValue(IServiceProvider serviceProvider) => new DropShadow { Offset = new Point(Offset, Offset) };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
