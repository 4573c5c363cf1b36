/*
 * Builds the filter page's view tree in code. A header row holds back, title and reset labels.
 * Below it a scrolling stack holds a radius slider, a route-length range slider, horizontal tag
 * chips and a four-column category grid. A save button and a busy overlay sit on top of this in
 * one grid. Controls bind their values and commands to the binding context and take colors from
 * dynamic resources.
 */
using LayersAppV3.Controls;
using LayersAppV3.Converters;
using LayersAppV3.Core;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Effects;
using LayersAppV3.TemplateSelectors;
using LayersAppV3.Views;
using Plugin.Geolocator;
using System;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.RangeSlider.Forms;
using IosPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace LayersAppV3.Pages
{
    public partial class FilterPage : BasePage
    {
        /// <summary>
        /// The selector must be added to Resources before the tag row reads it back by key, or the
        /// lookup throws.
        /// </summary>
        private void InitializeComponent()
        {
            var tagChipView = new DataTemplate(LoadTagChipView);
            var tagPlusButtonView = new DataTemplate(LoadTagPlusButtonView);
            var invertBool = new BooleanInverterConverter();
            var routeLengthSlider = new RangeSlider();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("Root", this);
            if (StyleId == null) StyleId = "Root";
            nameScope.RegisterName("RouteLengthSlider", routeLengthSlider);
            if (routeLengthSlider.StyleId == null) routeLengthSlider.StyleId = "RouteLengthSlider";
            Root = this;
            RouteLengthSlider = routeLengthSlider;

            SetValue(IosPage.UseSafeAreaProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "Background");

            Resources.Add("TagChipView", tagChipView);
            Resources.Add("TagPlusButtonView", tagPlusButtonView);
            Resources.Add("InvertBool", invertBool);
            Resources.Add("TagChipTemplateSelector", new TagChipTemplateSelector
            {
                Chip = tagChipView,
                PlusButton = tagPlusButtonView
            });

            // Header
            var headerGrid = new Grid
            {
                Padding = new Thickness(20, 10, 20, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var backLabel = new Label
            {
                FontFamily = FontResource("FontAwesome5ProSolid"),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                LineHeight = 1,
                Text = "\uF053",
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(backLabel, 0);
            backLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CloseDontSaveCommand"));
            backLabel.GestureRecognizers.Add(closeTap);
            headerGrid.Children.Add(backLabel);

            var titleLabel = new Label
            {
                FontFamily = FontResource("NunitoBold"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Filter",
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetDynamicResource(Label.TextColorProperty, "TextColor");
            headerGrid.Children.Add(titleLabel);

            var resetLabel = new Label
            {
                FontFamily = FontResource("NunitoRegular"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                Text = Translate("Reset"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(resetLabel, 2);
            resetLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
            var resetTap = new TapGestureRecognizer();
            resetTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ResetCommand"));
            resetLabel.GestureRecognizers.Add(resetTap);
            headerGrid.Children.Add(resetLabel);

            var pageStack = new StackLayout();
            pageStack.Children.Add(headerGrid);
            pageStack.Children.Add(CreateSeparator());

            var scrollContent = new StackLayout();

            // Radius
            var radiusStack = new StackLayout
            {
                Margin = new Thickness(20),
                Spacing = 0
            };

            radiusStack.Children.Add(new Label
            {
                Margin = new Thickness(10, 0),
                FontFamily = FontResource("NunitoSemiBold"),
                FontSize = 18,
                Text = Translate("ChangeRadius")
            });

            var rangeSpan = new Span();
            rangeSpan.SetBinding(Span.TextProperty, new Binding("Range"));
            var rangeText = new FormattedString();
            rangeText.Spans.Add(rangeSpan);
            rangeText.Spans.Add(new Span { Text = " km" });
            var rangeLabel = new Label
            {
                Margin = new Thickness(10, 20),
                FontFamily = FontResource("NunitoBold"),
                FormattedText = rangeText
            };
            rangeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Unlimited", converter: invertBool));
            radiusStack.Children.Add(rangeLabel);

            var unlimitedLabel = new Label
            {
                Margin = new Thickness(10, 20),
                FontFamily = FontResource("NunitoSemiBold"),
                Text = Translate("Unlimited")
            };
            unlimitedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Unlimited"));
            radiusStack.Children.Add(unlimitedLabel);

            var radiusSlider = new Slider
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Maximum = 51,
                Minimum = 1
            };
            radiusSlider.SetDynamicResource(Slider.MaximumTrackColorProperty, "SecondTextColorGrey");
            radiusSlider.SetDynamicResource(Slider.MinimumTrackColorProperty, "PrimaryColor");
            radiusSlider.SetDynamicResource(Slider.ThumbColorProperty, "PrimaryColor");
            radiusSlider.SetBinding(Slider.ValueProperty, new Binding("Range"));
            radiusStack.Children.Add(radiusSlider);

            var radiusScale = new FlexLayout
            {
                Margin = new Thickness(10, 0),
                JustifyContent = FlexJustify.SpaceBetween
            };
            radiusScale.Children.Add(new Label { Text = "0 km" });
            radiusScale.Children.Add(new Label { Text = "25 km" });
            radiusScale.Children.Add(new Label { Text = "50 km" });
            radiusStack.Children.Add(radiusScale);

            scrollContent.Children.Add(radiusStack);
            scrollContent.Children.Add(CreateSeparator());

            // Route length
            var routeLengthStack = new StackLayout
            {
                Margin = new Thickness(20)
            };

            routeLengthStack.Children.Add(new Label
            {
                FontFamily = FontResource("NunitoSemiBold"),
                FontSize = 18,
                Text = Translate("RouteLength")
            });

            routeLengthSlider.SetDynamicResource(RangeSlider.ActiveColorProperty, "PrimaryColor");
            routeLengthSlider.BarHeight = 10;
            routeLengthSlider.HorizontalOptions = LayoutOptions.FillAndExpand;
            routeLengthSlider.SetBinding(RangeSlider.LowerValueProperty, new Binding("LowerRouteLength"));
            routeLengthSlider.MaterialUI = true;
            routeLengthSlider.MaxThumbTextHidden = false;
            routeLengthSlider.MaximumValue = 51;
            routeLengthSlider.MinThumbTextHidden = false;
            routeLengthSlider.MinimumValue = 0;
            routeLengthSlider.ShowTextAboveThumbs = true;
            routeLengthSlider.StepValue = 1;
            routeLengthSlider.StepValueContinuously = false;
            routeLengthSlider.SetDynamicResource(RangeSlider.TextColorProperty, "TextColor");
            routeLengthSlider.TextSize = 15;
            routeLengthSlider.SetBinding(RangeSlider.UpperValueProperty, new Binding("UpperRouteLength"));
            routeLengthSlider.VerticalOptions = LayoutOptions.Center;
            routeLengthSlider.Visual = VisualMarker.Material;
            routeLengthSlider.Effects.Add(new RangeSliderEffect());
            routeLengthStack.Children.Add(routeLengthSlider);

            scrollContent.Children.Add(routeLengthStack);
            scrollContent.Children.Add(CreateSeparator());

            // Tags
            var tagsStack = new StackLayout
            {
                Margin = new Thickness(20)
            };

            tagsStack.Children.Add(new Label
            {
                FontFamily = FontResource("NunitoSemiBold"),
                FontSize = 18,
                Text = Translate("Tags")
            });

            var tagsRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            tagsRow.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Tags"));
            BindableLayout.SetItemTemplateSelector(tagsRow, (DataTemplateSelector)Resources["TagChipTemplateSelector"]);
            tagsStack.Children.Add(new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = tagsRow });

            scrollContent.Children.Add(tagsStack);
            scrollContent.Children.Add(CreateSeparator());

            // Categories
            var categoriesSection = new Grid
            {
                Margin = new Thickness(0, 0, 0, 100)
            };

            categoriesSection.Children.Add(new Label
            {
                Margin = new Thickness(30, 30, 30, 15),
                FontFamily = FontResource("NunitoSemiBold"),
                FontSize = 18,
                Text = Translate("Categories")
            });

            var categoriesGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            categoriesGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Background");
            categoriesGrid.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Categories"));
            BindableLayout.SetItemTemplate(categoriesGrid, new DataTemplate(LoadCategoryView));
            categoriesSection.Children.Add(categoriesGrid);

            scrollContent.Children.Add(categoriesSection);

            pageStack.Children.Add(new ScrollView { Content = scrollContent });

            var mainGrid = new Grid();
            mainGrid.Children.Add(pageStack);

            var saveButton = new PrimaryButton
            {
                Margin = new Thickness(0, 0, 0, 20),
                ButtonText = Translate("Save"),
                VerticalOptions = LayoutOptions.End
            };
            saveButton.SetBinding(PrimaryButton.ActionCommandProperty, new Binding("CloseSaveCommand"));
            saveButton.SetValue(PrimaryButton.IsActiveProperty, true);
            mainGrid.Children.Add(saveButton);

            var busyView = new CYRITRABusyView();
            busyView.SetBinding(CYRITRABusyView.IsBusyProperty, new Binding("IsBusy"));
            mainGrid.Children.Add(busyView);

            Content = mainGrid;
        }

        private static BoxView CreateSeparator()
        {
            var separator = new BoxView
            {
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "SeperatorColor");
            return separator;
        }

        private static string FontResource(string key)
        {
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
            {
                // The implicit conversion yields the current platform's value.
                if (value is OnPlatform<string> onPlatform)
                    return onPlatform;
                return value as string;
            }
            // Null is returned when there is no running application or the key is missing, which
            // leaves the font family unset.
            return null;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
