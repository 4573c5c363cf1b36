/*
 * Code-behind for a XAML-compiled Xamarin.Forms page built on BasePage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPage : BasePage {

        public ReportPage() {
            // Builds the page from its compiled XAML; named controls exist only afterward.
            this.InitializeComponent();
        }

    }

}
