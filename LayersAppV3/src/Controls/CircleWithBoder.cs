/*
 * Draws a single Ellipse whose fill, stroke and square size follow the bindable properties. Each
 * property callback writes into the shared ellipse that the constructor creates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A filled circle of Size units with a border, drawn behind a category glyph.
    /// </summary>
    public class CircleWithBoder : ContentView
    {
        private readonly Ellipse _circle;

        /// <summary>
        /// Until BorderColor is set, the stroke stays unset, because the default value fires no
        /// callback.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleWithBoder), default(Color),
                propertyChanged: (b, o, n) => ((CircleWithBoder)b)._circle.Stroke = new SolidColorBrush((Color)n));

        /// <summary>
        /// Takes a Color or a hex string, because the category list gives its colours as hex
        /// strings.
        /// </summary>
        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(object), typeof(CircleWithBoder), null,
                propertyChanged: (b, o, n) => ((CircleWithBoder)b)._circle.Fill =
                    new SolidColorBrush(n is string hex ? Color.FromHex(hex) : n is Color color ? color : Color.Default));

        /// <summary>
        /// The default diameter is 55 units. The constructor applies it itself, since an unchanged
        /// default fires no callback.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(CircleWithBoder), 55d,
                propertyChanged: (b, o, n) => ((CircleWithBoder)b).ApplySize((double)n));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// A hex string such as "#FF0000" is parsed with Color.FromHex. A value that is neither a
        /// string nor a Color, null included, fills the circle with Color.Default.
        /// </summary>
        public object FillColor
        {
            get => GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public CircleWithBoder()
        {
            _circle = new Ellipse
            {
                StrokeThickness = 2,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            ApplySize(Size);
            Content = _circle;
        }

        /// <summary>
        /// Width and height get the same value, so the ellipse stays a circle; for example, Size 40
        /// gives a 40 by 40 circle.
        /// </summary>
        private void ApplySize(double size)
        {
            _circle.WidthRequest = size;
            _circle.HeightRequest = size;
        }
    }
}
