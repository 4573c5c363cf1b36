/*
 * Builds in code one layer row on the map: a tappable card with picture, publisher, title,
 * description, feature icons and counters, plus two buttons beside it. Most bindings are one-time,
 * so values are read once from the binding context. Each tap recognizer passes that whole context
 * as its command parameter. Helpers read application resources and translations, which must be
 * loaded before InitializeComponent runs.
 */
using FFImageLoading.Forms;
using LayersAppV3.Converters;
using LayersAppV3.Core.Localization;
using LayersAppV3.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
	public partial class LayerRowOnMap : Grid
	{
      private LayerRowOnMap rootView;
      private TapGestureRecognizer CarouselItemAction;
      private Frame ArSquare;
      private TapGestureRecognizer PoiCountBoxAction;
      private TapGestureRecognizer UseLayerButtonAction;
      private TapGestureRecognizer InfoButtonAction;

		private void InitializeComponent() {
         var nullConverter = new StringNullOrEmptyBoolConverter();
         var metersToMetricStringConverter = new MetersToMetricStringConverter();
         var dateNotNullConverter = new DateNotNullConverter();
         var metersNotZeroConverter = new MetersNotZeroConverter();

         rootView = this;
         rootView.HorizontalOptions = LayoutOptions.FillAndExpand;
         rootView.VerticalOptions = LayoutOptions.FillAndExpand;
         rootView.Resources.Add("nullConverter", nullConverter);
         rootView.Resources.Add("MetersToMetricStringConverter", metersToMetricStringConverter);
         rootView.Resources.Add("dateNotNullConverter", dateNotNullConverter);
         rootView.Resources.Add("MetersNotZeroConverter", metersNotZeroConverter);

         // Card with the layer picture and its details
         CarouselItemAction = new TapGestureRecognizer();
         CarouselItemAction.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
         var cardGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
         cardGrid.GestureRecognizers.Add(CarouselItemAction);

         var layerImage = new CachedImage {
            Aspect = Aspect.AspectFill,
            DownsampleToViewSize = true,
            ErrorPlaceholder = ImageSource.FromFile("placeholder_big"),
            LoadingPlaceholder = ImageSource.FromFile("placeholder_big")
         };
         layerImage.SetDynamicResource(VisualElement.BackgroundColorProperty, "CellColor");
         layerImage.SetBinding(CachedImage.SourceProperty, new Binding("ImageUrl", BindingMode.OneTime));

         var layerImageFrame = new Frame {
            Margin = new Thickness(0, 17, 0, 10),
            Padding = new Thickness(0),
            CornerRadius = 5,
            HasShadow = false,
            IsClippedToBounds = true,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = layerImage
         };
         Grid.SetColumn(layerImageFrame, 0);
         cardGrid.Children.Add(layerImageFrame);

         var detailsGrid = new Grid { Margin = new Thickness(10, 27, 10, 20) };
         Grid.SetColumn(detailsGrid, 0);

         // Publisher logo and name
         var companyRow = new StackLayout {
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.Start
         };

         var companyImage = new CachedImage {
            Aspect = Aspect.AspectFill,
            ErrorPlaceholder = ImageSource.FromFile("placeholder_small"),
            LoadingPlaceholder = ImageSource.FromFile("placeholder_small"),
            HeightRequest = 34,
            WidthRequest = 34,
            VerticalOptions = LayoutOptions.FillAndExpand
         };
         companyImage.SetBinding(CachedImage.SourceProperty, new Binding("CompanyPicture", BindingMode.OneTime));

         var companyImageFrame = new Frame {
            Padding = new Thickness(0),
            CornerRadius = 5,
            HasShadow = false,
            IsClippedToBounds = true,
            VerticalOptions = LayoutOptions.Start,
            Content = companyImage
         };

         var companyShadowFrame = new CustomShadowFrame {
            Padding = new Thickness(2),
            CornerRadius = 7,
            HasShadow = false,
            HorizontalOptions = LayoutOptions.Start,
            IsClippedToBounds = true,
            Content = companyImageFrame
         };
         companyShadowFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Background");
         companyRow.Children.Add(companyShadowFrame);

         var companyNameLabel = new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            FontSize = 12,
            TextColor = AppResource<Color>("TextColorWhite"),
            VerticalOptions = LayoutOptions.CenterAndExpand
         };
         companyNameLabel.SetBinding(Label.TextProperty, new Binding("CompanyName", BindingMode.OneTime));
         companyNameLabel.Effects.Add(GrayShadow(0, 3, 4));
         companyRow.Children.Add(companyNameLabel);
         detailsGrid.Children.Add(companyRow);

         // Title, description, badges and counters
         var bottomGrid = new Grid {
            VerticalOptions = LayoutOptions.EndAndExpand,
            ColumnDefinitions = {
               new ColumnDefinition { Width = GridLength.Star },
               new ColumnDefinition { Width = GridLength.Auto },
               new ColumnDefinition { Width = new GridLength(60) }
            }
         };

         var textGrid = new Grid { HorizontalOptions = LayoutOptions.StartAndExpand };
         Grid.SetColumn(textGrid, 0);
         var textStack = new StackLayout {
            HeightRequest = 115,
            HorizontalOptions = LayoutOptions.StartAndExpand
         };

         var nameLabel = new Label {
            LineBreakMode = LineBreakMode.TailTruncation,
            LineHeight = 1,
            MaxLines = 1,
            Style = AppResource<Style>("H1")
         };
         nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneTime));
         nameLabel.Effects.Add(GrayShadow(0, 3, 4));
         textStack.Children.Add(nameLabel);

         var separator = new BoxView {
            Margin = new Thickness(0, 5),
            HeightRequest = 1,
            WidthRequest = 30,
            HorizontalOptions = LayoutOptions.Start
         };
         separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "TextColorWhite");
         textStack.Children.Add(separator);

         var descriptionLabel = new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            MaxLines = 2,
            TextColor = AppResource<Color>("TextColorWhite")
         };
         descriptionLabel.SetBinding(Label.TextProperty, new Binding("ShortDescription", BindingMode.OneTime));
         descriptionLabel.Effects.Add(GrayShadow(3, 3, 35));
         textStack.Children.Add(descriptionLabel);

         textGrid.Children.Add(textStack);
         bottomGrid.Children.Add(textGrid);

         ArSquare = new Frame {
            Margin = new Thickness(0, 0, 0, 0),
            Padding = new Thickness(0),
            BackgroundColor = Color.FromRgb(74, 65, 159),
            CornerRadius = 7,
            HasShadow = false,
            HeightRequest = 34,
            WidthRequest = 34,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Content = new Label {
               FontFamily = AppResource<string>("NunitoBold"),
               HorizontalOptions = LayoutOptions.Center,
               HorizontalTextAlignment = TextAlignment.Center,
               Text = "AR",
               TextColor = Color.White,
               VerticalOptions = LayoutOptions.Center,
               VerticalTextAlignment = TextAlignment.Center
            }
         };
         Grid.SetColumn(ArSquare, 1);
         ArSquare.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsArGame", BindingMode.OneTime));
         bottomGrid.Children.Add(ArSquare);

         var iconsGrid = new Grid {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.EndAndExpand
         };
         Grid.SetColumn(iconsGrid, 2);
         var iconsStack = new StackLayout { Padding = new Thickness(0, 0, 10, 0) };

         iconsStack.Children.Add(CreateIconLabel("\uF4D7", new Binding("RouteJsonUrl", BindingMode.OneTime, nullConverter)));
         iconsStack.Children.Add(CreateIconLabel("\uF11B", new Binding("IsGame", BindingMode.OneTime)));
         iconsStack.Children.Add(CreateIconLabel("\uF736", new Binding("StartDate", BindingMode.OneTime, dateNotNullConverter)));

         var routeLengthLabel = new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            FontSize = 13,
            HorizontalOptions = LayoutOptions.End,
            TextColor = AppResource<Color>("TextColorWhite")
         };
         routeLengthLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RouteLengthMeters", BindingMode.OneTime, metersNotZeroConverter));
         routeLengthLabel.SetBinding(Label.TextProperty, new Binding("RouteLengthMeters", BindingMode.OneTime, metersToMetricStringConverter));
         routeLengthLabel.Effects.Add(GrayShadow(0, 3, 4));
         iconsStack.Children.Add(routeLengthLabel);

         var poiCountSpan = new Span();
         poiCountSpan.SetBinding(Span.TextProperty, new Binding("PoiCount", BindingMode.OneTime));
         var markerSpan = new Span {
            FontFamily = AppResource<string>("FontAwesome5ProSolid"),
            FontSize = 16,
            Text = "\uF3C5"
         };
         markerSpan.SetDynamicResource(Span.TextColorProperty, "PrimaryColor");
         var poiCountText = new FormattedString();
         poiCountText.Spans.Add(poiCountSpan);
         poiCountText.Spans.Add(new Span { Text = " " });
         poiCountText.Spans.Add(markerSpan);

         var poiCountLabel = new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = AppResource<Color>("PrimaryColor"),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FormattedText = poiCountText
         };

         PoiCountBoxAction = new TapGestureRecognizer();
         PoiCountBoxAction.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
         var poiCountFrame = new Frame {
            Padding = new Thickness(0, 5),
            BackgroundColor = Color.White,
            CornerRadius = 5,
            Content = poiCountLabel
         };
         poiCountFrame.GestureRecognizers.Add(PoiCountBoxAction);

         var poiCountGrid = new Grid { HeightRequest = 28, WidthRequest = 45 };
         poiCountGrid.Children.Add(poiCountFrame);
         iconsStack.Children.Add(poiCountGrid);

         iconsGrid.Children.Add(iconsStack);
         bottomGrid.Children.Add(iconsGrid);
         detailsGrid.Children.Add(bottomGrid);
         cardGrid.Children.Add(detailsGrid);
         rootView.Children.Add(cardGrid);

         // Buttons beside the card
         var buttonStack = new StackLayout {
            Margin = new Thickness(0, 0, 20, 0),
            HorizontalOptions = LayoutOptions.End,
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.Start
         };

         var useLayerStack = new StackLayout { Orientation = StackOrientation.Horizontal };
         useLayerStack.Children.Add(new Label {
            Margin = IconMargin(),
            FontFamily = AppResource<string>("FontAwesome5ProRegular"),
            FontSize = 15,
            Text = "\uF279",
            TextColor = AppResource<Color>("TextColorWhite")
         });
         var useLayerLabel = new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            FontSize = 15,
            TextColor = AppResource<Color>("TextColorWhite")
         };
         // "Use {0}": the text names the row's layer.
         useLayerLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: Translate("UseLayer")));
         useLayerStack.Children.Add(useLayerLabel);
         var useLayerGrid = new Grid {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
         };
         useLayerGrid.Children.Add(useLayerStack);

         UseLayerButtonAction = new TapGestureRecognizer();
         UseLayerButtonAction.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
         var useLayerFrame = new Frame {
            Margin = new Thickness(0, 0, 0, 2),
            Padding = new Thickness(0),
            CornerRadius = 4,
            HasShadow = false,
            HeightRequest = 42,
            WidthRequest = 100,
            Visual = VisualMarker.Material,
            Content = useLayerGrid
         };
         useLayerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
         useLayerFrame.GestureRecognizers.Add(UseLayerButtonAction);
         buttonStack.Children.Add(useLayerFrame);

         var infoStack = new StackLayout { Orientation = StackOrientation.Horizontal };
         infoStack.Children.Add(new Label {
            Margin = IconMargin(),
            FontFamily = AppResource<string>("FontAwesome5ProRegular"),
            FontSize = 15,
            Text = "\uF062",
            TextColor = AppResource<Color>("Dark")
         });
         infoStack.Children.Add(new Label {
            FontFamily = AppResource<string>("NunitoBold"),
            FontSize = 15,
            Text = Translate("InfoLayer"),
            TextColor = AppResource<Color>("Dark")
         });
         var infoGrid = new Grid {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
         };
         infoGrid.Children.Add(infoStack);

         InfoButtonAction = new TapGestureRecognizer();
         InfoButtonAction.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
         var infoFrame = new Frame {
            Padding = new Thickness(0),
            BackgroundColor = Color.White,
            CornerRadius = 4,
            HasShadow = false,
            HeightRequest = 42,
            Opacity = 0.9,
            Visual = VisualMarker.Material,
            WidthRequest = 100,
            Content = infoGrid
         };
         infoFrame.GestureRecognizers.Add(InfoButtonAction);
         buttonStack.Children.Add(infoFrame);

         rootView.Children.Add(buttonStack);
		}

      private static Label CreateIconLabel(string glyph, BindingBase visibility) {
         var label = new Label {
            FontFamily = AppResource<string>("FontAwesome5ProRegular"),
            FontSize = 20,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Text = glyph
         };
         // The binding alone decides whether the glyph shows, for example through a converter.
         label.SetBinding(VisualElement.IsVisibleProperty, visibility);
         label.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");
         label.Effects.Add(GrayShadow(0, 3, 4));
         return label;
      }

      private static ShadowEffect GrayShadow(float distanceX, float distanceY, float radius) {
         return new ShadowEffect {
            DistanceX = distanceX,
            DistanceY = distanceY,
            Radius = radius,
            Color = Color.Gray
         };
      }

      private static Thickness IconMargin() {
         switch (Device.RuntimePlatform) {
            case Device.iOS:
               return new Thickness(0, 3, 2, 0);
            case Device.Android:
               return new Thickness(0, 2, 3, 0);
            default:
               // Platforms other than iOS and Android get a zero margin.
               return default(Thickness);
         }
      }

      private static string Translate(string key) {
         // Runs the translate markup extension directly, passing null as its service provider.
         return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
      }

      private static T AppResource<T>(string key) {
         // A value of the wrong type throws InvalidCastException.
         return (T)Application.Current.Resources[key];
      }

   }
}
