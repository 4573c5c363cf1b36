/*
 * Route data that extends GeneralRouteData with a duration, an encoded data string, a route type
 * and a node count.
 */
using System;

namespace LayersDTO.PersonalRoute
{
    public class Route : GeneralRouteData
    {
        public TimeSpan Duration { get; set; }

        public string EncodedData { get; set; }

        /// <summary>
        /// Yields 0 instead of throwing when RouteNodePois is null.
        /// </summary>
        public int CountRouteNodes => RouteNodePois?.Count ?? 0;

        public RouteType RouteType { get; set; }
    }
}
