using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    /// <summary>
    /// Chooses the place to search around: a filtered list of places, or the current GPS position.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaceSelectPage : BasePage
    {
        public PlaceSelectPage()
        {
            InitializeComponent();
        }
    }
}
