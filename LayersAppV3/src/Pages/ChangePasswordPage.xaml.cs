/*
 * Change-password page; lifecycle forwarding to its view model comes from BasePage.
 */
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{

    public partial class ChangePasswordPage : BasePage
    {
        public ChangePasswordPage()
        {
            InitializeComponent();
        }
    }
}
