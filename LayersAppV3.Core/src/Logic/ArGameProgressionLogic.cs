/*
 * Saves and restores AR game progress for each layer in the local data context, copying the
 * progress, finish and opened-collectable fields between a QuizBindable and an ArGameEntity keyed
 * by layer id. Both the store and the read path go through one helper, which finds the entity by
 * layer id or builds a new one and saves it at once. Reading progress for an unknown layer
 * therefore creates and saves an empty record. Storing writes the entity a second time, after the
 * values are copied.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Utilities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public class ArGameProgressionLogic : BaseLogic, IArGameProgressionLogic
    {
        readonly ILocalDataContext _localDataContext;

        public ArGameProgressionLogic(ITranslator translator, ILocalDataContext localDataContext) : base(translator)
        {
            _localDataContext = localDataContext;
        }

        public async Task StoreArProgression(QuizBindable quizBindable, string layerId)
        {
            // The entity is already saved by this call, so the write below overwrites the record
            // with the new values.
            var arGameEntity = await GetProgressionAndCreateIfNotExisting(layerId);

            arGameEntity.CollectablePoisOpened = quizBindable.CollectablePoisOpened;
            arGameEntity.Progresion = quizBindable.Progresion;
            arGameEntity.ShowedFinsih = quizBindable.ShowedFinsih;
            arGameEntity.Finished = quizBindable.Finished;

            arGameEntity.LayerId = layerId;

            await _localDataContext.InsertOrUpdateMappedObject(arGameEntity);
        }

        public async Task<QuizBindable> GetArProgression(string layerId)
        {
            var arGameEntity = await GetProgressionAndCreateIfNotExisting(layerId);
            return new QuizBindable
            {
                CollectablePoisOpened = arGameEntity.CollectablePoisOpened,
                Progresion = arGameEntity.Progresion,
                ShowedFinsih = arGameEntity.ShowedFinsih,
                Finished = arGameEntity.Finished
            };
        }

        /// <summary>
        /// Scans every stored ArGameEntity and matches on LayerId in memory; if several share a
        /// layer id, the first one returned wins.
        /// </summary>
        async Task<ArGameEntity> GetProgressionAndCreateIfNotExisting(string layerId)
        {
            ArGameEntity arGameEntity = null;
            // Any exception from GetAll is swallowed, which leaves arGameEntity null, so a new
            // empty entity replaces what could not be read.
            try
            {
                var games = await _localDataContext.GetAll<ArGameEntity>();
                arGameEntity = games?.Where(c => c.LayerId == layerId).FirstOrDefault();
            }
            catch
            {

            }

            if (arGameEntity == null)
                arGameEntity = new ArGameEntity
                {
                    Id = Guid.NewGuid().ToString(),
                    LayerId = layerId,
                };
            // Saved whether it was found or new, so a lookup by GetArProgression also persists a
            // fresh record.
            await _localDataContext.InsertOrUpdateMappedObject(arGameEntity);
            return arGameEntity;
        }
    }
}
