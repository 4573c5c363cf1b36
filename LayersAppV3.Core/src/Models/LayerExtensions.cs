/*
 * Checks whether a layer is stored locally. Each call resolves the local data context from the
 * container and returns true when a LayerEntity with the layer's id exists.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Init;
using LayersDTO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Models
{
    public static class LayerExtensions
    {
        public static async Task<bool> IsOffline(this Layer layer)
        {
            var storage = await CoreInit.Container.ResolveAsync<ILocalDataContext>();
            var layers = await storage.FindByPrimaryKey<LayerEntity>(layer.Id);
            return layers != null;
        }
    }
}
