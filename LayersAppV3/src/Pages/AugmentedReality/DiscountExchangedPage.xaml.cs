using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages.AugmentedReality
{
    /// <summary>
    /// Shown while a discount is exchanged for coins or items, and with the discount once done.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountExchangedPage : BasePage
    {
        public DiscountExchangedPage()
        {
            InitializeComponent();
        }
    }
}
