/*
 * Saves screenshots either to the device gallery or to a file that is then handed to the system
 * share sheet. On platforms other than Android the image bytes are read from the ScreenshotResult
 * as PNG; on Android the caller passes bytes it already captured. Both paths name the file with a
 * new Guid plus a ".jpg" extension under a "Screenshots" folder through the ISaveAndLoad
 * dependency service.
 */
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Localization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.Logic
{
    public class ScreenshotLogic : BaseLogic, IScreenshotLogic
    {
        private readonly ISaveAndLoad _fileService;

        public ScreenshotLogic(ITranslator translator) : base(translator)
        {
            // Resolved once from the Xamarin.Forms DependencyService, so a platform implementation
            // must be registered before construction.
            _fileService = DependencyService.Get<ISaveAndLoad>();
        }

        public async Task SaveToGalleryAsync(ScreenshotResult result, byte[] androidImageData)
        {
            byte[] imageData;
            // Only the platform name is checked; on Android the result argument is not read.
            if (Device.RuntimePlatform != "Android") imageData = await GetImageByteData(result);
            else imageData = androidImageData; //Because android take the screenshot async in ios it's needs to be taken sync

            var extension = GetExtensionForFormat(); // keeping the extension code.
            var fileName = $"{Guid.NewGuid()}{extension}";
            await _fileService.SaveFileToGalleryAsync(fileName, "Screenshots", imageData);
        }

        public async Task RequestShare(ScreenshotResult result, byte[] androidImageData)
        {
            string fullPath = await SaveImageAndGetPathAsync(result, androidImageData);

            // Opens the Xamarin.Essentials share sheet for the saved file, so the path must point
            // to a file that already exists.
            await Share.RequestAsync(new ShareFileRequest
            {
                File = new ShareFile(fullPath)
            });
        }

        private string GetExtensionForFormat() => ".jpg"; // keeping the extension code. if more formats are supported, update this method

        private async Task<byte[]> GetImageByteData(ScreenshotResult result)
        {
            byte[] imageData;
            using (var stream = await result.OpenReadAsync(ScreenshotFormat.Png))
            {
                // The buffer is sized from the stream length.
                imageData = new byte[stream.Length];
                stream.Read(imageData);
            }
            return imageData;
        }

        private async Task<string> SaveImageAndGetPathAsync(ScreenshotResult result, byte[] androidImageData)
        {
            string fullPath = null;
            // The read and save run on a thread pool thread; fullPath is set inside the closure
            // and read only after the await.
            await Task.Run(async () =>
            {
                byte[] imageData;
                if (Device.RuntimePlatform != "Android") imageData = await GetImageByteData(result);
                else imageData = androidImageData;

                var extension = GetExtensionForFormat(); // keeping the extension code.
                var fileName = $"{Guid.NewGuid()}{extension}";
                fullPath = _fileService.SaveFile(fileName, "Screenshots", imageData);
            });
            return fullPath;
        }
    }
}
