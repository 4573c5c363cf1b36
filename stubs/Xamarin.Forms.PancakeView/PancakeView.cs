// Stand-in for the Xamarin.Forms.PancakeView package (not served here): a ContentView with rounded
// corners, a border, a shadow and a gradient background. It keeps these as bindable properties;
// nothing is drawn.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// Stores the corner radius, border, shadow and gradient as bindable properties but draws
    /// nothing, unlike PancakeView, which renders them. The gradient runs from (0,0) to (1,0) by
    /// default, and the default value creator gives each view its own stop collection.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), default(Border));

        public static readonly BindableProperty ShadowProperty =
            BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), default(DropShadow));

        public static readonly BindableProperty BackgroundGradientStopsProperty =
            BindableProperty.Create(nameof(BackgroundGradientStops), typeof(GradientStopCollection), typeof(PancakeView),
                defaultValueCreator: _ => new GradientStopCollection());

        public static readonly BindableProperty BackgroundGradientStartPointProperty =
            BindableProperty.Create(nameof(BackgroundGradientStartPoint), typeof(Point), typeof(PancakeView), new Point(0, 0));

        public static readonly BindableProperty BackgroundGradientEndPointProperty =
            BindableProperty.Create(nameof(BackgroundGradientEndPoint), typeof(Point), typeof(PancakeView), new Point(1, 0));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Border Border
        {
            get => (Border)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }

        public DropShadow Shadow
        {
            get => (DropShadow)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }

        public GradientStopCollection BackgroundGradientStops
        {
            get => (GradientStopCollection)GetValue(BackgroundGradientStopsProperty);
            set => SetValue(BackgroundGradientStopsProperty, value);
        }

        /// <summary>Start of the gradient, in fractions of the view's size.</summary>
        public Point BackgroundGradientStartPoint
        {
            get => (Point)GetValue(BackgroundGradientStartPointProperty);
            set => SetValue(BackgroundGradientStartPointProperty, value);
        }

        /// <summary>End of the gradient, in fractions of the view's size.</summary>
        public Point BackgroundGradientEndPoint
        {
            get => (Point)GetValue(BackgroundGradientEndPointProperty);
            set => SetValue(BackgroundGradientEndPointProperty, value);
        }
    }
}
