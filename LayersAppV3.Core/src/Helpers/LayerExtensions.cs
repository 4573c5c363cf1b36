/*
 * Calls a layer lazy when every POI's Templates is null, including layers with no POIs.
 */
using System.Linq;
using LayersDTO;

namespace LayersAppV3.Core.Helpers
{
    public static class LayerExtensions
    {
        public static bool IsLazy(this Layer layer) => layer.Pois.All(c => c.Templates == null);
    }
}
