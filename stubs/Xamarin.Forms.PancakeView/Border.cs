// Stand-in for the Xamarin.Forms.PancakeView package (not served here): the border of a
// PancakeView and the {BorderMarkup} extension that the XAML builds it with.
using System;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    public class Border
    {
        public Color Color { get; set; } = Color.Default;
        public double Thickness { get; set; }
    }

    public class BorderMarkup : IMarkupExtension<Border>
    {
        public Color Color { get; set; } = Color.Default;
        public double Thickness { get; set; }

        public Border ProvideValue(IServiceProvider serviceProvider) => new Border { Color = Color, Thickness = Thickness };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
