/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaypointView : ContentView
    {
        public WaypointView()
        {
            // Builds the XAML-declared children; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
