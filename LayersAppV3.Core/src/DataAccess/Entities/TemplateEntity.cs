using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// A template of a downloaded POI; its records are kept as JSON.
    /// </summary>
    public class TemplateEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string PoiId { get; set; }
        public string JsonContent { get; set; }
        public string SceneId { get; set; }
        public string TemplateReferenceId { get; set; }
        public string OfflineArUrls { get; set; }
        public int TemplateId { get; set; }
    }
}
