/*
 * Code-behind for a page whose controls are all declared in build-time-compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScreenshotPreviewPage : BasePage {

        public ScreenshotPreviewPage() {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
