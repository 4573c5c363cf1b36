/*
 * Four scroll view inset adjustment modes with implicit values 0 to 3.
 */
namespace LayersAppV3.Core.Utilities
{
    public enum ScrollViewInsetAdjustment
    {
        Always,
        Automatic,
        Never,
        ScrollableAxes
    }
}
