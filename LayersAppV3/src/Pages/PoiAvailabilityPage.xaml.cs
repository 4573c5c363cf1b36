using Xamarin.Forms.Xaml;

namespace LayersAppV3.Pages
{
    /// <summary>
    /// Lets an owner set the free seats, capacity and crowd level of a point of interest.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoiAvailabilityPage : BasePage
    {
        public PoiAvailabilityPage()
        {
            InitializeComponent();
        }
    }
}
