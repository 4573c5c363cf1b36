using System.Collections.Generic;
using System.Threading.Tasks;
using LayersAppV3.Core.ViewModels.Templates;

namespace LayersAppV3.Core.Logic.Interfaces
{
    /// <summary>
    /// The coin balance of a layer's game.
    /// </summary>
    public interface ITransactionLogic
    {
        Task<int> GetCoins(string layerId);

        Task CollectCoins(List<ArCoinsTransactionViewModel> arCoinsTransactionViewModels, string layerId);

        Task<int> SyncCoins(string layerId);
    }
}
