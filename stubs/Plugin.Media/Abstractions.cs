// Stand-in for the Plugin.Media package (not served here): the media interface, its options and
// the media file it returns.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public enum PhotoSize
    {
        Medium
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    /// <summary>A photo file on this machine; the streams it gives stay usable after Dispose.</summary>
    public class MediaFile : IDisposable
    {
        private readonly string _path;
        private bool _disposed;

        internal MediaFile(string path)
        {
            _path = path;
        }

        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(MediaFile));
            return new MemoryStream(File.ReadAllBytes(_path));
        }

        public void Dispose() => _disposed = true;
    }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(string message) : base(message)
        {
        }
    }
}
