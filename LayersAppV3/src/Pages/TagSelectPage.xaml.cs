/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using LayersAppV3.Behaviors;
using LayersAppV3.Controls;
using LayersAppV3.Core;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagSelectPage: BasePage
    {
        public TagSelectPage()
        {
            // Builds the controls declared in the paired XAML, so this call must come first in the
            // constructor.
            InitializeComponent ();
        }
    }
}
