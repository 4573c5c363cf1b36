/*
 * Code-behind for a BasePage-derived XAML page whose markup is compiled at build time.
 */
using LayersAppV3.Core.ViewModels.AugmentedReality;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPage : BasePage
    {
        public InventoryPage()
        {
            // Builds the controls declared in XAML; they stay null until this runs.
            InitializeComponent();
        }
    }
}
