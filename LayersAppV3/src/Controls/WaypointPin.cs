/*
 * Renders a waypoint marker on demand with SkiaSharp instead of loading an image file. The image
 * system calls Stream, which points to GetStreamAsync; that method brackets a synchronous Draw
 * with the source's loading notifications and hands back the PNG stream as an already completed
 * task. OnPropertyChanged ties the bindable properties to redraws: a change of any of the eight
 * drawn properties raises the source-changed notification, so a view showing the pin asks for a
 * fresh stream. Draw reads every property at call time, so each image reflects the values current
 * when its stream is requested.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LayersDTO;
using SkiaSharp;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// Image source that draws a numbered route waypoint as a PNG stream: a circle with a border
    /// and the node name in it. Active waypoints are filled with Background and lettered in
    /// Foreground; inactive ones the other way round. Waypoints of an alternative route get the
    /// AlternativeColor instead of Foreground and BorderColor.
    /// </summary>
    public class WaypointPin : StreamImageSource
    {
        public static readonly BindableProperty ActiveProperty =
            BindableProperty.Create(nameof(Active), typeof(bool), typeof(WaypointPin), default(bool));

        public static readonly BindableProperty AlternativeColorProperty =
            BindableProperty.Create(nameof(AlternativeColor), typeof(Color), typeof(WaypointPin), default(Color));

        public static readonly BindableProperty BackgroundProperty =
            BindableProperty.Create(nameof(Background), typeof(Color), typeof(WaypointPin), default(Color));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(WaypointPin), default(Color));

        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(WaypointPin), default(Color));

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(nameof(Name), typeof(string), typeof(WaypointPin), default(string));

        /// <summary>
        /// Only RouteType.Alternative changes the colours; every other value uses Foreground and
        /// BorderColor.
        /// </summary>
        public static readonly BindableProperty RouteTypeProperty =
            BindableProperty.Create(nameof(RouteType), typeof(RouteType), typeof(WaypointPin), default(RouteType));

        /// <summary>
        /// Logical size; the bitmap has twice as many pixels per side.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(int), typeof(WaypointPin), default(int));

        public bool Active
        {
            get => (bool)GetValue(ActiveProperty);
            set => SetValue(ActiveProperty, value);
        }

        public Color AlternativeColor
        {
            get => (Color)GetValue(AlternativeColorProperty);
            set => SetValue(AlternativeColorProperty, value);
        }

        public Color Background
        {
            get => (Color)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public RouteType RouteType
        {
            get => (RouteType)GetValue(RouteTypeProperty);
            set => SetValue(RouteTypeProperty, value);
        }

        public int Size
        {
            get => (int)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// Hands the image system a delegate to GetStreamAsync, so every load draws a new PNG.
        /// </summary>
        public override System.Func<CancellationToken, Task<Stream>> Stream => GetStreamAsync;

        public Task<Stream> GetStreamAsync(CancellationToken userToken = default)
        {
            OnLoadingStarted();
            // Cancelling the caller's token cancels the source's token source; since Draw runs
            // synchronously, this cannot stop the drawing and only changes the flag passed to
            // OnLoadingCompleted.
            userToken.Register(CancellationTokenSource.Cancel);
            var stream = Draw();
            OnLoadingCompleted(CancellationTokenSource.IsCancellationRequested);
            // The drawing is already done at this point, so the result is returned as a completed
            // task.
            return Task.FromResult(stream);
        }

        /// <summary>
        /// Any change of a drawn property redraws the image.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ActiveProperty.PropertyName
                || propertyName == AlternativeColorProperty.PropertyName
                || propertyName == BackgroundProperty.PropertyName
                || propertyName == BorderColorProperty.PropertyName
                || propertyName == ForegroundProperty.PropertyName
                || propertyName == NameProperty.PropertyName
                || propertyName == RouteTypeProperty.PropertyName
                || propertyName == SizeProperty.PropertyName)
            {
                // Raises SourceChanged so the image shown is reloaded with the new values.
                OnSourceChanged();
            }
        }

        private Stream Draw()
        {
            // Drawn at twice the size for a sharp image; at least 2 pixels so the bitmap is valid.
            var side = System.Math.Max(2, Size * 2);
            // For example, an active Alternative waypoint is filled with Background and lettered
            // in AlternativeColor with an AlternativeColor border, while an inactive waypoint of
            // any other route type is filled with Foreground and lettered in Background with a
            // BorderColor border.
            var accent = RouteType == RouteType.Alternative ? AlternativeColor : Foreground;
            var border = RouteType == RouteType.Alternative ? AlternativeColor : BorderColor;
            var fill = Active ? Background : accent;
            var text = Active ? accent : Background;

            using var bitmap = new SKBitmap(side, side, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using var canvas = new SKCanvas(bitmap);
            // Clearing to transparent leaves the corners outside the circle see-through.
            canvas.Clear(SKColors.Transparent);

            // With Size 20: side 40, stroke about 3.33 and radius about 16.67; the stroke is
            // centred on the radius, so it reaches about 18.33 and stays inside the half side of
            // 20.
            var strokeWidth = side / 12f;
            var radius = side / 2f - strokeWidth;
            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = ToSkColor(fill) })
            {
                // The fill and the border share one paint and one radius, so the border is drawn
                // over the edge of the fill.
                canvas.DrawCircle(side / 2f, side / 2f, radius, paint);
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = strokeWidth;
                paint.Color = ToSkColor(border);
                canvas.DrawCircle(side / 2f, side / 2f, radius, paint);
            }

            // A null or empty name leaves just the circle.
            if (!string.IsNullOrEmpty(Name))
            {
                // With side 40 the text size is about 18.18, so the baseline below sits at about
                // 26.06.
                using var textPaint = new SKPaint
                {
                    IsAntialias = true,
                    Color = ToSkColor(text),
                    TextSize = side / 2.2f,
                    TextAlign = SKTextAlign.Center,
                    FakeBoldText = true
                };
                // The baseline sits a third of the text size below the centre, so the digits are
                // centred vertically.
                canvas.DrawText(Name, side / 2f, side / 2f + textPaint.TextSize / 3f, textPaint);
            }

            // Snapshots the finished bitmap and encodes it as PNG for the returned stream.
            var image = SKImage.FromBitmap(bitmap);
            return image.Encode(SKEncodedImageFormat.Png, 100).AsStream();
        }

        /// <summary>
        /// An unset colour draws nothing.
        /// </summary>
        private static SKColor ToSkColor(Color color) =>
            color.IsDefault
                ? SKColors.Transparent
                : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
