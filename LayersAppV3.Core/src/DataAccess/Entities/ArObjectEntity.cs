using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// An AR object (model, texture, animations, image) stored on the device.
    /// </summary>
    public class ArObjectEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public string ArObjectIosUrl { get; set; }
        public string ArObjectAndroidUrl { get; set; }
        public string TextureIosUrl { get; set; }
        public string AnimationsJson { get; set; }
        public string ImageUrl { get; set; }
    }
}
