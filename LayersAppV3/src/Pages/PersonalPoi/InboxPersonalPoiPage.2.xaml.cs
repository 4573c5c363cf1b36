using LayersAppV3.Core.ViewModels.PersonalPoi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboxPersonalPoiPage : BasePage
    {
    }
}
