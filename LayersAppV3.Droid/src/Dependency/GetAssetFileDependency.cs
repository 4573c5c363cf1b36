/*
 * Loads a font from the app's bundled assets into a SkiaSharp typeface.
 */
using System.IO;
using Android.App;
using LayersAppV3.Util;
using SkiaSharp;

namespace LayersAppV3.Droid.Dependency
{
    public class GetAssetFileDependency : IGetAssetFileDependency
    {
        public GetAssetFileDependency() { }

        public SKTypeface GetFont(string path)
        {
            using var fontAsset = Application.Context.Assets.Open(path);
            var memoryStream = new MemoryStream();
            fontAsset.CopyTo(memoryStream);
            memoryStream.Flush();
            // The stream is rewound after copying; otherwise FromStream would start reading at its
            // end.
            memoryStream.Position = 0;
            return SKTypeface.FromStream(memoryStream);
        }
    }
}
