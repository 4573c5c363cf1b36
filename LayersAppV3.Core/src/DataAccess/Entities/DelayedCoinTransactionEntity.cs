using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// Coins collected offline from a template, waiting to be sent.
    /// </summary>
    public class DelayedCoinTransactionEntity
    {
        [PrimaryKey]
        public string TemplateId { get; set; }
        public string LayerId { get; set; }
    }
}
