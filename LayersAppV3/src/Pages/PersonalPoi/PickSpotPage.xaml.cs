/*
 * Code-behind that builds the XAML view, starts the map on a fixed region and moves focus to the
 * Picker when an event fires.
 */
using System;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickSpotPage : BasePage
    {
        public PickSpotPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent so TheMap exists; the 150 km radius sets the zoom.
            TheMap.MoveToRegion(Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(52.439217, 5.727817), Xamarin.Forms.GoogleMaps.Distance.FromKilometers(150)), true);
        }

        void SelectPicker(System.Object sender, System.EventArgs e)
        {
            Picker.Focus();
        }
    }
}
