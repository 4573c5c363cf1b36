/*
 * Shared numeric AR settings. The first two are read-only, while the retry count is a mutable
 * static field.
 */
namespace LayersAppV3.Core.Init
{
    public static class ArConstants
    {
        public static readonly double MinimumDistanceBetweenObjects = 0.2d;

        public static readonly double MiniumScanSurface = 8d;

        public static int ReTryRandomPosition = 50;
    }
}
