/*
 * Poi subclass that adds From/To user and layer ids, a sender name, coordinates, dates and a
 * status. Several of its fields are left out of Newtonsoft JSON. Its image URL properties append
 * the current local time to the URL as a query string.
 */
using LayersDTO.Templating;
using System;
using Newtonsoft.Json;

namespace LayersDTO
{
    public class PersonalPoi : Poi
    {
        private string layerImageUrl;

        private string layerPoiImageUrl;

        private string layerPoiSelectedImageUrl;

        [JsonIgnore] public Guid UserIdFrom { get; set; }

        [JsonIgnore] public Guid? UserIdTo { get; set; }

        public Guid? LayerIdTo { get; set; }

        public string UserFrom { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime Created { get; set; }

        [JsonIgnore]
        public DateTime Updated { get; set; }

        [JsonIgnore]
        public bool FirstItem { get; set; }

        public bool Opened { get; set; }

        public override string LayerImageUrl
        {
            get => layerImageUrl;
            // The time is added when the value is set, so the getter returns the URL as fixed at
            // that moment. Setting "a.png" stores "a.png?" followed by the DateTime.Now text at
            // that time. A null value still becomes "?" plus the time.
            set => layerImageUrl = value + "?" + DateTime.Now;
        }

        public override string LayerPoiImageUrl
        {
            get
            {
                // Unlike LayerImageUrl, the suffix is built on every read, so two reads can
                // differ. A whitespace-only value returns null.
                if (!string.IsNullOrWhiteSpace(layerPoiImageUrl)) return layerPoiImageUrl + "?" + DateTime.Now;
                return null;
            }
            set => layerPoiImageUrl = value;
        }

        public override string LayerPoiSelectedImageUrl
        {
            get
            {
                // This check uses IsNullOrEmpty, so a whitespace-only value still gets the time
                // suffix, unlike LayerPoiImageUrl.
                if (!string.IsNullOrEmpty(layerPoiSelectedImageUrl)) return layerPoiSelectedImageUrl + "?" + DateTime.Now;
                return null;
            }
            set => layerPoiSelectedImageUrl = value;
        }
        [JsonIgnore]
        public bool ShowEmailTo { get; set; }

        public string UserNameFrom { get; set; }

        public PersonalPoiStatus PersonalPoiStatus { get; set; }

        public Guid? PoiId { get; set; }
    }
}
