/*
 * Builds the filter page's tag chip, tag plus button and category views from data templates, and
 * holds the route length slider's change handlers. Each Load method takes content from a freshly
 * built template. Category cells position themselves in a grid and forward taps to their item's
 * command.
 */
using LayersAppV3.Controls;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Views;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class FilterPage : BasePage
    {
        /// <summary>
        /// The named elements that the code-built InitializeComponent registers.
        /// </summary>
        private FilterPage Root;
        private Xamarin.RangeSlider.Forms.RangeSlider RouteLengthSlider;

        /// <summary>
        /// Every call returns a separate view, because the template property is rebuilt on each
        /// read.
        /// </summary>
        private static object LoadTagChipView() => TagChipTemplate.CreateContent();

        private static object LoadTagPlusButtonView() => TagPlusButtonTemplate.CreateContent();

        private static object LoadCategoryView() => CategoryTemplate.CreateContent();

        private static DataTemplate TagChipTemplate => new DataTemplate(() => new TagChipView());

        private static DataTemplate TagPlusButtonTemplate => new DataTemplate(() => new TagPlusButtonView());

        private static DataTemplate CategoryTemplate => new DataTemplate(() =>
        {
            var category = new CategoryControl();
            // Row and Column come from the bound item, so each item decides its cell in the parent
            // grid.
            category.SetBinding(Grid.RowProperty, "Row");
            category.SetBinding(Grid.ColumnProperty, "Column");

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "PressedCommand");
            // Binding to "." passes the whole bound item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            category.GestureRecognizers.Add(tap);

            return category;
        });

        private async void RouteLengthSlider_LowerValueChanged(object sender, System.EventArgs e)
        {
            var vm = BindingContext as FilterViewModel;
        }

        private async void RouteLengthSlider_UpperValueChanged(object sender, System.EventArgs e)
        {
            var vm = BindingContext as FilterViewModel;
        }
    }
}
