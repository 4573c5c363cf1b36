using Xamarin.Forms;

namespace LayersAppV3.Effects
{
    /// <summary>
    /// A drop shadow under the view (mostly labels over pictures), drawn by the platform.
    /// </summary>
    public class ShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }

        public float DistanceX { get; set; }

        public float DistanceY { get; set; }

        public Color Color { get; set; }

        public ShadowEffect() : base("LayersAppV3.ShadowEffect")
        {
        }
    }
}
