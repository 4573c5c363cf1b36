/*
 * Code-behind for a page derived from BasePage, whose XAML is compiled at build time.
 */
namespace LayersAppV3.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using LayersAppV3.Core.ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrManualInputPage : BasePage
    {
        public QrManualInputPage()
        {
            // Builds the controls declared in the page's XAML; they cannot be accessed before this
            // call.
            this.InitializeComponent();
        }
    }
}
