using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// The progress in the AR game of one layer.
    /// </summary>
    public class ArGameEntity
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string LayerId { get; set; }
        public int CollectablePoisOpened { get; set; }
        public int Progresion { get; set; }
        public bool ShowedFinsih { get; set; }
        public bool Finished { get; set; }
    }
}
