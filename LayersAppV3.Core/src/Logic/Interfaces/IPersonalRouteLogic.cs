/*
 * Declares the personal-route operations: getting directions and nearby waypoints for a route
 * type, and saving, listing and deleting stored routes, with Route bound to the DTO type.
 */
using LayersDTO;
using LayersDTO.PersonalRoute;
using Route = LayersDTO.PersonalRoute.Route;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IPersonalRouteLogic
    {
        /// <summary>
        /// The matching service call sends no Authorization header.
        /// </summary>
        Task<CoordinatesPersonalRoute> GetRouteDirections(GeometryServiceObject geometryService, RouteType routeType);
        /// <summary>
        /// Takes one coordinate pair, unlike GetRouteDirections, which takes a whole geometry
        /// object.
        /// </summary>
        Task<List<RouteNodePoi>> GetWaypoints(double latitude, double longitude, RouteType routeType);
        Task Save(Route route);
        Task<List<Route>> GetPersonalRoutes();
        Task DeleteRoute(string routeId);
    }
}
