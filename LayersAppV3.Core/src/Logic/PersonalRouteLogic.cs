/*
 * Passes personal-route requests to the Layers web service. Each method wraps one
 * ISpacetimeService call in the base class's PerformServiceCall and unwraps the response with
 * GetResult. The directions and waypoint calls send no credentials. Saving, listing and deleting
 * first ask IAuthManager for a token and pass it along. Besides the two injected services, no
 * state is kept between calls.
 */
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersDTO;
using LayersDTO.PersonalRoute;
using SelneNor.Core.Auth;
using System.Collections.Generic;
using System.Threading.Tasks;
using Route = LayersDTO.PersonalRoute.Route;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// The user's own routes: the junction network to build them from, directions between the
    /// chosen junctions, and saving, listing and deleting them.
    /// </summary>
    public class PersonalRouteLogic : BaseLogic, IPersonalRouteLogic
    {
        private readonly ISpacetimeService _service;
        private readonly IAuthManager _authManager;

        public PersonalRouteLogic(IAuthManager authManager, ITranslator translator, IServiceDataContext context) : base(translator)
        {
            // The service client is taken from the context once, here, so every call this instance
            // makes goes through the same client.
            _service = context.GetLayersService();
            _authManager = authManager;
        }

        public async Task<CoordinatesPersonalRoute> GetRouteDirections(GeometryServiceObject geometryService, RouteType routeType)
        {
            var response = await PerformServiceCall(() => _service.GetRouteDirections(geometryService, routeType));
            // A null response yields null rather than throwing, so callers must handle a null
            // result.
            return response?.GetResult();
        }

        public async Task<List<RouteNodePoi>> GetWaypoints(double latitude, double longitude, RouteType routeType)
        {
            var response = await PerformServiceCall(() => _service.GetRouteNodePois(latitude, longitude, routeType));
            return response?.GetResult();
        }

        public async Task Save(Route route)
        {
            // The token is read again on each call rather than kept in a field, so a login or
            // logout in between is picked up.
            var token = await _authManager.GetTokenAsync();
            await PerformServiceCall(() => _service.SaveRoute(token, route));
        }

        public async Task<List<Route>> GetPersonalRoutes()
        {
            var token = await _authManager.GetTokenAsync();
            var response = await PerformServiceCall(() => _service.GetPersonalRoutes(token));
            return response?.GetResult();
        }

        public async Task DeleteRoute(string routeId)
        {
            var token = await _authManager.GetTokenAsync();
            await PerformServiceCall(() => _service.DeleteRoute(token, routeId));
        }
    }
}
