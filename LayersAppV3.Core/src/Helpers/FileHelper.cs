/*
 * Reads and writes photo files in the app's LocalApplicationData folder, identified by bare file
 * names. SaveFile writes a stream there. The Get methods read files back as streams, bytes, Base64
 * text or Photo objects with an ImageSource, and the Delete methods remove them. Failures are
 * handled differently per method: some return null, SaveFile rethrows, and others let exceptions
 * pass.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace LayersAppV3.Core.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Rewinds the source stream before copying, so the stream must be seekable; an existing
        /// file with the same name is overwritten. Returns the name, not the full path.
        /// </summary>
        public static async Task<string> SaveFile(string name, Stream stream)
        {
            try
            {
                var localFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
                using (var fileStream = File.Create(Path.Combine(localFolder, name)))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    await stream.CopyToAsync(fileStream);
                }
                return name;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task DeletePhotoFolder()
        {
            // Photos are kept as flat "<ticks>.png" files in this folder, beside the database,
            // preferences and downloads, so only those photo files are deleted.
            foreach (var file in Directory.GetFiles(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "*.png"))
                File.Delete(file);
        }

        /// <summary>
        /// Deletes each photo by name, one after another.
        /// </summary>
        public static async Task DeletePhotos(ObservableCollection<Photo> photos)
        {
            foreach (var photo in photos)
            {
                await DeleteFile(photo.Name);
            }
        }

        /// <summary>
        /// A missing file is not an error, since File.Delete ignores paths that do not exist.
        /// </summary>
        public static async Task DeleteFile(string name)
        {
            File.Delete(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), name));
        }

        /// <summary>
        /// Builds a Photo for every file in the folder, not only .png photos. Each ImageSource
        /// hands back the open FileStream rewound to the start, and the streams are not closed
        /// here.
        /// </summary>
        public static async Task<List<Photo>> GetPhotosFromStorage()
        {
            var photos = new List<Photo>();

            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            var files = Directory.GetFiles(folder);

            foreach (var file in files)
            {
                FileStream stream = File.OpenRead(file);
                var memStream = new MemoryStream();
                await stream.CopyToAsync(memStream);
                stream.Position = 0;

                var photo = new Photo { Name = Path.GetFileName(file), ImageSource = ImageSource.FromStream(() => stream) };
                photos.Add(photo);
            }

            return photos;
        }

        /// <summary>
        /// Returns the names of all files in the folder, without paths.
        /// </summary>
        public static async Task<List<string>> GetPhotoNamesFromStorage()
        {
            var photoNames = new List<string>();

            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            var files = Directory.GetFiles(folder);

            foreach (var file in files)
            {
                photoNames.Add(Path.GetFileName(file));
            }

            return photoNames;
        }

        /// <summary>
        /// Returns an empty string when the file does not exist; otherwise reads it through
        /// GetStreamFromFile and encodes all its bytes.
        /// </summary>
        public static async Task<string> GetBase64StringFromFile(string fileName)
        {
            var base64 = string.Empty;

            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
            var exists = File.Exists(Path.Combine(folder, fileName));
            if (exists)
            {
                var stream = await GetStreamFromFile(fileName);
                var bytes = await GetBytesFromStream(stream);
                base64 = System.Convert.ToBase64String(bytes);
            }
            return base64;
        }

        /// <summary>
        /// Opens the named file and returns that stream rewound to position 0, leaving the caller
        /// to close it; any failure, such as a missing file, returns null.
        /// </summary>
        public static async Task<Stream> GetStreamFromFile(string fileName)
        {
            try
            {
                var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
                FileStream stream = File.OpenRead(Path.Combine(folder, fileName));
                var memStream = new MemoryStream();
                await stream.CopyToAsync(memStream);
                stream.Position = 0;
                return stream;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Same as GetStreamFromFile, but takes a full path instead of a name in the app folder.
        /// </summary>
        public static async Task<Stream> GetProfilePictureStreamFromFile(string filepath)
        {
            try
            {
                FileStream stream = File.OpenRead(filepath);
                var memStream = new MemoryStream();
                await stream.CopyToAsync(memStream);
                stream.Position = 0;
                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the named photos in order. If any name fails to open, GetStreamFromFile returns
        /// null, the copy throws, and the whole call returns null instead of a partial list.
        /// </summary>
        public static async Task<ObservableCollection<Photo>> GetPhotosFromStorage(List<string> names)
        {
            try
            {
                var photos = new ObservableCollection<Photo>();

                foreach (var name in names)
                {
                    var stream = await GetStreamFromFile(name);
                    var memStream = new MemoryStream();
                    stream.CopyTo(memStream);
                    stream.Position = 0;

                    var photo = new Photo { ImageSource = ImageSource.FromStream(() => (stream)), Name = name };
                    photos.Add(photo);
                }

                return photos;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// Copies from the stream's current position to its end into a new byte array.
        /// </summary>
        public static async Task<byte[]> GetBytesFromStream(Stream stream)
        {
            var memStream = new MemoryStream();
            await stream.CopyToAsync(memStream);

            return memStream.ToArray();
        }
    }
}
