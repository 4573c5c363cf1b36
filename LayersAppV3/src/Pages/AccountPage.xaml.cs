/*
 * Code-behind for a BasePage subclass; its constructor builds the controls from XAML compiled at
 * build time.
 */
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : BasePage
    {
        public AccountPage()
        {
            InitializeComponent();
        }
    }
}
