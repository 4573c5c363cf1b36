using FFImageLoading;
using LayersAppV3.Core.Application;
using LayersAppV3.Core.Domain.History.LayerHistory;
using LayersAppV3.Core.Domain.History.StreakHistory;
using LayersAppV3.Core.Domain.Layer;
using LayersAppV3.Core.Domain.Utility.Enums;
using LayersAppV3.Core.Tools;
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
            // Builds the controls declared in the page's XAML; named elements stay null until this
            // call returns.
            InitializeComponent();
        }
    }
}
