/*
 * Change-profile page; lifecycle forwarding to its view model comes from BasePage.
 */
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    public partial class ChangeProfilePage : BasePage
    {
        public ChangeProfilePage()
        {
            InitializeComponent();
        }
    }
}
