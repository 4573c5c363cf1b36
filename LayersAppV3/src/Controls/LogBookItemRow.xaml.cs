/*
 * Code-behind for a XAML-compiled row view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogBookItemRow: ContentView
    {
        public LogBookItemRow()
        {
            InitializeComponent();
        }
    }
}
