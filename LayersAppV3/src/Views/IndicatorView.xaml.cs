/*
 * Content view code-behind whose constructor just loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    public partial class IndicatorView : ContentView {
        public IndicatorView() {
            InitializeComponent();
        }
    }
}
