/*
 * Produces a waypoint pin image stream from a name, an active flag and a route type.
 */
using LayersDTO;
using System.IO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Controls
{
    public interface IWaypointPin
    {
        Task<Stream> GetWaypoint(string name, bool active, RouteType routeType);
    }
}
