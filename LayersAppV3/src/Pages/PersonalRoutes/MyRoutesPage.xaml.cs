/*
 * Code-behind for a XAML page compiled at build time; its constructor only builds the layout the
 * markup declares.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalRoutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRoutesPage : BasePage
    {
        public MyRoutesPage()
        {
            InitializeComponent();
        }
    }
}
