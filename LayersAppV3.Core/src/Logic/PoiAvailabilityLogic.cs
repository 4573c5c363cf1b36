using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Service;
using LayersDTO;
using SelneNor.Core.Auth;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// Live occupancy of a layer's POIs, and the visitor sessions an owner starts with a QR code
    /// and a visitor joins by scanning it.
    /// </summary>
    public class PoiAvailabilityLogic : BaseLogic, IPoiAvailabilityLogic
    {
        private readonly ISpacetimeService _service;
        private readonly IAuthManager _authManager;

        public PoiAvailabilityLogic(ITranslator translator, ILocalDataContext localDataContext, IServiceDataContext context, IAuthManager authManager) : base(translator)
        {
            _service = context.GetLayersService();
            _authManager = authManager;
        }

        public async Task<List<PoiAvailability>> GetPoiAvailability(string layerId)
        {
            var response = await PerformServiceCall(() => _service.GetPoiAvailability(layerId));
            return response?.GetResult();
        }

        public async Task<Session> StartSession(string poiId)
        {
            var token = await _authManager.GetTokenAsync();
            var response = await PerformServiceCall(() => _service.StartSession(token, poiId));
            return response?.GetResult();
        }

        /// <summary>
        /// Null when the service did not let the visitor in.
        /// </summary>
        public async Task<Session> JoinSession(string sessionId)
        {
            var token = await _authManager.GetTokenAsync();
            var response = await PerformServiceCall(() => _service.JoinSession(token, sessionId));
            return response?.GetResult();
        }
    }
}
