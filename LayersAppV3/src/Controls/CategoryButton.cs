/*
 * Builds a tappable category tile in code. Each bindable property pushes its new value straight
 * into the private image, the caption or the tap gesture created in the constructor, so those
 * controls must exist before any binding sets a value. Being active changes only the opacity, not
 * whether a tap runs the command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A search category button (image above a caption). Inactive buttons are dimmed; tapping runs
    /// OnTapCommand.
    /// </summary>
    public class CategoryButton : ContentView
    {
        private readonly Image _image;
        private readonly Label _label;
        private readonly TapGestureRecognizer _tapGesture;

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(CategoryButton), default(string),
                propertyChanged: (b, o, n) => ((CategoryButton)b)._label.Text = (string)n);

        /// <summary>
        /// The string reaches Image.Source through the implicit string-to-ImageSource conversion of
        /// Xamarin.Forms.
        /// </summary>
        public static readonly BindableProperty ImageNameProperty =
            BindableProperty.Create(nameof(ImageName), typeof(string), typeof(CategoryButton), default(string),
                propertyChanged: (b, o, n) => ((CategoryButton)b)._image.Source = (string)n);

        /// <summary>
        /// Property callbacks run only when the value changes, so the default false never reaches
        /// this lambda; the constructor sets the matching 0.5 opacity itself.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(CategoryButton), false,
                propertyChanged: (b, o, n) => ((CategoryButton)b).Opacity = (bool)n ? 1 : 0.5);

        /// <summary>
        /// A new command replaces the old one on the gesture. The gesture sits on the whole view,
        /// so a tap on the image or on the caption runs it.
        /// </summary>
        public static readonly BindableProperty OnTapCommandProperty =
            BindableProperty.Create(nameof(OnTapCommand), typeof(ICommand), typeof(CategoryButton), default(ICommand),
                propertyChanged: (b, o, n) => ((CategoryButton)b)._tapGesture.Command = (ICommand)n);

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public string ImageName
        {
            get => (string)GetValue(ImageNameProperty);
            set => SetValue(ImageNameProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public ICommand OnTapCommand
        {
            get => (ICommand)GetValue(OnTapCommandProperty);
            set => SetValue(OnTapCommandProperty, value);
        }

        public CategoryButton()
        {
            Opacity = 0.5;
            _image = new Image { HeightRequest = 40, Aspect = Aspect.AspectFit };
            _label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            _label.SetDynamicResource(Label.FontFamilyProperty, "NunitoBold");
            _label.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");

            _tapGesture = new TapGestureRecognizer();
            GestureRecognizers.Add(_tapGesture);
            // Spacing 4 separates the image from the caption, and the caption centres its text
            // under the image.
            Content = new StackLayout { Spacing = 4, Children = { _image, _label } };
        }
    }
}
