/*
 * Builds the settings page entirely in code: a scroll view holding one vertical stack of cards,
 * grouped under translated header labels. The static helpers produce the cards, labels, switches
 * and rows. Switches, value labels, visibility and tap commands bind by path to properties of the
 * page's binding context. The inverter registered in Resources lets some cards or switches show
 * only when a bound flag is false.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LayersAppV3.Core.Localization;

namespace LayersAppV3.Pages
{
    public partial class SettingsPage : BasePage
    {
        /// <summary>
        /// Kept as a field, unlike the other controls, so code outside InitializeComponent can
        /// reach this hidden picker.
        /// </summary>
        private Picker picker;
        /// <summary>
        /// Both switches bind two-way to the same LocationAlwaysToggled path.
        /// ShowLocationAlwaysSwitch, inverted for this one, means exactly one of the pair is
        /// visible at a time.
        /// </summary>
        private Switch falseSwitchLocationAlways;
        private Switch trueSwitchLocationAlways;

        #region Layout

        private void InitializeComponent()
        {
            var invertBool = new Converters.BooleanInverterConverter();

            SetDynamicResource(BackgroundColorProperty, "Background");
            Title = Translate("Settings");
            Resources.Add("InvertBool", invertBool);

            var content = new StackLayout
            {
                Margin = new Thickness(0, 0),
                Spacing = 0
            };

            // Map
            content.Children.Add(CreateHeaderLabel("MapCaps", new Thickness(14)));

            var dynamicAdjustCard = CreateCard();
            dynamicAdjustCard.Children.Add(CreateToggleRow("DynamicAdjust", CreateSwitch("DynamicMapColor")));
            dynamicAdjustCard.Children.Add(CreateDescriptionLabel("DynamicAdjustMessage"));
            content.Children.Add(dynamicAdjustCard);

            var displayModeCard = CreateCard();
            displayModeCard.Margin = new Thickness(0, 10);
            displayModeCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("DynamicMapColor", converter: invertBool));
            var displayModeTap = new TapGestureRecognizer();
            displayModeTap.Tapped += DisplayModeTapped;
            displayModeCard.GestureRecognizers.Add(displayModeTap);
            displayModeCard.Children.Add(CreateValueRow("DefaultDisplayMode", "SelectedItem.Value"));
            content.Children.Add(displayModeCard);

            picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, "PickerItemList");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedItem");
            picker.ItemDisplayBinding = new Binding("Value");
            picker.IsVisible = false;
            content.Children.Add(picker);

            // Route options
            content.Children.Add(CreateHeaderLabel("RouteOptionsCaps", new Thickness(14, 40, 14, 14)));

            var educationCard = CreateCard();
            educationCard.Margin = new Thickness(0, 10);
            educationCard.Children.Add(CreateToggleRow("ShowEducationLayers", CreateSwitch("ShowEducationLayers")));
            educationCard.Children.Add(CreateDescriptionLabel("EducationFilterDescription"));
            content.Children.Add(educationCard);

            var locationAlwaysCard = CreateCard();
            locationAlwaysCard.IsVisible = Device.RuntimePlatform == Device.iOS;
            var locationAlwaysTap = new TapGestureRecognizer();
            locationAlwaysTap.SetBinding(TapGestureRecognizer.CommandProperty, "LocationAlwaysCommand");
            locationAlwaysCard.GestureRecognizers.Add(locationAlwaysTap);

            falseSwitchLocationAlways = CreateSwitch("LocationAlwaysToggled", BindingMode.TwoWay);
            falseSwitchLocationAlways.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLocationAlwaysSwitch", converter: invertBool));
            trueSwitchLocationAlways = CreateSwitch("LocationAlwaysToggled", BindingMode.TwoWay);
            trueSwitchLocationAlways.SetBinding(VisualElement.IsVisibleProperty, "ShowLocationAlwaysSwitch");

            var locationAlwaysRow = CreateToggleRow("LocationAlwaysTitle", falseSwitchLocationAlways);
            locationAlwaysRow.Children.Add(trueSwitchLocationAlways);
            locationAlwaysCard.Children.Add(locationAlwaysRow);
            locationAlwaysCard.Children.Add(CreateDescriptionLabel("LocationAlwaysDescription"));
            content.Children.Add(locationAlwaysCard);

            var alwaysOnCard = CreateCard();
            alwaysOnCard.Margin = new Thickness(0, 10);
            alwaysOnCard.Children.Add(CreateToggleRow("AlwaysOn", CreateSwitch("ScreenAlwaysOn")));
            alwaysOnCard.Children.Add(CreateDescriptionLabel("AlwaysOnMessage"));
            content.Children.Add(alwaysOnCard);

            var arrowsCard = CreateCard();
            arrowsCard.Margin = new Thickness(0, 10);
            arrowsCard.Children.Add(CreateToggleRow("ShowArrows", CreateSwitch("ShowArrows")));
            arrowsCard.Children.Add(CreateDescriptionLabel("ShowArrowsMessage"));
            content.Children.Add(arrowsCard);

            var poiOpeningCard = CreateCard();
            poiOpeningCard.Margin = new Thickness(0, 10);
            poiOpeningCard.Children.Add(CreateToggleRow("AutomaticPoiOpening", CreateSwitch("AutomaticPoiOpening")));
            poiOpeningCard.Children.Add(CreateDescriptionLabel("AutomaticPoiOpeningDescription"));
            content.Children.Add(poiOpeningCard);

            // Account
            content.Children.Add(CreateHeaderLabel("AccountCaps", new Thickness(14, 40, 14, 14)));

            var languageCard = CreateCard();
            var languageTap = new TapGestureRecognizer();
            languageTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeLanguageCommand");
            languageCard.GestureRecognizers.Add(languageTap);
            languageCard.Children.Add(CreateValueRow("Language", "Language"));
            content.Children.Add(languageCard);

            var passwordCard = CreateCard();
            passwordCard.Margin = new Thickness(0, 10);
            passwordCard.SetBinding(VisualElement.IsVisibleProperty, "IsLoggedIn");
            var passwordTap = new TapGestureRecognizer();
            passwordTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangePasswordCommand");
            passwordCard.GestureRecognizers.Add(passwordTap);
            var passwordRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            passwordRow.Children.Add(CreateTitleLabel("ChangePassword"));
            passwordCard.Children.Add(passwordRow);
            content.Children.Add(passwordCard);

            Content = new ScrollView { Content = content };
        }

        private static string Translate(string key)
        {
            // Resolves the text once, so labels built here keep that text until the page is
            // rebuilt.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static string GetStaticString(string key)
        {
            // The cast means the resource under this key must be a string.
            return (string)Application.Current.Resources[key];
        }

        private static StackLayout CreateCard()
        {
            var card = new StackLayout { Padding = new Thickness(16) };
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "GreyPress");
            return card;
        }

        private static Label CreateHeaderLabel(string key, Thickness margin)
        {
            var label = new Label { Text = Translate(key) };
            label.SetDynamicResource(Label.TextColorProperty, "TextColorGrey");
            label.Margin = margin;
            return label;
        }

        private static Label CreateTitleLabel(string key)
        {
            return new Label
            {
                Text = Translate(key),
                FontSize = 18,
                LineHeight = 1,
                FontFamily = GetStaticString("NunitoSemiBold"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
        }

        private static Label CreateDescriptionLabel(string key)
        {
            return new Label
            {
                Text = Translate(key),
                LineHeight = 1
            };
        }

        /// <summary>
        /// BindingMode.Default leaves the direction to IsToggled's own default.
        /// </summary>
        private static Switch CreateSwitch(string path, BindingMode mode = BindingMode.Default)
        {
            var toggle = new Switch { HorizontalOptions = LayoutOptions.End };
            toggle.SetDynamicResource(Switch.OnColorProperty, "PrimaryColor");
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(path, mode));
            return toggle;
        }

        private static StackLayout CreateToggleRow(string titleKey, Switch toggle)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(CreateTitleLabel(titleKey));
            row.Children.Add(toggle);
            return row;
        }

        /// <summary>
        /// The value path may be dotted, as with "SelectedItem.Value", which reads Value from the
        /// bound SelectedItem.
        /// </summary>
        private static StackLayout CreateValueRow(string titleKey, string valuePath)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(CreateTitleLabel(titleKey));

            var valueStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, valuePath);
            valueLabel.LineHeight = 1;
            valueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            valueLabel.VerticalTextAlignment = TextAlignment.End;
            valueStack.Children.Add(valueLabel);

            valueStack.Children.Add(new Label
            {
                Text = "\uF054",
                FontSize = 16,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineHeight = 1,
                FontFamily = GetStaticString("FontAwesome5ProRegular"),
                VerticalTextAlignment = TextAlignment.Center
            });

            row.Children.Add(valueStack);
            return row;
        }

        #endregion
    }
}
