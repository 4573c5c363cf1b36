// Stand-in for Xamarin.Essentials (its served build only throws): a screenshot result holding the
// PNG bytes of a capture.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum ScreenshotFormat
    {
        Png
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
