/*
 * Code-behind for a XAML content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageRowControl : ContentView
    {
        public MessageRowControl()
        {
            // Builds the children declared in XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
