/*
 * Produces POI marker image streams: map markers from a POI and layer category, with optional
 * selection and availability, and AR markers from a PoiType.
 */
using LayersDTO;
using System.IO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Controls
{
    public interface ISkiaPoi
    {
        Task<Stream> GetPoi(PoiAndLayerCategory poiAndLayerCategory, bool selected = false, PoiAvailability availability = null);
        Task<Stream> GetArPoi(PoiType poiType, bool selected = false);
    }
}
