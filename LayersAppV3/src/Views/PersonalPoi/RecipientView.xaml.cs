/*
 * Code-behind for a reusable Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views.PersonalPoi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientView : ContentView
    {
        public RecipientView()
        {
            // Builds the child elements declared in the XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
