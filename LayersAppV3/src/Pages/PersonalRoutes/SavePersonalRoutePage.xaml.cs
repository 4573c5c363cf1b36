/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.PersonalRoutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavePersonalRoutePage : BasePage
    {
        public SavePersonalRoutePage()
        {
            // Builds the controls declared in the XAML; named elements are unusable before this
            // runs.
            InitializeComponent();
        }
    }
}
