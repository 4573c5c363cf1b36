using LayersAppV3.Core.Models.Traffic;
using LayersAppV3.Core.Services;
using LayersAppV3.Core.ViewModels;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace LayersAppV3.Views
{
    [XamlFilePath("Views/TrafficLastView.xaml")]
    public partial class TrafficLastView : StackLayout
    {
        public TrafficLastView()
        {
            // Creates the layout children declared in Views/TrafficLastView.xaml; named elements
            // stay null until this call returns.
            InitializeComponent();
        }        
       
    }
}
