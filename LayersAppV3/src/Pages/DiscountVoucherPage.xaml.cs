/*
 * Code-behind for a Xamarin.Forms page derived from BasePage, with its layout coming entirely from
 * compiled XAML.
 */
using LayersAppV3.Controls;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
	
	
    public partial class DiscountVoucherPage : BasePage
    {
        public DiscountVoucherPage()
        {
            // Builds the XAML-defined element tree, so it must run before any named elements on
            // this page are accessed.
            InitializeComponent();
        }
    }
}
