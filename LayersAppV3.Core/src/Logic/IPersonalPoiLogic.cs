/*
 * Contract for user-created POIs. It sends one POI with its photos, fetches plain and composed
 * lists, fetches a POI's templates, lists layers that allow messages, and opens a POI by id.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Models;
using LayersDTO;
using LayersDTO.Templating;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public interface IPersonalPoiLogic
    {
        Task SendPersonalPoi(PersonalPoiBindable personalPoiBindable, List<Photo> photos);
        Task<IEnumerable<PersonalPoi>> GetPersonalPois();
        Task<IEnumerable<PersonalPoi>> GetPersonalPoisComposed();
        Task<IEnumerable<BaseTemplate>> GetTemplates(string id);
        Task<List<AllowedMessageLayer>> GetAllowedMessageLayers();
        Task OpenPoi(string id);
    }
}
