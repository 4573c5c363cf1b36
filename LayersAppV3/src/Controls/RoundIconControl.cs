/*
 * Builds a round button: a Frame sized by Size holds a centred Label with the glyph, and a tap
 * recognizer on the Frame runs Action. Each bindable property has a change callback that pushes
 * its new value straight into the Frame, the Label or the recognizer, so these child views are
 * created in the constructor before any value can arrive. Size alone goes through ApplySize, which
 * the constructor also calls once, because a property's callback does not run for its default
 * value.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A round icon button: a circle of Size units holding one icon-font glyph. Tapping it runs
    /// Action.
    /// </summary>
    public class RoundIconControl : ContentView
    {
        private readonly Frame _circle;
        private readonly Label _iconLabel;
        private readonly TapGestureRecognizer _tapGesture;

        /// <summary>
        /// A null command clears the recognizer's command, so taps then do nothing.
        /// </summary>
        public static readonly BindableProperty ActionProperty =
            BindableProperty.Create(nameof(Action), typeof(ICommand), typeof(RoundIconControl), default(ICommand),
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._tapGesture.Command = (ICommand)n);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(RoundIconControl), default(string),
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._iconLabel.Text = (string)n);

        public static readonly BindableProperty IconFontProperty =
            BindableProperty.Create(nameof(IconFont), typeof(string), typeof(RoundIconControl), default(string),
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._iconLabel.FontFamily = (string)n);

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(RoundIconControl), default(Color),
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._iconLabel.TextColor = (Color)n);

        /// <summary>
        /// IconSize and FontSize both write the label's FontSize, so whichever was set last decides
        /// the glyph size; their default of -1 never reaches the label, since the callbacks only
        /// run on a change.
        /// </summary>
        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize), typeof(double), typeof(RoundIconControl), -1d,
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._iconLabel.FontSize = (double)n);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RoundIconControl), -1d,
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._iconLabel.FontSize = (double)n);

        /// <summary>
        /// The default of 42 gives a circle 42 wide and 42 high with corner radius 21.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(RoundIconControl), 42d,
                propertyChanged: (b, o, n) => ((RoundIconControl)b).ApplySize((double)n));

        public static readonly BindableProperty CircleBackgroundColorProperty =
            BindableProperty.Create(nameof(CircleBackgroundColor), typeof(Color), typeof(RoundIconControl), Color.Transparent,
                propertyChanged: (b, o, n) => ((RoundIconControl)b)._circle.BackgroundColor = (Color)n);

        public ICommand Action
        {
            get => (ICommand)GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string IconFont
        {
            get => (string)GetValue(IconFontProperty);
            set => SetValue(IconFontProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public double IconSize
        {
            get => (double)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public Color CircleBackgroundColor
        {
            get => (Color)GetValue(CircleBackgroundColorProperty);
            set => SetValue(CircleBackgroundColorProperty, value);
        }

        public RoundIconControl()
        {
            _iconLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineHeight = 1
            };
            // The glyph colour starts from the TextColor resource; IconColor's callback writes
            // TextColor on the label directly.
            _iconLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");

            _tapGesture = new TapGestureRecognizer();
            _circle = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = _iconLabel
            };
            // The recognizer sits on the circle and not on this view, so when the view is laid out
            // larger than Size, only taps inside the circle's area run Action.
            _circle.GestureRecognizers.Add(_tapGesture);
            // Sizes the circle for the default Size, which never triggers SizeProperty's callback;
            // any later Size value resizes it again.
            ApplySize(Size);
            Content = _circle;
        }

        private void ApplySize(double size)
        {
            _circle.WidthRequest = size;
            _circle.HeightRequest = size;
            // Half the side as corner radius turns the square Frame into a circle, e.g. size 30
            // gives radius 15.
            _circle.CornerRadius = (float)(size / 2);
        }
    }
}
