/*
 * Pairs a Xamarin.Essentials screenshot result with a separate raw image byte array.
 */
using Xamarin.Essentials;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class CustomScreenshotResult
    {
        public ScreenshotResult Result { get; set; }
        public byte[] AndroidImageData { get; set; }
    }
}
