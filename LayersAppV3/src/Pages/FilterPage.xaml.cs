/*
 * Shows the filter page and formats the route-length slider's thumb labels, attaching the
 * formatter on construction and on each appearance, and detaching it on disappearance.
 */
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.RangeSlider.Common;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : BasePage
    {
        public FilterPage()
        {
            InitializeComponent();
            RouteLengthSlider.FormatLabel += FormatLabel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing first keeps a single subscription, since the constructor already attached
            // the formatter before the first appearance.
            RouteLengthSlider.FormatLabel -= FormatLabel;
            RouteLengthSlider.FormatLabel += FormatLabel;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            RouteLengthSlider.FormatLabel -= FormatLabel;
        }

        /// <summary>
        /// Truncates the value, so 51.7 shows "∞" and 12.9 shows "12 km".
        /// </summary>
        private string FormatLabel(Thumb thumb, float value)
            => (int)value == 51 ? "∞" : $"{(int)value} km";

    }
}
