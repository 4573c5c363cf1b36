/*
 * Row shape of a downloaded layer, one of the tables LocalDataContext creates in the app database,
 * with each public property becoming a column.
 */
using System;
using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// A layer downloaded for offline use.
    /// </summary>
    public class LayerEntity
    {
        /// <summary>
        /// Primary key: FindByPrimaryKey&lt;LayerEntity&gt; looks a layer up by it, and
        /// InsertOrUpdateMappedObject with an Id already stored replaces that row instead of adding
        /// a second one.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string CompanyBackgroundHex { get; set; }
        public string CompanyName { get; set; }
        public string CompanyPicture { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string OfflineRouteString { get; set; }
        public string PoiSelectedUrl { get; set; }
        public string PoiUrl { get; set; }
        public string RouteJsonUrl { get; set; }
        public int LayerCategory { get; set; }
        public int Size { get; set; }
        public DateTime UpdateTimeStamp { get; set; }
        public bool IsGame { get; set; }
        public bool IsArGame { get; set; }
    }
}
