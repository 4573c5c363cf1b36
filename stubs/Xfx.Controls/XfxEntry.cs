// Stand-in for the Xfx.Controls package (not served here): XfxEntry, an Entry with a floating
// placeholder and an error line. Only the members the app's XAML and code use; nothing is drawn.
using Xamarin.Forms;

namespace Xfx
{
    public class XfxEntry : Entry
    {
        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(XfxEntry), default(string));

        public static readonly BindableProperty ActivePlaceholderColorProperty =
            BindableProperty.Create(nameof(ActivePlaceholderColor), typeof(Color), typeof(XfxEntry), Color.Default);

        /// <summary>Shown under the entry; null or empty means no error.</summary>
        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        /// <summary>Colour of the placeholder once it has floated above the text.</summary>
        public Color ActivePlaceholderColor
        {
            get => (Color)GetValue(ActivePlaceholderColorProperty);
            set => SetValue(ActivePlaceholderColorProperty, value);
        }
    }
}
