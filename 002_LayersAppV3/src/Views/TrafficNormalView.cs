using LayersAppV3.Core.Constants;
using LayersAppV3.Core.Extensions;
using LayersAppV3.Core.Models.Content;
using LayersAppV3.Core.Models.Events;
using LayersAppV3.Core.Models.Traffic;
using LayersAppV3.Core.Services;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator.Abstractions;
using LayersOntologyDTO;
using LayersAppV3.Core.Converters;
using LayersAppV3.Controls;

namespace LayersAppV3.Views
{
    [XamlFilePath("Views/TrafficNormalView.xaml")]
    public partial class TrafficNormalView : StackLayout
    {
        public TrafficNormalView()
        {
            // Builds every child from Views/TrafficNormalView.xaml; any code added to this
            // constructor that touches named elements must come after this call.
            InitializeComponent();
        }

    }
}
