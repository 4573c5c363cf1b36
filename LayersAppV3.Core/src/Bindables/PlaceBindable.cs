/*
 * A named place with coordinates and a radius that defaults to 30; only Name and Radius go through
 * SetPropertyValue, while Id, Latitude and Longitude are plain.
 */
using LayersAppV3.Core.Mvvm;
using Xamarin.Forms.GoogleMaps;

namespace LayersAppV3.Core.Bindables
{
    public class PlaceBindable : BindableBase
    {
        string name;
        int radius = 30;

        public long Id { get; set; }
        public string Name { get => name; set => SetPropertyValue(ref name, value); }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Radius { get => radius; set => SetPropertyValue(ref radius, value); }
    }
}
