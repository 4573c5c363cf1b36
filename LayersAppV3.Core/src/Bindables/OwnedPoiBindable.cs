/*
 * An editable availability view of a POI: seats, capacity and a traffic status whose setter also
 * picks a display colour. ToPoi packs the current values back into a Poi DTO.
 */
using LayersAppV3.Core.Mvvm;
using LayersDTO;
using System;
using Xamarin.Forms;

namespace LayersAppV3.Core.Bindables
{
    public class OwnedPoiBindable : BindableBase
    {
        int availableSeats;
        int capacity;
        Color trafficColor;
        TrafficStatus traffic;

        public string PoiId { get; set; }
        public string Name { get; set; }
        public int AvailableSeats { get => availableSeats; set => SetPropertyValue(ref availableSeats, value); }
        public int Capacity { get => capacity; set => SetPropertyValue(ref capacity, value); }
        public Color TrafficColor { get => trafficColor; set => SetPropertyValue(ref trafficColor, value); }

        /// <summary>
        /// Stores the new status first and then derives TrafficColor from it; an unmapped status
        /// throws from GetColorForTraffic after the field has already changed.
        /// </summary>
        public TrafficStatus Traffic { get => traffic; set
            {
                SetPropertyValue(ref traffic, value);
                TrafficColor = GetColorForTraffic(traffic);
            }
        }

        private Color GetColorForTraffic(TrafficStatus traffic)
        {
            switch(traffic)
            {
                case TrafficStatus.NoTraffic: return Color.FromHex("#07d931");
                case TrafficStatus.ModerateTraffic: return Color.FromHex("#f4b200");
                case TrafficStatus.HighTraffic: return Color.FromHex("#ff5c5c");
                default: throw new NotImplementedException("No color implemented for this value");
            }
        }

        /// <summary>
        /// Builds a new Poi from the current values on every call, with PoiId written to both the
        /// Poi's Id and its availability record.
        /// </summary>
        public Poi ToPoi() => new Poi { Id = PoiId, Name = Name, PoiAvailability = new PoiAvailability { Capacity = Capacity, PoiId = PoiId, Traffic = Traffic, AvailableSeats = AvailableSeats } };
    }
}
