/*
 * Builds the route detail page from its compiled XAML and hides the map's zoom buttons.
 */
using FFImageLoading.Forms;
using LayersAppV3.Controls;
using LayersAppV3.Core.Helpers;
using LayersDTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalRoutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteDetailPage : BasePage
    {
        public RouteDetailPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns TheMap.
            TheMap.UiSettings.ZoomControlsEnabled = false;
        }
    }
}
