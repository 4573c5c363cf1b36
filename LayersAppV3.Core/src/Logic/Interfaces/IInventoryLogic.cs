/*
 * Contract for a player's per-layer inventory. It reads the inventory, reports and updates new
 * items, and collects and syncs items. It also checks a required object against a quantity at a
 * POI and builds an item from an AR transaction view model.
 */
using LayersAppV3.Core.Models;
using LayersAppV3.Core.ViewModels;
using LayersDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IInventoryLogic
    {
        Task<List<InventoryItem>> GetInventory(Layer layer);
        Task<bool> AnyNewItem(Layer layer);
        Task CollectItem(InventoryItem inventoryItem, string layerId);
        Task SyncItems(string layerId);
        Task UpdateNewItems(Layer layer);
        Task<RequiredObject> CheckRequiredItem(RequiredObject requiredObject, int triggerQuanityRequiredPickupItem, Layer layer, string currentPoiId);
        InventoryItem CreateInventoryItemFromTemplate(ArItemsTransactionViewModel viewModel, string layerId);
    }
}
