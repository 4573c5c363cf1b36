/*
 * A Xamarin.Forms page whose whole layout comes from its XAML, compiled at build time.
 */
using LayersAppV3.Core.ViewModels.AugmentedReality;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountDetailPage : BasePage
    {
        public DiscountDetailPage()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
