/*
 * Builds a home page tile in code: an image inside a fixed-size rounded frame on the left, with
 * the title over the description on the right. Each of the six bindable properties copies its
 * value into one of the private controls or into the shared tap gesture, so the command and its
 * parameter stay together on that gesture. The gesture covers the whole tile.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A quick start tile of the home page: an image on a coloured square beside a title and a
    /// description. Tapping it runs ButtonTappedCommand with ButtonTappedCommandParameter.
    /// </summary>
    public class QuickStartButton : ContentView
    {
        private readonly Image _image;
        private readonly Frame _imageFrame;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;
        private readonly TapGestureRecognizer _tapGesture;

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(QuickStartButton), default(string),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._titleLabel.Text = (string)n);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(QuickStartButton), default(string),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._descriptionLabel.Text = (string)n);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(QuickStartButton), default(ImageSource),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._image.Source = (ImageSource)n);

        /// <summary>
        /// Colours the 60-unit square behind the image. Because the image keeps its aspect ratio,
        /// any space it leaves inside the square shows this colour.
        /// </summary>
        public static readonly BindableProperty ImageBackgroundColorProperty =
            BindableProperty.Create(nameof(ImageBackgroundColor), typeof(Color), typeof(QuickStartButton), default(Color),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._imageFrame.BackgroundColor = (Color)n);

        /// <summary>
        /// When tapped, the gesture passes its CommandParameter to the command, so with the
        /// parameter set to "x" a tap runs Execute("x"); an unset parameter reaches the command as
        /// null.
        /// </summary>
        public static readonly BindableProperty ButtonTappedCommandProperty =
            BindableProperty.Create(nameof(ButtonTappedCommand), typeof(ICommand), typeof(QuickStartButton), default(ICommand),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._tapGesture.Command = (ICommand)n);

        /// <summary>
        /// Any object is accepted and stored on the gesture as it is, so the command receives the
        /// same object that was bound here.
        /// </summary>
        public static readonly BindableProperty ButtonTappedCommandParameterProperty =
            BindableProperty.Create(nameof(ButtonTappedCommandParameter), typeof(object), typeof(QuickStartButton), default(object),
                propertyChanged: (b, o, n) => ((QuickStartButton)b)._tapGesture.CommandParameter = n);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Color ImageBackgroundColor
        {
            get => (Color)GetValue(ImageBackgroundColorProperty);
            set => SetValue(ImageBackgroundColorProperty, value);
        }

        public ICommand ButtonTappedCommand
        {
            get => (ICommand)GetValue(ButtonTappedCommandProperty);
            set => SetValue(ButtonTappedCommandProperty, value);
        }

        public object ButtonTappedCommandParameter
        {
            get => GetValue(ButtonTappedCommandParameterProperty);
            set => SetValue(ButtonTappedCommandParameterProperty, value);
        }

        public QuickStartButton()
        {
            // AspectFit scales the image to fit inside the padded area of the frame without
            // cropping it.
            _image = new Image { Aspect = Aspect.AspectFit };
            // A 60 by 60 frame with padding 10 on each side leaves a 40 by 40 area for the image.
            _imageFrame = new Frame
            {
                Padding = 10,
                CornerRadius = 8,
                HasShadow = false,
                HeightRequest = 60,
                WidthRequest = 60,
                Content = _image
            };

            // The title, at size 18, sits over a description in the default size; Spacing 0 in the
            // inner stack leaves no gap between them.
            _titleLabel = new Label { FontSize = 18 };
            _titleLabel.SetDynamicResource(Label.FontFamilyProperty, "NunitoBold");
            _titleLabel.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");
            _descriptionLabel = new Label();
            _descriptionLabel.SetDynamicResource(Label.TextColorProperty, "TextColorGrey");

            _tapGesture = new TapGestureRecognizer();
            GestureRecognizers.Add(_tapGesture);
            // The margin puts 16 units left and right and 8 above and below the tile. Spacing 16
            // separates the image square from the text column, which is centred vertically beside
            // it.
            Content = new StackLayout
            {
                Margin = new Thickness(16, 8),
                Orientation = StackOrientation.Horizontal,
                Spacing = 16,
                Children =
                {
                    _imageFrame,
                    new StackLayout
                    {
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Center,
                        Children = { _titleLabel, _descriptionLabel }
                    }
                }
            };
        }
    }
}
