using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// Report flag shown on template pages. Tapping it runs ReportCommand of the inherited
    /// BindingContext, the template's view model.
    /// </summary>
    public class ReportButton : ContentView
    {
        public ReportButton()
        {
            var label = new Label
            {
                Padding = new Thickness(8),
                FontSize = 20,
                Text = "\uf024",
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome5ProLight");
            label.SetDynamicResource(Label.TextColorProperty, "TextColorGrey");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ReportCommand");
            GestureRecognizers.Add(tapGesture);
            Content = label;
        }
    }
}
