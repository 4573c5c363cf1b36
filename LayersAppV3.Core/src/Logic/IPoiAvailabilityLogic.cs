/*
 * Contract to list POI availability for a layer and to start a session at a POI.
 */
using LayersDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface IPoiAvailabilityLogic
    {
        Task<List<PoiAvailability>> GetPoiAvailability(string layerId);
        Task<Session> StartSession(string poiId);
    }
}
