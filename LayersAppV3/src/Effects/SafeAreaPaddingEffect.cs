using Xamarin.Forms;

namespace LayersAppV3.Effects
{
    /// <summary>
    /// Pads the view by the device's safe area (notch, status bar). The work is the platform's;
    /// where no platform effect is registered the view is left as it is.
    /// </summary>
    public class SafeAreaPaddingEffect : RoutingEffect
    {
        public SafeAreaPaddingEffect() : base("LayersAppV3.SafeAreaPaddingEffect")
        {
        }
    }
}
