/*
 * Contract to save or share a Xamarin.Essentials screenshot, with separate Android image bytes.
 */
using Xamarin.Essentials;

namespace LayersAppV3.Core.Logic
{
    using System.Threading.Tasks;

    public interface IScreenshotLogic
    {
        Task SaveToGalleryAsync(ScreenshotResult result, byte[] androidImageData);
        Task RequestShare(ScreenshotResult result, byte[] androidImageData);
    }
}
