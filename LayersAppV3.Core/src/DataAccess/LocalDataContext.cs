using LayersAppV3.Core.DataAccess.Entities;
using static LayersAppV3.Core.Utilities.BaseAppConfiguratuion;

namespace LayersAppV3.Core.DataAccess
{
    /// <summary>
    /// The app's own database: downloaded layers, POIs and templates, answers, AR game progress,
    /// inventory and coins.
    /// </summary>
    public class LocalDataContext : SqliteDataContext, ILocalDataContext
    {
        public LocalDataContext(BaseAppConfiguration configuration)
            : base(configuration.DatabasePath,
                typeof(LayerEntity), typeof(PoiEntity), typeof(TemplateEntity), typeof(AnswerEntity),
                typeof(ArObjectEntity), typeof(ArGameEntity), typeof(InventoryItemEntity),
                typeof(CurrentCoinsEntity), typeof(DelayedCoinTransactionEntity))
        {
        }
    }
}
