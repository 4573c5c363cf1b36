/*
 * Page for password recovery whose constructor only loads its markup-defined layout.
 */
namespace LayersAppV3.Pages
{
    public partial class ForgotPasswordPage : BasePage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }
    }
}
