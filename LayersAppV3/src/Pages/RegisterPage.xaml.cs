/*
 * Code-behind that builds a XAML-defined page when constructed.
 */
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class RegisterPage : BasePage
    {
        public RegisterPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
