/*
 * Renders two vector paths, a flag path and a print path, onto a transparent square bitmap with
 * SkiaSharp and serves the result as a PNG stream to Xamarin.Forms image consumers. GetStreamAsync
 * raises the loading events and calls Draw, which creates a bitmap twice Size on each side and
 * passes its centre to DrawFlag. DrawFlag scales both paths by one factor taken from the flag
 * path's bounds and fills them in FlagColor, then FlagPrintColor. Changing either colour property
 * makes consumers reload the source.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LayersAppV3.Util;
using SkiaSharp;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public class SkiaFinishFlag : StreamImageSource
    {
        public SkiaFinishFlag()
        {
            // On Android only, requests the font asset through the platform dependency service at
            // construction.
            if (!Device.RuntimePlatform.Equals("Android")) return;
            var assetFileDependency = DependencyService.Get<IGetAssetFileDependency>();
            assetFileDependency.GetFont("fa-solid-900.ttf");
        }

        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(int), typeof(SkiaFinishFlag), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty FlagColorProperty =
            BindableProperty.Create(nameof(FlagColor), typeof(Color), typeof(SkiaFinishFlag), default(Color),
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty FlagPrintColorProperty =
            BindableProperty.Create(nameof(FlagPrintColor), typeof(Color), typeof(SkiaFinishFlag), default(Color),
                defaultBindingMode: BindingMode.TwoWay);

        public int Size
        {
            get => (int) GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public override Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.IO.Stream>> Stream => GetStreamAsync;

        /// <summary>
        /// Draws synchronously on the calling thread and wraps the stream in a completed task; the
        /// caller's token only affects the cancelled flag passed to OnLoadingCompleted.
        /// </summary>
        public Task<Stream> GetStreamAsync(
            System.Threading.CancellationToken userToken = default(System.Threading.CancellationToken))
        {
            OnLoadingStarted();
            userToken.Register(CancellationTokenSource.Cancel);
            var stream = Draw();
            OnLoadingCompleted(CancellationTokenSource.IsCancellationRequested);
            return Task.FromResult(stream);
        }
        /// <summary>
        /// Size changes do not raise OnSourceChanged, so a new Size is used only on the next stream
        /// request.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == FlagColorProperty.PropertyName || propertyName == FlagPrintColorProperty.PropertyName) 
                OnSourceChanged();
        }
        
        private Stream Draw()
        {
            // The bitmap is 2 × Size per side, so Size 40 gives 80 × 80 with the midpoint at (40,
            // 40).
            var bitmap = new SKBitmap(Size * 2, Size * 2, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            var canvas = new SKCanvas(bitmap);
            canvas.Clear(SKColors.Transparent);
            var bounds = canvas.LocalClipBounds.Size.ToSizeI();
            var midY = bounds.Height / 2;
            var midX = bounds.Width / 2;
            DrawFlag(canvas, midX, midY);
            var imgCanvas = SKImage.FromBitmap(bitmap);
            var data = imgCanvas.Encode(SKEncodedImageFormat.Png, 100);
            return data.AsStream();
        }

        private void DrawFlag(SKCanvas canvas, int midX, int midY)
        {
            var flag = SKPath.ParseSvgPathData("M18.995 5.39c-4.48 0-4.582-3.86-9.783-3.86-2.81 0-5.433 1.306-6.545 2.258V0H0v32h2.667V19.903C4.245 18.81 6.639 17.66 9.23 17.66c4.912 0 5.601 3.672 9.978 3.672 2.83 0 4.791-1.812 4.791-1.812V3.484s-2.161 1.905-5.005 1.905z");
            var print = SKPath.ParseSvgPathData("M21.333 12.353c-3.222 2.37-6.705-.453-8.466-1.616v4.892l.004.002c-1.01-.372-2.194-.636-3.64-.636-2.639 0-4.947.905-6.564 1.785v-5.053c3.013-2.63 7.393-2.978 10.2-.99v-5.07c1.288 1.008 3.05 2.389 6.128 2.389.836 0 1.62-.115 2.338-.297v4.594z");
            
            var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = SKColor.Parse(FlagColor.ToHex()),
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };
            
            flag.GetTightBounds(out var srcBounds);

            canvas.Save();
            // Uniform scale that fits the flag bounds into a Size × Size box while keeping the
            // aspect ratio: Size 40 with bounds 20 × 40 gives min(2, 1) = 1. The print path reuses
            // this scale and offset, so it stays aligned with the flag.
            float scale = Math.Min(Size / srcBounds.Width, Size / srcBounds.Height);
            // Puts the paths' coordinate origin at the bitmap centre rather than at its corner.
            canvas.Translate(midX, midY);
            canvas.Scale(scale);
            canvas.DrawPath(flag, paint);
            // Same paint with a new colour, so the print path is filled over the flag.
            paint.Color = SKColor.Parse(FlagPrintColor.ToHex());
            canvas.DrawPath(print, paint);
            canvas.Restore();
        }

        public Color FlagColor
        {
            get => (Color) GetValue(FlagColorProperty);
            set => SetValue(FlagColorProperty, value);
        }
        
        public Color FlagPrintColor
        {
            get => (Color) GetValue(FlagPrintColorProperty);
            set => SetValue(FlagPrintColorProperty, value);
        }
    }
}
