using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// One personal route in the routes list: name, length, duration and number of waypoints of
    /// the LayersDTO.PersonalRoute.Route it is bound to.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteRow : ContentView
    {
        public RouteRow()
        {
            InitializeComponent();
        }
    }
}
