/*
 * Builds a data template whose items are 107-unit square PancakeView containers holding an
 * ImageAddControl, tinted with the PrimaryColor resource.
 */
using LayersAppV3.Controls;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalPoi
{
    public partial class CreatePersonalPoiPage : BasePage
    {
        private static DataTemplate CreateImageAddTemplate()
        {
            // The factory lambda runs once per templated item, so each item gets its own view
            // instance.
            return new DataTemplate(() =>
            {
                var pancakeView = new PancakeView
                {
                    Margin = new Thickness(0, 10, 10, 0),
                    HeightRequest = 107,
                    WidthRequest = 107,
                    Content = new ImageAddControl()
                };
                // A dynamic resource reference re-applies the color whenever the PrimaryColor
                // resource entry is replaced at runtime.
                pancakeView.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
                return pancakeView;
            });
        }
    }
}
