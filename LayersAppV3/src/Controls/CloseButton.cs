/*
 * Builds a glyph label in code and, when it is tapped, closes the top modal page through the
 * Navigation of the page this view sits on.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A cross in the top right corner that closes the modal page it is on.
    /// </summary>
    public class CloseButton : ContentView
    {
        public CloseButton()
        {
            HorizontalOptions = LayoutOptions.End;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(16, 8);

            var label = new Label
            {
                FontSize = 24,
                Text = "\uf00d"
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome5ProLight");
            label.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Close_Tapped;
            GestureRecognizers.Add(tapGesture);
            Content = label;
        }

        /// <summary>
        /// When no modal page is open, a tap does nothing. The handler is async void because it is
        /// an event handler.
        /// </summary>
        private async void Close_Tapped(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Any())
                await Navigation.PopModalAsync();
        }
    }
}
