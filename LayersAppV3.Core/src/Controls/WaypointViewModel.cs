/*
 * A waypoint entry that exposes a name and an active flag, both set through SetPropertyValue on
 * top of BaseViewModel.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.ViewModels;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Controls
{
    public class WaypointViewModel : BaseViewModel
    {
        private bool _active;
        private string _name;

        public bool Active { get => _active; set => SetPropertyValue(ref _active, value); }
        public string Name { get => _name; set => SetPropertyValue(ref _name, value); }
    }
}
