/*
 * Collapses a search header in step with a scrolling list. A bound vertical offset arrives through
 * CollectionViewYOffset and is turned into a progress value, from 1 at the top to 0 once the
 * offset reaches _maxOffset. The search and label stacks are then laid out and faded by hand from
 * bounds captured at the first size allocation. OnSizeAllocated has to run before offsets mean
 * anything, because it fills the captured bounds, _maxOffset and the height fields that
 * ApplyCollectionViewYOffset and AnimateControls read. It also writes NavigationStartHeight and
 * CollapsedHeight back through two-way bindings, and the same source holds SkiaArrow, which
 * renders a themed vector path to a PNG stream with SkiaSharp.
 */
using System;
using LayersAppV3.Util;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    public partial class SearchNavigationBar : StackLayout
    {
        /// <summary>
        /// Set once the rectangles below have been captured, so later size allocations keep the
        /// first layout as the reference.
        /// </summary>
        private bool _boundsSet;
        /// <summary>
        /// Layout rectangles captured in OnSizeAllocated; AnimateControls positions the stacks
        /// relative to these rather than to their current, already moved bounds.
        /// </summary>
        private Rectangle _boundsOfSearchBar;
        private Rectangle _boundsOfLabels;
        /// <summary>
        /// Scroll distance over which the header collapses: label stack height minus info label
        /// height. It is zero until sizes are allocated, so before then any positive offset counts
        /// as fully collapsed.
        /// </summary>
        private double _maxOffset;
        /// <summary>
        /// Labels have fully faded at half of this height; the 100 applies only until
        /// OnSizeAllocated replaces it with search stack height minus label stack height.
        /// </summary>
        private double _heightOfNavigationbar = 100;
        /// <summary>
        /// Collapse progress: 1 at offset 0 or less, 0 at or past _maxOffset, linear in between.
        /// </summary>
        private double _progression = 1;
        
        /// <summary>
        /// Two-way, so the list's scroll offset can be bound straight in; each change runs
        /// OnCollectionViewYOffsetChanged.
        /// </summary>
        public static readonly BindableProperty CollectionViewYOffsetProperty =
            BindableProperty.Create("CollectionViewYOffset", typeof(double), typeof(SearchNavigationBar), 0.0, 
                defaultBindingMode: BindingMode.TwoWay, 
                propertyChanged: OnCollectionViewYOffsetChanged);

        /// <summary>
        /// This and CollapsedHeight are written by OnSizeAllocated and are two-way, so the
        /// surrounding page can pick up the measured heights.
        /// </summary>
        public static readonly BindableProperty NavigationStartHeightProperty =
            BindableProperty.Create("NavigationStartHeight", typeof(double), typeof(SearchNavigationBar), null, 
                defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CollapsedHeightProperty =
            BindableProperty.Create("CollapsedHeight", typeof(double), typeof(SearchNavigationBar), 0.0, 
                defaultBindingMode: BindingMode.TwoWay);

        public double CollectionViewYOffset
        {
            get { return (double) GetValue(CollectionViewYOffsetProperty); }
            set { SetValue(CollectionViewYOffsetProperty, value); }
        }
        
        public double NavigationStartHeight
        {
            get { return (double) GetValue(NavigationStartHeightProperty); }
            set { SetValue(NavigationStartHeightProperty, value); }
        }
        
        public double CollapsedHeight
        {
            get { return (double) GetValue(CollapsedHeightProperty); }
            set { SetValue(CollapsedHeightProperty, value); }
        }
        
        public SearchNavigationBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static bindable callback; exceptions from the cast or from layout are reported to App
        /// Center Crashes instead of escaping into the binding system.
        /// </summary>
        private static void OnCollectionViewYOffsetChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var navigationBar = (SearchNavigationBar) bindable;
                var offset = (double) newValue;
                navigationBar.ApplyCollectionViewYOffset(offset);                
            }
            catch (Exception e)
            {
                Crashes.TrackError(e); 
            }
        }

        /// <summary>
        /// Clamps the offset into 0 to _maxOffset and derives _progression before laying out. With
        /// _maxOffset 80, offset 20 gives progression 0.75 and layout at 20, offset 120 gives 0 and
        /// layout at 80, and offset -5 from overscroll gives 1 and layout at 0. A NaN offset
        /// matches no branch and leaves everything unchanged.
        /// </summary>
        private void ApplyCollectionViewYOffset(double offset)
        {
            if (offset <= _maxOffset && offset > 0)
            {
                _progression = 1 - (offset / _maxOffset);
                AnimateControls(offset);
            }
            else if (offset > _maxOffset)
            {
                _progression = 0;
                AnimateControls(_maxOffset);
            }
            else if (offset <= 0)
            {
                _progression = 1;
                AnimateControls(0);
            }
        }

        private void AnimateControls(double offset)
        {
            // Slides the search stack up by the offset, measured from its captured bounds, with
            // its size kept.
            searchBarStack.Layout(new Rectangle(_boundsOfSearchBar.X, - offset, _boundsOfSearchBar.Width, _boundsOfSearchBar.Height));
            // Evaluates as (offset / height) * 2, so the labels reach zero opacity at half the
            // navigation height and go negative beyond that; with height 100, offset 20 gives 0.6.
            labelsStack.Opacity = 1 - (offset / _heightOfNavigationbar * 2);
            // Labels stay at their captured Y while progression is at least 0.5, then move
            // linearly to 0 as progression falls to 0; with Y 40 and progression 0.25, y is 20.
            var y = _boundsOfLabels.Y * 2 * _progression;
            if (y > _boundsOfLabels.Y) y = _boundsOfLabels.Y;
            else if (y < 0) y = 0;
            // Labels that have faded out stop taking touches, so they cannot be tapped while
            // invisible.
            labelsStack.InputTransparent = labelsStack.Opacity <= .01;
            labelsStack.Layout(new Rectangle(_boundsOfLabels.X, y, _boundsOfLabels.Width, _boundsOfLabels.Height));
            // Info labels show only in the last quarter of the collapse: 1 - 4p is clamped to 0 to
            // 1, so progression 0.1 gives 0.6 and anything at or above 0.25 gives 0. An offset at
            // the top forces them hidden regardless.
            var infoOpacity = 1 - (_progression * 4);
            if (infoOpacity < 0 || offset <= .001) infoOpacity = 0;
            else if (infoOpacity > 1) infoOpacity = 1;
            infoLabels.Opacity = infoOpacity;
        }

        /// <summary>
        /// Captures the reference bounds on the first allocation with a real width and ignores
        /// later ones. Example: a search stack 160 high and a label stack 100 high give a
        /// navigation height of 60 and CollapsedHeight 75; with info labels 30 high, _maxOffset is
        /// 70.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width < 1 || _boundsSet) return;
            _boundsOfSearchBar = searchBarStack.Bounds;
            _boundsOfLabels = labelsStack.Bounds;
            _heightOfNavigationbar = (searchBarStack.Bounds.Height - labelsStack.Bounds.Height);
            NavigationStartHeight = searchBarStack.Bounds.Height;
            CollapsedHeight = _heightOfNavigationbar + 15;
            _maxOffset = labelsStack.Bounds.Height - infoLabels.Bounds.Height;
            _boundsSet = true;
        }

        private void Picker_Focused(object sender, FocusEventArgs e)
        {
        }
    }
    
    /// <summary>
    /// Image source that draws a vector path with SkiaSharp and hands it out as a PNG stream; the
    /// path and stroke colour depend on the operating system theme.
    /// </summary>
    public class SkiaArrow : StreamImageSource
    {
        /// <summary>
        /// On Android only, requests the font asset through the platform dependency service at
        /// construction; other platforms return straight away.
        /// </summary>
        public SkiaArrow()
        {
            if (!Device.RuntimePlatform.Equals("Android")) return;
            var assetFileDependency = DependencyService.Get<IGetAssetFileDependency>();
            assetFileDependency.GetFont("fa-solid-900.ttf");
        }

        /// <summary>
        /// Scale input for DrawSvg, where it is divided by 10 in integer arithmetic.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(int), typeof(SkiaArrow), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ArrowColorProperty = BindableProperty.Create(nameof(ArrowColor), typeof(Color),
            typeof(SkiaArrow), default(Color), defaultBindingMode: BindingMode.TwoWay);

        public int Size
        {
            get => (int) GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public override Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<System.IO.Stream>> Stream => GetStreamAsync;

        /// <summary>
        /// Raises the loading events around drawing and links the caller's token to the source's
        /// own CancellationTokenSource. Cancellation does not stop DrawArrow; it only sets the flag
        /// passed to OnLoadingCompleted.
        /// </summary>
        public async System.Threading.Tasks.Task<System.IO.Stream> GetStreamAsync(
            System.Threading.CancellationToken userToken = default(System.Threading.CancellationToken))
        {
            OnLoadingStarted();
            userToken.Register(CancellationTokenSource.Cancel);
            var stream = await DrawArrow();
            OnLoadingCompleted(CancellationTokenSource.IsCancellationRequested);
            return stream;
        }
        /// <summary>
        /// Only ArrowColor changes raise OnSourceChanged, so consumers reload on a colour change
        /// but not on a Size change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == ArrowColorProperty.PropertyName) 
                OnSourceChanged();
        }
        
        public Color ArrowColor
        {
            get => (Color) GetValue(ArrowColorProperty);
            set => SetValue(ArrowColorProperty, value);
        }
        
        private async System.Threading.Tasks.Task<System.IO.Stream> DrawArrow()
        {
            Core.Theme.Theme currentTheme;
            // On iOS the theme is read on the main thread; other platforms call GetTheme on
            // whatever thread is drawing.
            if (Device.RuntimePlatform == "iOS")
            {
                currentTheme = await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(GetTheme);
            }
            else
            {
                currentTheme = GetTheme();
            }
            
            string path;
            string strokeColor;
            string fillColor;
            // The theme picks the path and the stroke colour, and the fill colour is the same for
            // both; any other theme value throws ArgumentOutOfRangeException.
            switch (currentTheme)
            {
                case Core.Theme.Theme.Dark:
                    path = "M 2.2552947,15.004115 C 1.7756897,14.825328 1.3642897,14.463579 1.1347732,13.961244 0.96124562,13.581451 0.91484242,13.167738 0.98563542,12.775159 1.0564284,12.38258 1.2444177,12.011135 1.5396758,11.715877 v 0 L 8.9321584,4.3233947 16.324641,11.715877 c 0.390524,0.390524 0.585786,0.902369 0.585786,1.414213 0,0.511845 -0.195262,1.02369 -0.585787,1.414214 -0.295258,0.295258 -0.666703,0.483248 -1.059281,0.55404 -0.39258,0.07079 -0.806293,0.02439 -1.186086,-0.149137 v 0 L 9.1248918,12.68555 3.7703962,14.955829 c -0.498321,0.222958 -1.0401545,0.225335 -1.5151015,0.04829 z";
                    strokeColor = "#FFFFFF";
                    fillColor = "#252556";
                    break;
                case Core.Theme.Theme.Light:
                    path = "M 4.4403886,14.777099 C 3.9607841,14.598313 3.5493842,14.236564 3.3198674,13.734229 3.14634,13.354436 3.0999366,12.940723 3.1707295,12.548144 3.2415226,12.155565 3.4295119,11.78412 3.72477,11.488862 v 0 l 7.392483,-7.3924824 7.392482,7.3924824 c 0.390524,0.390524 0.585787,0.902369 0.585787,1.414214 -10e-7,0.511844 -0.195263,1.023689 -0.585787,1.414213 -0.295258,0.295258 -0.666703,0.483248 -1.059282,0.554041 -0.392579,0.07079 -0.806292,0.02439 -1.186085,-0.149138 v 0 l -4.954382,-2.263656 -5.3544956,2.270278 c -0.498321,0.222958 -1.0401545,0.225335 -1.5151018,0.04828 z";
                    strokeColor = "#191919";
                    fillColor = "#252556";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            var bitmap = DrawSvg(path, strokeColor, fillColor);
            var image = SkiaSharp.SKImage.FromBitmap(bitmap);
            var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
            return data.AsStream();
        }
        
        /// <summary>
        /// Falls back to Dark when no IEnvironment implementation is registered.
        /// </summary>
        private static Core.Theme.Theme GetTheme()
        {
            var environment = DependencyService.Get<Themes.IEnvironment>();
            return environment?.GetOSTheme() ?? Core.Theme.Theme.Dark;
        }
        
        /// <summary>
        /// Draws the path twice, stroke then fill, onto a transparent bitmap sized from the path
        /// bounds and Size.
        /// </summary>
        private SkiaSharp.SKBitmap DrawSvg(string svgImagePath, string strokeColor, string fillColor)
        {
            var svgPath = SkiaSharp.SKPath.ParseSvgPathData(svgImagePath);

            var paint = new SkiaSharp.SKPaint
            {
                IsAntialias = true,
                Style = SkiaSharp.SKPaintStyle.Stroke,
                Color = SkiaSharp.SKColor.Parse(strokeColor),
                StrokeWidth = 6,
                StrokeCap = SkiaSharp.SKStrokeCap.Square,
                StrokeJoin = SkiaSharp.SKStrokeJoin.Round
            };
            
            svgPath.GetTightBounds(out var srcBounds);

            // Size / 10 is integer division: Size 60 gives a factor of 6, so bounds 16 wide become
            // a 96-pixel bitmap, and any Size below 10 gives zero width and height.
            var width = (int)Math.Ceiling(srcBounds.Width * (Size / 10));
            var height = (int)Math.Ceiling(srcBounds.Height * (Size / 10));

            var skiaBitmap = new SkiaSharp.SKBitmap(width, height, SkiaSharp.SKImageInfo.PlatformColorType, SkiaSharp.SKAlphaType.Premul);
            var skiaCanvas = new SkiaSharp.SKCanvas(skiaBitmap);

            skiaCanvas.Clear(SkiaSharp.SKColors.Transparent);

            // Maps the bounds plus 6 units onto the bitmap so the 6-wide stroke, which reaches 3
            // units past each edge, has room; with width 96 and bounds 16, the scale is 96 / 22.
            skiaCanvas.Scale(width / (srcBounds.Width + 6), height / (srcBounds.Height + 6));
            skiaCanvas.Save();
            // Shifts the path 2 units right inside the padding; Save and Restore undo only this
            // translation, not the scale above.
            skiaCanvas.Translate(2, 0);
            skiaCanvas.DrawPath(svgPath, paint);
            
            // Filling the same path over the stroke covers the stroke's inner half, leaving only
            // the outer part as an outline.
            paint.Style = SkiaSharp.SKPaintStyle.Fill;
            paint.StrokeWidth = 0;
            paint.Color = SkiaSharp.SKColor.Parse(fillColor);

            skiaCanvas.DrawPath(svgPath, paint);
            skiaCanvas.Restore();

            return skiaBitmap;
        }
    }
}
