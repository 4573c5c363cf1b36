// Stand-in for the Plugin.Media package (not served here): CrossMedia.Current hands over the photo
// file set in CrossMedia.NextPhotoPath (once), or null, as when the user cancels.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static string _nextPhotoPath;

        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>
        /// The file the camera or the picker returns next, set by the phone stand-in; it is used
        /// once. While null, taking or picking a photo returns null (the user cancelled).
        /// </summary>
        public static string NextPhotoPath
        {
            get => _nextPhotoPath;
            set => _nextPhotoPath = value;
        }

        internal static string TakeNextPhotoPath() => Interlocked.Exchange(ref _nextPhotoPath, null);
    }

    internal class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>Without the camera permission it throws MediaPermissionException.</summary>
        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
                throw new MediaPermissionException("Camera permission not granted.");
            return Next();
        }

        /// <summary>Without the storage permission it throws MediaPermissionException.</summary>
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                throw new MediaPermissionException("Storage permission not granted.");
            return Next();
        }

        private static MediaFile Next()
        {
            var path = CrossMedia.TakeNextPhotoPath();
            return path == null ? null : new MediaFile(path);
        }
    }
}
