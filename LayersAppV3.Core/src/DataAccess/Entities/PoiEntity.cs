/*
 * Row shape of a downloaded POI, which PoiMapper.ToModel builds from the service's Poi and
 * LocalDataContext keeps in a table of its own.
 */
using System;
using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// A POI of a layer stored on the device; Opened and LogBookSeen are its progress in a game.
    /// </summary>
    public class PoiEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string LayerId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LayerImageUrl { get; set; }
        public string LayerPoiImageUrl { get; set; }
        public string LayerPoiSelectedImageUrl { get; set; }
        public string StartingSceneId { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable where StartDate is not, so a stored POI always has a start but may have no end.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public DateTime UpdateTimeStamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int PoiCategory { get; set; }
        public int Type { get; set; }
        public int Radius { get; set; }
        /// <summary>
        /// These progress flags are false on a freshly constructed row until they are set and the
        /// row is saved again.
        /// </summary>
        public bool QuestionAnswered { get; set; }
        public bool Opened { get; set; }
        public bool LogBookSeen { get; set; }
    }
}
