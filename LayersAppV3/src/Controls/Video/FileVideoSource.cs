using Xamarin.Forms;

namespace LayersAppV3.Controls.Video
{
    /// <summary>
    /// A clip given by a file path or URL.
    /// </summary>
    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty =
            BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource), default(string));

        public string File
        {
            get => (string)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }
    }
}
