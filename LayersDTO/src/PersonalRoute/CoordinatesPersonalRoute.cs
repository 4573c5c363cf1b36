/*
 * Holds a route as an encoded geometry string with its per-segment breakdown, total distance and
 * duration in seconds.
 */
using System.Collections.Generic;

namespace LayersDTO.PersonalRoute
{
    public  class CoordinatesPersonalRoute
    {
        public string GeometryEncoded { get; set; } 
        public List<Segment> Segments { get; set; } 
        public double Distance { get; set; }
        public double DurationInSeconds { get; set; } 
    }
}
