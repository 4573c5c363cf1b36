using Xamarin.Forms;

namespace LayersAppV3.Effects
{
    /// <summary>
    /// Pads the view against the notch only. ForceReset, set on the view, asks the platform to
    /// apply the padding again even when the view already has some.
    /// </summary>
    public class SafeAreaPaddingEffectAgainstNotch : RoutingEffect
    {
        public static readonly BindableProperty ForceResetProperty =
            BindableProperty.CreateAttached("ForceReset", typeof(bool), typeof(SafeAreaPaddingEffectAgainstNotch), false);

        public static bool GetForceReset(BindableObject view) => (bool)view.GetValue(ForceResetProperty);

        public static void SetForceReset(BindableObject view, bool value) => view.SetValue(ForceResetProperty, value);

        public SafeAreaPaddingEffectAgainstNotch() : base("LayersAppV3.SafeAreaPaddingEffectAgainstNotch")
        {
        }
    }
}
