/*
 * Code-behind for a page based on BasePage whose constructor only loads its XAML-defined layout,
 * compiled ahead of time.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageShowCasePage : BasePage
    {
        public ImageShowCasePage()
        {
            InitializeComponent();
        }
    }
}
