using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Utilities;
using LayersDTO;

namespace LayersAppV3.Core.Helpers.Mappers
{
    public static class PoiMapper
    {
        /// <summary>
        /// The stored row of a POI, as EntityConversions builds it.
        /// </summary>
        public static PoiEntity ToModel(Poi poi) => poi.PoiToEntity();
    }
}
