/*
 * Code-behind for a XAML content view with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoiAvailabilityView : ContentView
    {
        public PoiAvailabilityView()
        {
            // Loads the layout from the XAML compiled at build time.
            InitializeComponent();
        }
    }
}
