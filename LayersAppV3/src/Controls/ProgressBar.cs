/*
 * Wraps the built-in Xamarin.Forms progress bar and forwards the fraction and the two colours to
 * it through property callbacks.
 */
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A progress bar for a fraction from 0 to 1 (Percentage), in the given bar colours.
    /// </summary>
    public class ProgressBar : ContentView
    {
        /// <summary>
        /// The name is fully qualified because this class's own name hides
        /// Xamarin.Forms.ProgressBar inside it.
        /// </summary>
        private readonly Xamarin.Forms.ProgressBar _bar;

        /// <summary>
        /// The value passes unchanged into the Progress of the inner bar; for example, 0.25 fills a
        /// quarter of the bar.
        /// </summary>
        public static readonly BindableProperty PercentageProperty =
            BindableProperty.Create(nameof(Percentage), typeof(float), typeof(ProgressBar), 0f,
                propertyChanged: (b, o, n) => ((ProgressBar)b)._bar.Progress = (float)n);

        /// <summary>
        /// BackgroundColor colours the track behind the filled part, and the next property colours
        /// the filled part. Until a colour is set, the default fires no callback, so the inner bar
        /// keeps its own colours.
        /// </summary>
        public static readonly BindableProperty BarBackgroundColorProperty =
            BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(ProgressBar), default(Color),
                propertyChanged: (b, o, n) => ((ProgressBar)b)._bar.BackgroundColor = (Color)n);

        public static readonly BindableProperty BarForegroundColorProperty =
            BindableProperty.Create(nameof(BarForegroundColor), typeof(Color), typeof(ProgressBar), default(Color),
                propertyChanged: (b, o, n) => ((ProgressBar)b)._bar.ProgressColor = (Color)n);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ProgressBar), 0f);

        public float Percentage
        {
            get => (float)GetValue(PercentageProperty);
            set => SetValue(PercentageProperty, value);
        }

        public Color BarBackgroundColor
        {
            get => (Color)GetValue(BarBackgroundColorProperty);
            set => SetValue(BarBackgroundColorProperty, value);
        }

        public Color BarForegroundColor
        {
            get => (Color)GetValue(BarForegroundColorProperty);
            set => SetValue(BarForegroundColorProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ProgressBar()
        {
            // FillAndExpand makes the bar fill the height the page gives this view.
            _bar = new Xamarin.Forms.ProgressBar { VerticalOptions = LayoutOptions.FillAndExpand };
            Content = _bar;
        }
    }
}
