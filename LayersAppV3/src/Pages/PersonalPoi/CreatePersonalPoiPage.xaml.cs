/*
 * Code-behind page whose user interface comes entirely from its compiled XAML; it adds no logic.
 */
using FFImageLoading;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePersonalPoiPage : BasePage
    {
        public CreatePersonalPoiPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
