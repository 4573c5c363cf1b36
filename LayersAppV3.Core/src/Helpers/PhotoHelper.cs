/*
 * Gets a photo as a stream, either from the camera or from the device gallery, through the
 * Plugin.Media cross-platform API. Off iOS, each path first asks the user for the matching runtime
 * permission, and if access is refused it shows a localized dialog and returns false. Both paths
 * then return null when the permission is refused or no file comes back. Otherwise they hand back
 * a stream whose image has been rotated upright. The caller owns that stream and is responsible
 * for disposing it.
 */
using LayersAppV3.Core.Dialogs;
using LayersAppV3.Core.Localization;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.Helpers
{
    public static class PhotoHelper
    {
        /// <summary>
        /// Returns null when the camera permission is refused or no file is captured; photoSize and
        /// compressionQuality go straight to the plugin.
        /// </summary>
        public static async Task<Stream> TakePhoto(IDialogs dialogs, ITranslator translator, PhotoSize photoSize = PhotoSize.Medium, int compressionQuality = 100)
        {
            if (Device.RuntimePlatform != "iOS") // because on iOS it's not needed anymore
            {
                var permission = await CheckCameraPermission(dialogs, translator);

                if (!permission)
                    return null;
            }

            // The file name is built from the current tick count, so each capture gets its own
            // name in the "messages" directory.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "messages",
                Name = $"{DateTime.Now.Ticks}.png",
                PhotoSize = photoSize, // Be careful!: Problems has been detected if you save the image with disk quality. In that case the stream can not be readen.
                CompressionQuality = compressionQuality,
            });

            if (file == null)
                return null;

            // The rotated stream is taken before the MediaFile is disposed, and only that stream
            // is passed back to the caller.
            var stream = file.GetStreamWithImageRotatedForExternalStorage();
            file.Dispose();

            return stream;
        }

        /// <summary>
        /// Same flow as TakePhoto, but with the storage-read permission and the gallery picker in
        /// place of the camera.
        /// </summary>
        public static async Task<Stream> ChoosePhoto(IDialogs _dialogs, ITranslator _translator, PhotoSize photoSize = PhotoSize.Medium, int compressionQuality = 100)
        {
            if (Device.RuntimePlatform != "iOS") // because on iOS it's not needed anymore
            {
                var permission = await CheckPhotoPermission(_dialogs, _translator);

                if (!permission)
                    return null;
            }

            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = photoSize, // Be careful!: Problems has been detected if you save the image with disk quality. In that case the stream can not be readen.
                CompressionQuality = compressionQuality,
            });

            if (file == null)
                return null;

            var stream = file.GetStreamWithImageRotatedForExternalStorage();
            file.Dispose();

            return stream;
        }

        /// <summary>
        /// Checks the permission, requests it once if it is not granted, and then reads the status
        /// again instead of using the value the request returns. A final status other than Granted
        /// shows the "NoAccess"/"NoPhotoAccess" dialog and yields false.
        /// </summary>
        static async Task<bool> CheckPhotoPermission(IDialogs _dialogs, ITranslator _translator)
        {
            var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

            if (status != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.StorageRead>();

                var newStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                if (newStatus != PermissionStatus.Granted)
                {
                    await _dialogs.ShowDialog(_translator.Get("NoAccess"), _translator.Get("NoPhotoAccess"), null, "OK");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Public because ScanQr calls it before opening the scanner; it follows the same check,
        /// request and re-check order as CheckPhotoPermission, using the "NoCameraAccess" message.
        /// </summary>
        public static async Task<bool> CheckCameraPermission(IDialogs _dialogs, ITranslator _translator)
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (status != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.Camera>();

                var newStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (newStatus != PermissionStatus.Granted)
                {
                    await _dialogs.ShowDialog(_translator.Get("NoAccess"), _translator.Get("NoCameraAccess"), null, "OK");
                    return false;
                }
            }

            return true;
        }
    }
}
