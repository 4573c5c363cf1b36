/*
 * Contract for obtaining layers: a paged search, a lookup by code, the local copy of a layer, and
 * a download by id. The download has flags for templates, full translation and game checking, plus
 * an optional game id. It also covers the tag list, a POI's templates, and layers by profile or by
 * account near a coordinate.
 */
using LayersDTO;
using LayersDTO.Templating;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface ILayersLogic
    {
        Task<PagedLayers> GetLayers(LayerSearchModel layerSearchModel);
        Task<Layer> DownloadLayerByCode(string code);
        Task<Layer> GetLocalLayer(Layer layer);
        Task<Layer> DownloadLayer(string layerId, bool withTemplates = true, bool translateAll = false, bool checkForGame = true, string gameId = null);
        Task<IEnumerable<string>> GetAllTags();
        Task<List<BaseTemplate>> DownloadTemplates(string poiId);
        Task<IEnumerable<Layer>> GetLayersForProfile(string profileId);
        Task<List<Layer>> GetLayersByAccount(string userId, double latitude, double longitude);
    }
}
