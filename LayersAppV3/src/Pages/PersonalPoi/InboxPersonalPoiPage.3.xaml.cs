/*
 * Code-behind for the personal POI inbox page that builds list data templates in code: a group
 * header (grey label over a separator), a tappable message row, and a standalone separator. The
 * header and separator templates share one separator factory, and the row template sends taps to
 * the page's view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LayersAppV3.Core.Localization;
using LayersAppV3.Core.ViewModels.PersonalPoi;
using LayersAppV3.Views;
using LayersAppV3.Controls;
using LayersDTO;
using LayersAppV3.Core.Bindables;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPersonalPoiPage : BasePage
    {
        public InboxPersonalPoiPage()
        {
            // InitializeComponent assigns rootView, which the row template reads each time a row
            // is created, so rows should only be built after this call.
            InitializeComponent();
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Margin = new Thickness(16, 4),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The path resolves against each group object, so every header shows its own
                // group's HeaderName.
                headerLabel.SetBinding(Label.TextProperty, nameof(PersonalPoiGrouping.HeaderName));
                headerLabel.SetDynamicResource(Label.TextColorProperty, "TextColorGrey");

                var separator = CreateSeparator();

                return new StackLayout
                {
                    Children = { headerLabel, separator }
                };
            });
        }

        private DataTemplate CreateMessageRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The row's own BindingContext is the message item, so the command is reached
                // through rootView's BindingContext, which is the page's view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MessageTappedCommand", source: rootView));
                // "." passes the whole bound item, telling the command which message was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var messageRow = new MessageRowControl();
                messageRow.GestureRecognizers.Add(tapGesture);
                return messageRow;
            });
        }

        private DataTemplate CreateSeparatorTemplate()
        {
            // The factory runs once per item, so each separator gets its own BoxView.
            return new DataTemplate(() => CreateSeparator());
        }

        private static BoxView CreateSeparator()
        {
            var separator = new BoxView
            {
                HeightRequest = 2,
                Opacity = 0.6
            };
            // A dynamic resource lets the colour follow runtime changes to the "TextColorGrey"
            // resource.
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "TextColorGrey");
            return separator;
        }
    }
}
