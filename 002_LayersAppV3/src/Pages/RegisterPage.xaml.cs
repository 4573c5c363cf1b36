using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlFilePath("Pages/RegisterPage.xaml")]
    public partial class RegisterPage : BasePage
    {
        public RegisterPage()
        {
            // Named controls from the markup stay null until this call runs.
            InitializeComponent();
        }
    }
}
