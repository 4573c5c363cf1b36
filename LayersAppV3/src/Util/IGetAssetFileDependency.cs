/*
 * Abstracts loading a SkiaSharp typeface from an asset path string.
 */
namespace LayersAppV3.Util {
    using SkiaSharp;

    public interface IGetAssetFileDependency {
        SKTypeface GetFont(string path);
    }
}
