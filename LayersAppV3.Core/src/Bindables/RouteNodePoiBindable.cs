/*
 * Pairs a RouteNodePoi with a distance text for display. Only DistanceString goes through
 * SetPropertyValue; RouteNodePoi is a plain property.
 */
using LayersDTO;
using LayersAppV3.Core.Mvvm;

namespace LayersAppV3.Core.Bindables
{
    public class RouteNodePoiBindable : BindableBase
    {
        public RouteNodePoi RouteNodePoi { get; set; }
        private string _distanceString;
        public string DistanceString { get => _distanceString; set => SetPropertyValue(ref _distanceString, value); }
    }
}
