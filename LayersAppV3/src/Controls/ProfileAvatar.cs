using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The round profile picture of the account page, showing AvatarImage.
    /// </summary>
    public class ProfileAvatar : ContentView
    {
        private readonly Image _image;

        public static readonly BindableProperty AvatarImageProperty =
            BindableProperty.Create(nameof(AvatarImage), typeof(ImageSource), typeof(ProfileAvatar), default(ImageSource),
                propertyChanged: (b, o, n) => ((ProfileAvatar)b)._image.Source = (ImageSource)n);

        public ImageSource AvatarImage
        {
            get => (ImageSource)GetValue(AvatarImageProperty);
            set => SetValue(AvatarImageProperty, value);
        }

        public ProfileAvatar()
        {
            _image = new Image { Aspect = Aspect.AspectFill };
            var frame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent,
                Content = _image
            };
            // Keeps the frame a circle at whatever size the page gives the avatar.
            frame.SizeChanged += (s, e) => frame.CornerRadius = (float)(frame.Width / 2);
            Content = frame;
        }
    }
}
