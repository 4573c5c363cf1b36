/*
 * Builds a data template whose cells are small gray labels showing each item's icon text in a font
 * found under a resource key; a missing or non-string resource leaves the label on its default
 * font.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class LayerDetailPage : BasePage
    {
        private DataTemplate CreateTemplateIconTemplate()
        {
            return new DataTemplate(() =>
            {
                object fontFamily = null;
                // Resources on this page come first; the application's resources are searched only
                // when this page has none or lacks the key.
                if (Resources == null || !Resources.TryGetValue("FontAwesome5ProLight", out fontFamily))
                {
                    Application.Current?.Resources?.TryGetValue("FontAwesome5ProLight", out fontFamily);
                }

                var iconLabel = new Label
                {
                    FontFamily = fontFamily as string,
                    FontSize = 12,
                    LineHeight = 1,
                    TextColor = Color.Gray
                };
                // Binds by property name to the item's Icon value.
                iconLabel.SetBinding(Label.TextProperty, nameof(TemplateIcon.Icon));

                return iconLabel;
            });
        }
    }
}
