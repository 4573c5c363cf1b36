/*
 * Content view compiled from XAML; its constructor only builds the layout declared in that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArFoundItem : ContentView
    {
        public ArFoundItem()
        {
            // Named elements from the XAML stay null until this call.
            InitializeComponent();
        }
    }
}
