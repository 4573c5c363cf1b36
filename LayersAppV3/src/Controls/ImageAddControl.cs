/*
 * Builds a fixed tile of two labels in code and has no bindable properties. A Grid puts both
 * labels in the same cell, so the small glyph lies over the large one.
 */
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// The empty photo tile: a camera glyph with a plus, shown where a photo can be added.
    /// </summary>
    public class ImageAddControl : ContentView
    {
        public ImageAddControl()
        {
            // CenterAndExpand, together with centred text, keeps the large glyph in the middle of
            // the tile.
            var label = new Label
            {
                FontSize = 28,
                Text = "\uf030",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome5ProLight");
            label.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");

            // End and Start place this glyph in the top right corner, and its margin keeps it 6
            // units from the top and right edges.
            var plus = new Label
            {
                FontSize = 14,
                Text = "\uf067",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 6, 6, 0)
            };
            plus.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome5ProSolid");
            plus.SetDynamicResource(Label.TextColorProperty, "TextColorWhite");

            Content = new Grid { Children = { label, plus } };
        }
    }
}
