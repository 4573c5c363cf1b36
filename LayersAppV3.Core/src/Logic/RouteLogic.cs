/*
 * Asks the Layers web service for the POIs near a set of positions, in one call for the whole list
 * rather than one per point.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Service;
using LayersDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// POIs along a route, looked up around points sampled from it.
    /// </summary>
    public class RouteLogic : BaseLogic
    {
        private readonly ISpacetimeService _service;

        public RouteLogic(ITranslator translator, ILocalDataContext localDataContext, IServiceDataContext context) : base(translator)
        {
            _service = context.GetLayersService();
        }

        public async Task<List<Poi>> GetNearbyPois(List<Position> positions)
        {
            var response = await PerformServiceCall(() => _service.GetNearbyPois(positions));
            // A null response gives a null list, not an empty one.
            return response?.GetResult();
        }
    }
}
