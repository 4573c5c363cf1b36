/*
 * Code-behind for a content view whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalPoiView : ContentView
    {
        public PersonalPoiView()
        {
            // Builds the controls declared in the compiled XAML markup.
            InitializeComponent();
        }
    }
}
