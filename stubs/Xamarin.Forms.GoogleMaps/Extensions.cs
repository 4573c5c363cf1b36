// Stand-in for the Xamarin.Forms.GoogleMaps package (not served here): its Extensions namespace, which the
// callers only name in a using directive (ArMapViewModel, ArMapBaseViewModel); nothing in it is called.
namespace Xamarin.Forms.GoogleMaps.Extensions
{
    public static class MapExtensions
    {
    }
}
