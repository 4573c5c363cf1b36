/*
 * Keeps a local inventory of collected AR items per layer and reconciles it with the remote
 * service when the device has internet. GetInventory first pulls server items into the local
 * store, then pushes local unsent items through SyncItems, then reads back the layer's rows
 * grouped for display. CollectItem stores a new item locally and syncs straight away when online.
 * The NewItem flag marks rows not yet seen; AnyNewItem reads it, UpdateNewItems clears it, and
 * SyncItems restores it on rows it re-inserts. CheckRequiredItem compares collected quantities
 * against a trigger count using the layer's pickup and transaction templates.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Helpers.Mappers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.ViewModels;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using SelneNor.Core.Auth;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace LayersAppV3.Core.Logic
{
    public class InventoryLogic : IInventoryLogic
    {
        private readonly ILocalDataContext _localDataContext;
        private readonly IConnectivity _connectivity;
        private readonly IAuthManager _authManager;
        private readonly ITranslator _translator;
        /// <summary>
        /// Taken from the service context once, in the constructor, and used for every remote call.
        /// </summary>
        private ISpacetimeService _service;


        public InventoryLogic(IServiceDataContext context, ILocalDataContext localDataContext, IConnectivity connectivity, IAuthManager authManager, ITranslator translator)
        {
            _service = context.GetLayersService();
            _localDataContext = localDataContext;
            _connectivity = connectivity;
            _authManager = authManager;
            _translator = translator;
        }

        public async Task<List<InventoryItem>> GetInventory(Layer layer)
        {
            // Templates from every POI in the layer; server items are kept only if their
            // TemplateId matches one of these Ids.
            var templates = new List<BaseTemplate>();
            foreach (var poi in layer.Pois)
            {
                templates.AddRange(poi.Templates);
            }

            if (_connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var token = await _authManager.GetTokenAsync();
                if (!string.IsNullOrEmpty(token))
                {
                    // The token is checked first because the service call needs it; with no token
                    // the pull is skipped, but SyncItems still runs and exits on its own token
                    // check.
                    var itemsOnline = await _service.GetInventory(token);

                    // Returns null, not an empty list, when the local table has not been created,
                    // and does so before any sync.
                    if (!_localDataContext.TableExists(nameof(InventoryItemEntity))) return null;

                    var inventoryItems = await _localDataContext.GetAll<InventoryItemEntity>();

                    var newOnlineItems = itemsOnline.Result.Where(c => inventoryItems.All(d => !(d.Id == c.Id) && c.TemplateId.HasValue && templates.Any(t => new Guid(t.Id) == c.TemplateId.Value)));

                    foreach (var inventoryItem in newOnlineItems)
                    {
                        // Items without a TemplateId are not written locally.
                        if (inventoryItem.TemplateId.HasValue)
                            await _localDataContext.InsertOrUpdateMappedObject(inventoryItem.ToEntity()); // Insert or update for conflicts
                    }
                }

                // Pushes local unsent rows for this layer after the pull, so the final read below
                // sees the server's copies.
                await SyncItems(layer.Id);
            }

            // This read also runs offline, so the list shown then is only what is stored locally.
            if (!_localDataContext.TableExists(nameof(InventoryItemEntity))) return null;

            var items = await _localDataContext.GetAll<InventoryItemEntity>();
            return GroupInventoryList(items, layer.Id);
        }

        public async Task<bool> AnyNewItem(Layer layer)
        {
            try
            {
                var templates = new List<BaseTemplate>();
                foreach (var poi in layer.Pois)
                {
                    templates.AddRange(poi.Templates);
                }

                var items = await _localDataContext.GetAll<InventoryItemEntity>();

                // new Guid throws on an Id that is not in Guid format; the catch below turns that
                // and any store failure into false.
                return items?.Any(c => c.NewItem && c.TemplateId.HasValue && templates.Exists(t => new Guid(t.Id) == c.TemplateId.Value)) == true;
            }
            catch { return false; } // Needed for some exceptions
        }

        public async Task UpdateNewItems(Layer layer)
        {
            if (!_localDataContext.TableExists(nameof(InventoryItemEntity))) return;

            var items = await _localDataContext.GetAll<InventoryItemEntity>();
            // Clears the flag only for this layer's rows, saving them one at a time.
            items = items.Where(c => c.LayerId == layer.Id);
            foreach (var i in items)
            {
                i.NewItem = false;
                await _localDataContext.UpdateMappedObject(i);
            }
        }

        public async Task CollectItem(InventoryItem inventoryItem, string layerId)
        {
            var inventoryItems = await _localDataContext.GetAll<InventoryItemEntity>();
            // Rejects a second collection of the same template and AR object pair before the
            // TemplateId check, so it throws even when both TemplateIds are null.
            if (inventoryItems.Any(c => c.TemplateId == inventoryItem.TemplateId && c.ArItemId == inventoryItem.ArItemId))
                throw new LogicException(_translator.Get("ArItemFound"), _translator.Get("ArItemFoundMessage"));

            if (!inventoryItem.TemplateId.HasValue) throw new LogicException(_translator.Get("ErrorInArItem"), _translator.Get("ErrorInArItemMessage"));

            var entity = inventoryItem.ToEntity();
            // A fresh Id and timestamps are set here, so any Id already on the passed item is
            // ignored.
            entity.Id = Guid.NewGuid();
            entity.Created = DateTime.UtcNow;
            entity.Updated = DateTime.UtcNow;
            entity.NewItem = true;
            await _localDataContext.InsertMappedObject(entity);

            // Offline the row stays with Send unset and is pushed by a later SyncItems call.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet) return;

            // Call sync
            await SyncItems(layerId);
        }

        public async Task SyncItems(string layerId)
        {
            var inventoryItems = (await _localDataContext.GetAll<InventoryItemEntity>()).ToList();
            // Only rows of this layer not yet sent are pushed; Send is read here but set only on
            // what the server returns.
            var unsentItems = inventoryItems.Where(c => !c.Send && c.LayerId == layerId).ToList();
            // Records flagged Ids from all layers before the delete below, so the flag can be put
            // back on the re-inserted rows.
            var newItems = inventoryItems.Where(c => c.NewItem).Select(c => c.Id).ToList();
            if (!unsentItems.Any()) return; // Nothing new to sync

            var token = await _authManager.GetTokenAsync();
            if (string.IsNullOrEmpty(token)) return;

            var itemsSynced = await _service.CollectInventoryItems(token, unsentItems.Select(c => c.ToDto()).ToList(), layerId);
            var currentInventory = itemsSynced.Result?.Select(c => c.ToEntity()).ToList();
            var localInventory = inventoryItems?.Where(c => c.LayerId == layerId);

            // Delete the local copies of the synced items before inserting them again
            var deleteItems = currentInventory?.Select(c => c.Id) ?? Enumerable.Empty<Guid>();
            // Deleting by the returned Ids first stops InsertRange from adding a second row with
            // the same Id.
            foreach (var invItem in deleteItems)
            {
                await _localDataContext.Delete<InventoryItemEntity>(invItem);
            }

            if (currentInventory == null || !currentInventory.Any()) return; // No new items to add

            foreach (var currentItem in currentInventory)
            {
                // If this is a new item to be displayed on client show this
                if (newItems.Contains(currentItem.Id)) currentItem.NewItem = true;

                // Resolves a local path for each item's image through the platform file service,
                // keyed by layer.
                currentItem.ImageOfflineUrl = DependencyService.Get<ISaveAndLoad>()
                    .LoadFile(currentItem.ImageUrl.ConvertUrl(), layerId);
            }

            // update entities locally
            await _localDataContext.InsertRange(currentInventory); //inventory from service to local
        }

        public async Task<RequiredObject> CheckRequiredItem(RequiredObject requiredObject, int triggerQuanityRequiredPickupItem, Layer layer, string currentPoiId)
        {
            // A null layer is reported as a faulty AR item rather than as a null argument.
            if (layer == null) throw new LogicException(_translator.Get("ErrorInArItem"), _translator.Get("ErrorInArItemMessage"));

            var inventoryItems = (await _localDataContext.GetAll<InventoryItemEntity>()).ToList();

            var basePickupTemplates = new List<BaseTemplate>();
            var baseTransactionTemplates = new List<BaseTemplate>();

            foreach (var poi in layer.Pois)
            {
                basePickupTemplates.AddRange(poi.Templates.Where(c => c.TemplateId == TemplateId.ArPickupItem));
                baseTransactionTemplates.AddRange(poi.Templates.Where(c => c.TemplateId == TemplateId.ArItemController));
            }

            var arPickupTemplates = basePickupTemplates.Select(c => new ArPickupItemTemplateViewModel(c)).ToList();
            var requiredObjectPickup = arPickupTemplates.FirstOrDefault(c => c.ArObjectId == requiredObject.Id.ToString());

            var transactionTemplates = baseTransactionTemplates.Select(c => new ArItemsTransactionViewModel(c)).ToList();
            var requiredObjectTransaction = transactionTemplates.FirstOrDefault(c => c.ArObjectId == requiredObject.Id.ToString());

            // The required object must be referenced by at least one pickup or transaction
            // template in the layer, or the game setup is treated as invalid.
            if (requiredObjectPickup == null && requiredObjectTransaction == null) throw new LogicException(_translator.Get("InvalidArGame"), _translator.Get("InvalidArGameMessage"));

            // Sums the Quantity of collected rows; e.g. trigger 3 with one matching row of quantity
            // 1 leaves 2 needed.
            var quantityNeeded = triggerQuanityRequiredPickupItem -
                                 inventoryItems.Where(i => i.ArItemId == requiredObject.Id).Sum(i => i.Quantity);
            // Enough collected, so the object is returned unchanged.
            if (quantityNeeded <= 0)
            {
                return requiredObject;
            }
            
            // Only pickup templates placed in the current POI are considered for the hint below.
            var pickupItemsInPoi = basePickupTemplates.Where(p => p.PoiId == currentPoiId).Select(c => new ArPickupItemTemplateViewModel(c)).ToList();

            var itemsThatCanbeFoundInThisPoi = pickupItemsInPoi.Where(c => c.ArObjectId == requiredObject.Id.ToString());
            // Counts pickups for this object whose template Id has no inventory row yet; for
            // example two such pickups with one already collected gives 1, so
            // FindOtherItemsInThisPoi is true.
            var amountOfItemsThatCanBeFoundAndIsntFoundYet = itemsThatCanbeFoundInThisPoi.Count(c => inventoryItems.All(i => i.TemplateId != new Guid(c.Id)));
            
            requiredObject.QuantityNotFoundYet = quantityNeeded;
            requiredObject.FindOtherItemsInThisPoi = amountOfItemsThatCanBeFoundAndIsntFoundYet > 0;
            return requiredObject;
        }

        public InventoryItem CreateInventoryItemFromTemplate(ArItemsTransactionViewModel viewModel, string layerId)
        {
            // Both Guid conversions throw FormatException when the view model Ids are not in Guid
            // format.
            var newItem = new InventoryItem
            {
                TemplateId = new Guid(viewModel.Id),
                Id = Guid.NewGuid(),
                Quantity = viewModel.ItemsAmount,
                ArItemId = new Guid(viewModel.ArObjectId),
                Name = viewModel.ObjectName,
                ImageUrl = viewModel.OnlineImageUrl,
                OfflineImageUrl = viewModel.OfflineImageUrl,
                LayerId = layerId
            };

            return newItem;
        }

        private List<InventoryItem> GroupInventoryList(IEnumerable<InventoryItemEntity> items, string layerId)
        {
            items = items.Where(c => c.LayerId == layerId).ToList();
            var inventoryList = items.Select(c => c.ToDto()).OrderByDescending(c => c.Created).ToList();
            // Newest rows come first before grouping, and groups whose Quantity is zero or less
            // are dropped.
            return inventoryList.GroupByInventoryItem().Where(i => i.Quantity > 0).ToList();
        }
    }
}
