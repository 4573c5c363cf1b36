/*
 * Groups a layer's route nodes of one route type, together with an extra EncodedData string.
 */
using System.Collections.Generic;

namespace LayersDTO
{
    public class RouteNodes
    {
        public string LayerId { get; set; }

        public RouteType RouteType { get; set; }

        public List<RouteNodePoi> RouteNodePois { get; set; }

        public string EncodedData { get; set; }
    }
}
