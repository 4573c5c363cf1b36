/*
 * Code-behind for a XAML page compiled at build time; it only loads that markup into a BasePage.
 */
using FFImageLoading.Svg.Forms;
using LayersAppV3.Core.Common.ApiCommon.Params;
using LayersAppV3.Core.Managers.Dispensario;
using LayersAppV3.DataAccess.Contracts;
using LayersAppV3.DataAccess.Implementations.DataAccess;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPersonalPoiPage : BasePage
    {
        public InboxPersonalPoiPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
