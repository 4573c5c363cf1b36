using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Core.Localization
{
    /// <summary>
    /// {translation:Translate Text=Key} in XAML: the text of the key in the app's language, or the
    /// key itself when no text exists for it. Needs no service provider.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            return new Translator().Get(Text) ?? Text;
        }
    }
}
