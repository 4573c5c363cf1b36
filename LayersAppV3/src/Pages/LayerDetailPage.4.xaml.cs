/*
 * Builds, in code, the view tree for one list item: a 45-unit-high three-column grid holding a
 * rounded thumbnail, a title above a row of icons, and a category icon, followed by a thin
 * separator line. Every element is bound by path to the item's data context, so one template
 * serves all items. Converters are looked up by key, first in the root's resources and then in the
 * application's. The nested icon template is given the same root so that it resolves resources the
 * same way.
 */
using FFImageLoading.Forms;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Managers;
using LayersAppV3.Core.Repositories;
using LayersAppV3.Core.Services;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class LayerDetailPage : BasePage
    {
        private sealed partial class PoiItemTemplate
        {
            /// <summary>
            /// Returns a new container on every call. The object return type matches the
            /// DataTemplate factory signature, which is how the icon template's method is used
            /// below.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var container = new StackLayout();

                // The first column is fixed at 45 to match the thumbnail frame. The star column
                // lets the text take the remaining width. The auto column sizes to the category
                // icon.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(45d) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    ColumnSpacing = 10d,
                    HeightRequest = 45d
                };

                var imageFrame = new Frame
                {
                    Padding = new Thickness(2d),
                    BackgroundColor = Color.FromRgb(240, 240, 250),
                    CornerRadius = 8f,
                    HasShadow = false,
                    HeightRequest = 45d,
                    IsClippedToBounds = true,
                    WidthRequest = 45d
                };
                Grid.SetColumn(imageFrame, 0);
                // Visibility follows ImageUrl through the converter found by key. If no converter
                // is found, the binding gets none.
                imageFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ImageUrl", converter: FindConverter("StringNullOrEmptyBoolConverter")));

                // The outer frame's 2-unit padding and 8 radius form the border. This clipped
                // 5-radius frame rounds the image's own corners inside it.
                var innerFrame = new Frame
                {
                    Margin = new Thickness(0d),
                    Padding = new Thickness(0d),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 5f,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Fill,
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.Fill,
                    Visual = VisualMarker.Material
                };
                // This uses the same binding as the outer frame, so both frames hide and show
                // together.
                innerFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ImageUrl", converter: FindConverter("StringNullOrEmptyBoolConverter")));

                // The image is decoded at its displayed size in device-independent units, about 41
                // by 41 after the outer 2-unit padding, rather than at its full resolution.
                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    DownsampleToViewSize = true,
                    DownsampleUseDipUnits = true
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl"));

                innerFrame.Content = image;
                imageFrame.Content = innerFrame;
                grid.Children.Add(imageFrame);

                var textLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(textLayout, 1);

                var title = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    LineHeight = 1d,
                    MaxLines = 1
                };
                // A dynamic resource reference, so the font follows the "NunitoBold" resource,
                // including later changes to it.
                title.SetDynamicResource(Label.FontFamilyProperty, "NunitoBold");
                title.SetBinding(Label.TextProperty, new Binding("Title"));
                textLayout.Children.Add(title);

                var iconsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                // One icon view is created per element of TemplateIcons. The nested template
                // receives this root so that its resource lookups match this template's.
                iconsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("TemplateIcons"));
                var iconTemplate = new TemplateIconItemTemplate { root = root };
                BindableLayout.SetItemTemplate(iconsLayout, new DataTemplate(iconTemplate.LoadDataTemplate));
                textLayout.Children.Add(iconsLayout);
                grid.Children.Add(textLayout);

                var categoryIcon = new CachedImage
                {
                    Margin = new Thickness(5d),
                    DownsampleToViewSize = true,
                    DownsampleUseDipUnits = true
                };
                Grid.SetColumn(categoryIcon, 2);
                categoryIcon.SetBinding(CachedImage.SourceProperty, new Binding("CategoryIcon"));
                grid.Children.Add(categoryIcon);

                container.Children.Add(grid);

                // The separator is added to the vertical container after the grid, so it fills the
                // width under every item.
                var separator = new BoxView
                {
                    BackgroundColor = Color.FromRgb(223, 223, 233),
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.Fill
                };
                container.Children.Add(separator);

                return container;
            }

            /// <summary>
            /// Page resources take precedence over application resources. If the root holds the key
            /// with a value that is not a converter, the cast gives null and the application
            /// resources are never tried. If neither dictionary has the key, the method returns
            /// null.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value as IValueConverter;

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue as IValueConverter;

                return null;
            }
        }
    }
}
