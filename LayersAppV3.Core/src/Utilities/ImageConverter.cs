/*
 * Reads a whole file into a byte array. The two methods differ only in which FileHelper call opens
 * the stream, and both need a stream that supports Length and Position.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Core.Utilities
{
    public static class ImageConverter
    {
        public static async Task<byte[]> ImageSourceToByteArray(string imageName)
        {
            Stream stream;
            stream = await FileHelper.GetStreamFromFile(imageName);
            // Rewind in case the stream was handed over at a non-zero position.
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            int totalBytesCopied = 0;
            // Read may return fewer bytes than requested, so reading repeats, each time into the
            // remaining part of the buffer.
            while (totalBytesCopied < stream.Length)
                totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);

            return buffer;
        }

        public static async Task<byte[]> ProfileImageSourceToByteArray(string imagepath)
        {
            Stream stream;
            stream = await FileHelper.GetProfilePictureStreamFromFile(imagepath);
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            int totalBytesCopied = 0;
            while (totalBytesCopied < stream.Length)
                totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);

            return buffer;
        }
    }
}
