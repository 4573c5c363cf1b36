/*
 * A reduced point-of-interest shape without layer, date or template data. Its position is
 * non-nullable, so a missing coordinate reads as 0.
 */
using System;

namespace LayersDTO.LayersApi
{
    
    public class ApiPoiSimple
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public int Radius { get; set; }
        public DateTime LastUpdated { get; set; }
        public PoiAndLayerCategory Category { get; set; }
    }
}
