/*
 * Records which points of interest a user has opened and whether their AR log book entries have
 * been seen, keeping both flags on PoiEntity records in the local data context. FinishedPoi writes
 * the opened flag and timestamp, and LogBookUpdateSeen marks a layer's opened points as seen.
 * LogBookForLayer and AnyNewItem only read those stored flags, so what they return depends on the
 * earlier writes.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Helpers.Mappers;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace LayersAppV3.Core.Logic
{
    public class LogBookLogic : ILogBookLogic
    {
        #region attributes

        private ILocalDataContext _localDataContext;

        #endregion

        #region constructor

        public LogBookLogic(ILocalDataContext localDataContext)
        {
            _localDataContext = localDataContext;
            InitProperties();
        }

        #endregion

        #region public methods

        public async Task FinishedPoi(Poi poi)
        {
            // The stored entity is reused so its current LogBookSeen value is kept; a point not
            // stored yet is mapped from the DTO instead.
            var poiEntity = await _localDataContext.FindByPrimaryKey<PoiEntity>(poi.Id) ?? PoiMapper.ToModel(poi);
            poiEntity.Opened = true;
            poiEntity.UpdateTimeStamp = DateTime.UtcNow;
            // A point with no V3 log book template never gets a log book entry, so it is marked
            // seen at once and can never make AnyNewItem return true.
            if (poi.Templates.All(c => c.TemplateId != TemplateId.ARLogBookTemplateV3))
            {
                poiEntity.LogBookSeen = true;
            }
            await _localDataContext.InsertOrUpdateMappedObject(poiEntity);
        }

        public async Task<List<ArLogBookTemplateViewModel>> LogBookForLayer(Layer layer)
        {
            if (layer == null)
                return null;

            var storedPois = await _localDataContext.GetAll<PoiEntity>();
            var openedPoisTotal = storedPois
                .Where(c => c.Opened)
                .OrderByDescending(c => c.UpdateTimeStamp)
                .ToList();
            // Keeps the layer's points whose Id matches an opened stored entity; if a point has
            // several templates, only its first V3 log book template becomes an entry.
            var currentLayerOpenedPois = layer.Pois.Where(c => openedPoisTotal.Any(p => p.Id == c.Id)).ToList();
            var logBookTemplates = currentLayerOpenedPois
                .Select(poi => poi.Templates.FirstOrDefault(c => c.TemplateId == TemplateId.ARLogBookTemplateV3))
                .Where(logBookTemplate => logBookTemplate != null)
                .Select(logBookTemplate => new ArLogBookTemplateViewModel(logBookTemplate))
                .ToList();
            foreach (var logBookItem in logBookTemplates)
            {
                // True only when the stored entity exists and is unseen; a missing entity gives
                // null, and null == false is false.
                logBookItem.NewItem = openedPoisTotal.FirstOrDefault(c => c.Id == logBookItem.Template.PoiId)?.LogBookSeen == false;
                // A point with no matching entity gets the current time, which the final sort
                // places ahead of every older entry.
                logBookItem.UpdateTimeStamp = openedPoisTotal.FirstOrDefault(c => c.Id == logBookItem.Template.PoiId)?.UpdateTimeStamp ?? DateTime.UtcNow;
            }

            return logBookTemplates.OrderByDescending(c => c.UpdateTimeStamp).ToList();
        }

        public async Task LogBookUpdateSeen(Layer layer)
        {
            if (layer == null)
                return;

            var storedPois = await _localDataContext.GetAll<PoiEntity>();
            var openedPoisTotal = storedPois
                .Where(c => c.Opened && c.LayerId == layer.Id)
                .ToList();
            foreach (var poi in openedPoisTotal)
            {
                // Only opened entities of this layer are changed, and each is written on its own,
                // so a failure partway leaves the earlier ones already marked seen.
                poi.LogBookSeen = true;
                await _localDataContext.UpdateMappedObject(poi);
            }
        }

        public async Task<bool> AnyNewItem(string layerId)
        {
            try
            {
                var poisTotal = await _localDataContext.GetAll<PoiEntity>();
                // A null list yields false through == true; any exception, such as a stored entity
                // with a null LayerId, is swallowed and also returns false.
                return poisTotal?.Any(c => c.Opened && c.LogBookSeen == false && c.LayerId.Equals(layerId)) == true;
            }
            catch (Exception e)
            {
                // ignored
                return false;
            }
        }

        #endregion

        #region private methods

        private void InitProperties()
        {
        }

        #endregion
    }
}
