/*
 * Reads the named places from the places database through IPlaceDataContext, with no web-service
 * call.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Localization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// The named places of the places database, to search around.
    /// </summary>
    public class PlaceLogic : BaseLogic
    {
        private readonly IPlaceDataContext _placeDataContext;

        public PlaceLogic(ITranslator translator, ILocalDataContext localDataContext, IPlaceDataContext placeDataContext) : base(translator)
        {
            _placeDataContext = placeDataContext;
        }

        /// <summary>
        /// Returns every stored Place in one read, unfiltered by position; any search around a
        /// point is left to the caller.
        /// </summary>
        public Task<IEnumerable<Place>> GetAllPlaces() => _placeDataContext.GetAll<Place>();
    }
}
