// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): ZXingScannerPage, a page that
// shows the camera under an overlay view and reports the codes it sees. There is no camera here:
// the phone stand-in hands the page an image file (ScanImageFile), which is decoded with ZXing.Net.
using System;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerPage), false);

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
            Content = customOverlay;
        }

        public MobileBarcodeScanningOptions Options { get; }

        /// <summary>While true, codes that are seen are reported through OnScanResult.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// Decodes the image file as if the camera saw it. The result is returned and, while
        /// IsScanning, raised through OnScanResult; null means no code of the wanted formats
        /// was found, or the page is not scanning.
        /// </summary>
        public Result ScanImageFile(string path)
        {
            if (!IsScanning)
                return null;

            var result = Decode(path);
            if (result != null)
                OnScanResult?.Invoke(result);
            return result;
        }

        /// <summary>The page scans while it is shown.</summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        private Result Decode(string path)
        {
            using var image = SKBitmap.Decode(path) ?? throw new ArgumentException($"Not an image file: {path}", nameof(path));

            // Transparent parts count as white paper, as on a screen or a printout.
            using var opaque = new SKBitmap(image.Width, image.Height, SKColorType.Bgra8888, SKAlphaType.Opaque);
            using (var canvas = new SKCanvas(opaque))
            {
                canvas.Clear(SKColors.White);
                canvas.DrawBitmap(image, 0, 0);
            }

            var luminance = new RGBLuminanceSource(opaque.Bytes, opaque.Width, opaque.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var reader = new BarcodeReaderGeneric { AutoRotate = Options.AutoRotate };
            reader.Options.TryHarder = Options.TryHarder;
            if (Options.PossibleFormats.Count > 0)
                reader.Options.PossibleFormats = Options.PossibleFormats;
            return reader.Decode(luminance);
        }
    }
}
