using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoiView : ContentView
    {
        /// <summary>
        /// The map icon of a point of interest: ImageName at HeightIcon by WidthIcon, all read
        /// from the PoiViewViewModel it is bound to.
        /// </summary>
        public PoiView()
        {
            InitializeComponent();
        }
    }
}
