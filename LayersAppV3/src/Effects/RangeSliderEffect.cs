using Xamarin.Forms;

namespace LayersAppV3.Effects
{
    /// <summary>
    /// Platform styling of the route length range slider.
    /// </summary>
    public class RangeSliderEffect : RoutingEffect
    {
        public RangeSliderEffect() : base("LayersAppV3.RangeSliderEffect")
        {
        }
    }
}
