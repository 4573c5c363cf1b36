using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// The coin balance of a layer, one row per layer.
    /// </summary>
    public class CurrentCoinsEntity
    {
        [PrimaryKey]
        public string LayerId { get; set; }
        public int CurrentCoins { get; set; }
    }
}
