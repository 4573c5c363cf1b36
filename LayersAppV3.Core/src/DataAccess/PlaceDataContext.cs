using LayersAppV3.Core.DataAccess.Entities;
using static LayersAppV3.Core.Utilities.BaseAppConfiguratuion;

namespace LayersAppV3.Core.DataAccess
{
    /// <summary>
    /// The places database, in a file of its own.
    /// </summary>
    public class PlaceDataContext : SqliteDataContext, IPlaceDataContext
    {
        public PlaceDataContext(BaseAppConfiguration configuration)
            : base(configuration.DatabasePath, typeof(Place))
        {
        }
    }
}
