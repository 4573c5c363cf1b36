/*
 * Code-behind for a row view whose layout is defined in XAML and compiled at build time.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryItemRow : ContentView
    {
        public InventoryItemRow ()
        {
            // Builds the XAML-defined children, so anything using named elements must come after
            // this call.
            InitializeComponent ();
        }
    }
}
