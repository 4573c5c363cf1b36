using Xamarin.Forms;

namespace LayersAppV3.Controls.Video
{
    /// <summary>
    /// A clip stored on the device, given by its path.
    /// </summary>
    public class ResourceVideoSource : VideoSource
    {
        public static readonly BindableProperty PathProperty =
            BindableProperty.Create(nameof(Path), typeof(string), typeof(ResourceVideoSource), default(string));

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }
    }
}
