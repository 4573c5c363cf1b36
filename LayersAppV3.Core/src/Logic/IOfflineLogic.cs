/*
 * Contract for keeping layers on the device. It reads local layers and updates old copies against
 * new ones using a caller-supplied HttpClient. It also removes POIs, templates and media that are
 * gone. PoisToRemove is synchronous and compares a new layer with an old one.
 */
using LayersAppV3.Core.DataAccess.Entities;
using LayersDTO;
using LayersDTO.Templating;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface IOfflineLogic
    {
        Task UpdateLocalLayers();
        Task UpdateLayers(IEnumerable<Layer> oldLayers, List<Layer> newLayers, HttpClient httpClient);
        Task<LayerEntity> GetLocalLayer(Layer layer);
        Task RemoveTemplatesAndMedia(Layer oldLayer, IEnumerable<BaseTemplate> templatesToRemove);
        Task<IEnumerable<Layer>> GetLocalLayers();
        Task RemovePoisAndTemplates(Layer layer, IEnumerable<Poi> poisToRemove);
        IEnumerable<Poi> PoisToRemove(Layer newLayer, Layer oldLayer);
    }
}
