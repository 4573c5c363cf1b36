/*
 * One node of a route: a numbered point with coordinates, a route type, a province and region, a
 * distance value, and created and updated times.
 */
using System;

namespace LayersDTO
{
    public class RouteNodePoi
    {
        public Guid Id { get; set; }

        public string NodeNumber { get; set; }

        public int NodeId { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public RouteType RouteType { get; set; }

        public DateTime Created { get; set; }

        public DateTime Updated { get; set; }

        public string Province { get; set; }

        public string Region { get; set; }

        public double Distance { get; set; }
    }
}
