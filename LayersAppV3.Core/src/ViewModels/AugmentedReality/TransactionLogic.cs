/*
 * Keeps a coin balance per layer. Online mode requires both internet access and a logged-in user.
 * In that mode, coins are collected and read through the service, and the returned balance is
 * cached locally. Offline, each collected coin template is queued as a
 * DelayedCoinTransactionEntity and the cached balance is raised by hand. The next online GetCoins
 * goes through SyncCoins, which submits the queued template ids, deletes the queue and caches the
 * resulting balance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Logic;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.ViewModels.Templates;

using LayersDTO;

using Xamarin.Essentials.Interfaces;

using IAuthManager = SelneNor.Core.Auth.IAuthManager;

namespace LayersAppV3.Core.ViewModels.AugmentedReality
{
    public class TransactionLogic : BaseLogic, ITransactionLogic
    {
        private readonly ISpacetimeService _service;
        private readonly IConnectivity _connectivity;
        private readonly ILocalDataContext _localDataContext;
        private readonly ITranslator _translator;
        private readonly IAuthManager _authManager;

        public TransactionLogic(IAuthManager authManager, 
                                ITranslator translator, 
                                IServiceDataContext context, 
                                IConnectivity connectivity, 
                                ILocalDataContext localDataContext): base(translator)
        {
            _service = context.GetLayersService();
            _connectivity = connectivity;
            _localDataContext = localDataContext;
            _authManager = authManager;
            _translator = translator;
        }

        /// <summary>
        /// Online, the call goes through SyncCoins, which also flushes the offline queue. Offline,
        /// it returns the cached balance, or 0 when nothing is cached or the read fails.
        /// </summary>
        public async Task<int> GetCoins(string layerId)
        {
            // Login is checked only when internet access exists.
            bool useOnlineMode = _connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
            if (useOnlineMode)
                useOnlineMode = await _authManager.IsLoggedIn();

            if (useOnlineMode)
                return await SyncCoins(layerId);
            else
            {
                try
                {
                    CurrentCoinsEntity currentCoinEntity = await _localDataContext.FindByPrimaryKey<CurrentCoinsEntity>(layerId);
                    return currentCoinEntity?.CurrentCoins ?? 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Online, the template ids are sent at once and the returned balance is not cached here.
        /// Offline, each item is queued and their coin amounts are summed. Example: items worth 5
        /// and 10 coins queue two rows and raise the cached balance by 15.
        /// </summary>
        public async Task CollectCoins(List<ArCoinsTransactionViewModel> arCoinsTransactionViewModels, string layerId)
        {
            bool useOnlineMode = _connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
            if (useOnlineMode)
                useOnlineMode = await _authManager.IsLoggedIn();

            if (useOnlineMode)
            {
                List<string> templateIds = arCoinsTransactionViewModels.Select(c => c.Id).ToList();
                await CollectionByTemplateIds(templateIds, layerId);
            }
            else
            {
                int extraCoins = 0;

                foreach (var vm in arCoinsTransactionViewModels)
                {
                    DelayedCoinTransactionEntity delayedCoin = 
                        new DelayedCoinTransactionEntity { LayerId = layerId, TemplateId = vm.Id };

                    extraCoins += vm.CoinsAmount;

                    await _localDataContext.InsertOrUpdateMappedObject(delayedCoin);
                }

                await UpdateLocalCoins(layerId, extraCoins);
            }
        }

        /// <summary>
        /// Reads the queued rows for this layer. Any failure while reading is treated as an empty
        /// queue.
        /// </summary>
        public async Task<int> SyncCoins(string layerId)
        {
            List<DelayedCoinTransactionEntity> delayedCoins = new List<DelayedCoinTransactionEntity>();
            {
                try
                {
                    var localDelayedCoins = 
                        (await _localDataContext.GetAll<DelayedCoinTransactionEntity>())?.Where(c => c.LayerId == layerId);
                    if (localDelayedCoins != null)
                        delayedCoins.AddRange(localDelayedCoins);
                }
                catch
                {
                    // Continue with online request nothing offline found
                }
            }

            // With nothing queued, the server balance is fetched and cached.
            if (!delayedCoins.Any())
            {
                var token = await _authManager.GetTokenAsync();
                var result = await _service.GetCoins(token, layerId);
                await SaveOffline(layerId, result);
                return result;
            }
            else
            {
                // The balance returned by submitting the queued templates is used as the new
                // total. The queue is deleted only after that call succeeds, so a failing call
                // leaves the rows in place for the next sync.
                List<string>? templateIds = delayedCoins.Select(c => c.TemplateId).ToList();
                int coins = await CollectionByTemplateIds(templateIds, layerId);

                foreach (string delayedCoin in templateIds)
                {
                    // Deletes each queued row using its template id as the key.
                    await _localDataContext.Delete<DelayedCoinTransactionEntity>(delayedCoin);
                }
                await SaveOffline(layerId, coins);
                return coins;
            }
        }

        /// <summary>
        /// Overwrites the cached balance of the layer with the given value.
        /// </summary>
        private async Task SaveOffline(string layerId, int coins)
        {
            CurrentCoinsEntity currentCoinsEntity = new CurrentCoinsEntity { LayerId = layerId, CurrentCoins = coins };
            await _localDataContext.InsertOrUpdateMappedObject(currentCoinsEntity);
        }

        /// <summary>
        /// Sends the layer id and template ids in one request and returns the service's integer
        /// result.
        /// </summary>
        private async Task<int> CollectionByTemplateIds(List<string> templateIds, string layerId)
        {
            string? token = await this._authManager.GetTokenAsync();

            CollectCoin coinCollect = new CollectCoin
            {
                LayerId = layerId,
                TemplateIds = templateIds
            };
            return await _service.CollectCoinTemplates(token, coinCollect);
        }

        /// <summary>
        /// Adds the amount to the cached balance, or creates an entry holding just the amount.
        /// Example: a cached 20 plus 15 gives 35. A lookup that throws is treated as no cached
        /// entry.
        /// </summary>
        private async Task UpdateLocalCoins(string layerId, int extraCoins)
        {
            CurrentCoinsEntity currentCoinsEntity = null;

            try
            {
                currentCoinsEntity = await _localDataContext.FindByPrimaryKey<CurrentCoinsEntity>(layerId);
            }
            catch { }
                
            if (currentCoinsEntity != null)
            {
                currentCoinsEntity.CurrentCoins += extraCoins;
                await _localDataContext.UpdateMappedObject(currentCoinsEntity);
            }
            else
            {
                currentCoinsEntity = new CurrentCoinsEntity { LayerId = layerId, CurrentCoins = extraCoins };
                await _localDataContext.InsertOrUpdateMappedObject(currentCoinsEntity);
            }
        }
    }
}
