// Stand-in for Xamarin.Essentials (its served build only throws): a screenshot result holding the
// PNG bytes of a capture, which the phone stand-in gives as a blank image of the screen's size.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum ScreenshotFormat
    {
        Png
    }

    public static class Screenshot
    {
        /// <summary>
        /// Set by the phone stand-in: returns the capture as PNG bytes. While unset,
        /// this device cannot take screenshots.
        /// </summary>
        public static Func<byte[]> Capture { get; set; }

        public static bool IsCaptureSupported => Capture != null;

        public static Task<ScreenshotResult> CaptureAsync()
        {
            if (Capture == null)
                throw new NotSupportedException("This device cannot take screenshots.");
            return Task.FromResult(new ScreenshotResult(Capture()));
        }
    }

    public class ScreenshotResult
    {
        private readonly byte[] _png;

        internal ScreenshotResult(byte[] png)
        {
            _png = png;
        }

        public Task<Stream> OpenReadAsync(ScreenshotFormat format) => Task.FromResult<Stream>(new MemoryStream(_png, false));
    }
}
