/*
 * Page subclassing BasePage whose only behaviour is building its compiled XAML layout.
 */
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            // Builds the XAML-declared controls; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
