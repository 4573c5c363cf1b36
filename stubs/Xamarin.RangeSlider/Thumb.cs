// Stand-in for the Xamarin.RangeSlider package (not served here): which of the two thumbs a
// label is for.
namespace Xamarin.RangeSlider.Common
{
    public enum Thumb
    {
        Lower,
        Upper
    }
}
