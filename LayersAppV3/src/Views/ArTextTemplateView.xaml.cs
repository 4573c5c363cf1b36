/*
 * Code-behind for a content view whose XAML is compiled at build time; the constructor only loads
 * it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArTextTemplateView : ContentView
    {
        public ArTextTemplateView()
        {
            InitializeComponent();
        }
    }
}
