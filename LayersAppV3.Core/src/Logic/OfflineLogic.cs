/*
 * Brings locally stored layers up to date with the layer service and keeps their media files in
 * step. GetLocalLayers rebuilds Layer objects from the stored layer, point and template entities.
 * UpdateLocalLayers sends each stored layer's id and update time and passes the returned layers to
 * UpdateLayers. For each layer, UpdateLayers first removes points missing from the new version. It
 * then updates every point's templates, removing dropped media before downloading new media, and
 * saves the layer entity last, after its points and templates.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    public class OfflineLogic : BaseLogic, IOfflineLogic
    {
        #region attributes

        private readonly ILocalDataContext _localDataContext;
        private readonly ISpacetimeService _layersService;
        private readonly DownloadHelper _downloadHelper;

        #endregion

        #region constructor

        public OfflineLogic(ITranslator translator, ILocalDataContext localDataContext, IServiceDataContext serviceDataContext, IArLogic arLogic) : base(translator)
        {
            _localDataContext = localDataContext;
            _layersService = serviceDataContext.GetLayersService();
            _downloadHelper = new DownloadHelper(arLogic);
        }

        #endregion

        #region public methods

        public async Task UpdateLocalLayers()
        {
            var oldLayers = await GetLocalLayers();
            // With nothing stored locally, the service is never called.
            if (!oldLayers.Any()) return;
            var syncModels = oldLayers.Select(l => new LayerSyncModel
            {
                LayerId = l.Id, LastUpdated = l.Updated.ToString()
            });
            var newLayers = new List<Layer>((await PerformServiceCall(() => _layersService.SyncLayers(syncModels))).Result);
            if (!newLayers.Any()) return;
            // One client serves every download in this update and is disposed only after
            // UpdateLayers has finished awaiting.
            using var httpClient = new HttpClient();
            await UpdateLayers(oldLayers, newLayers, httpClient);
        }

        public async Task UpdateLayers(IEnumerable<Layer> oldLayers, List<Layer> newLayers, HttpClient httpClient)
        {
            foreach (var newLayer in newLayers)
            {
                // oldLayer is null for a layer not stored locally, and every callee below handles
                // that as "nothing to compare or remove".
                var oldLayer = oldLayers.FirstOrDefault(old => old.Id == newLayer.Id);
                await UpdatePois(httpClient, newLayer, oldLayer);
                await _downloadHelper.DownloadNewLayerImage(newLayer, oldLayer);
                await _localDataContext.InsertOrUpdateMappedObject(EntityConversions.LayerToEntity(newLayer));
            }
        }

        public async Task<LayerEntity> GetLocalLayer(Layer layer)
        {
            var locals = await _localDataContext.GetAll<LayerEntity>();
            return locals.FirstOrDefault(l => l.Id == layer.Id);
        }

        public async Task RemoveTemplatesAndMedia(Layer oldLayer, IEnumerable<BaseTemplate> templatesToRemove)
        {
            foreach (var template in templatesToRemove)
            {
                // Media is looked up and removed before the entity delete is tried, so the files
                // are gone even if that delete then fails.
                var mediaToRemove = await _downloadHelper.GetTemplateMedia(template, oldLayer);
                _downloadHelper.RemoveMedia(oldLayer, mediaToRemove);

                try
                {
                    await _localDataContext.DeleteMappedObject(EntityConversions.TemplateToEntity(template));
                }
                catch (NotSupportedException e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        public async Task<IEnumerable<Layer>> GetLocalLayers()
        {
            var localLayerEntities = await _localDataContext.GetAll<LayerEntity>();
            var localPoiEntities = await _localDataContext.GetAll<PoiEntity>();
            var localTemplateEntities = await _localDataContext.GetAll<TemplateEntity>();
            // Each table is read once, then points are matched to layers by LayerId and templates
            // to points by PoiId. The result is a deferred query, so every enumeration, such as
            // the several in UpdateLocalLayers, reruns the conversions over the lists already
            // loaded.
            return localLayerEntities.Select(l => EntityConversions.EntityToLayer(l, localPoiEntities.Select(p => EntityConversions.EntityToPoi(p, localTemplateEntities.Select(EntityConversions.EntityToTemplate).Where(t => t.PoiId == p.Id)))
                .Where(p => p.LayerId == l.Id)));
        }

        public async Task RemovePoisAndTemplates(Layer layer, IEnumerable<Poi> poisToRemove)
        {
            foreach (var poiToRemove in poisToRemove)
            {
                try
                {
                    // A point without templates is still deleted; RemoveTemplatesAndMedia catches
                    // its own delete errors, so this catch mainly covers the point delete.
                    var oldTemplates = poiToRemove.Templates ?? Enumerable.Empty<BaseTemplate>();
                    await RemoveTemplatesAndMedia(layer, oldTemplates);

                    await _localDataContext.DeleteMappedObject(EntityConversions.PoiToEntity(poiToRemove));
                }
                catch (NotSupportedException e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        public IEnumerable<Poi> PoisToRemove(Layer newLayer, Layer oldLayer)
        {
            var poisToRemove = new List<Poi>();
            // A new version with no points removes nothing, so an emptied layer keeps its local
            // points.
            if (!newLayer.Pois.Any()) return poisToRemove;

            // Example: old points A, B and C against new points A and C give [B]; a null oldLayer
            // gives an empty list.
            foreach (var oldPoi in oldLayer?.Pois ?? Enumerable.Empty<Poi>())
            {
                if (!newLayer.Pois.Any(p => p.Id == oldPoi?.Id))
                {
                    poisToRemove.Add(oldPoi);
                }
            }
            return poisToRemove;
        }

        #endregion


        #region private methods

        private async Task UpdatePois(HttpClient httpClient, Layer newLayer, Layer oldLayer)
        {
            var poisToRemove = PoisToRemove(newLayer, oldLayer);
            // Removal runs before the new points are saved, so a point that is deleted is never
            // written back in the same pass.
            await RemovePoisAndTemplates(oldLayer, poisToRemove);

            foreach (var newPoi in newLayer.Pois)
            {
                // oldLayer is null-checked here, as in PoisToRemove.
                var oldPoi = oldLayer?.Pois?.FirstOrDefault(old => old.Id == newPoi.Id);
                // A new point has a null oldPoi, so all of its templates take the "new template"
                // branch below.
                await UpdateTemplates(httpClient, newLayer, oldLayer, newPoi, oldPoi);
                await _localDataContext.InsertOrUpdateMappedObject(EntityConversions.PoiToEntity(newPoi));
            }
        }

        private async Task UpdateTemplates(HttpClient httpClient, Layer newLayer, Layer oldLayer, Poi newPoi, Poi oldPoi)
        {
            // Dropped templates are cleared first, using oldLayer, because their media files
            // belong to the stored version.
            var templatesToRemove = _downloadHelper.CleanRemovedTemplates(newPoi, oldPoi);
            await RemoveTemplatesAndMedia(oldLayer, templatesToRemove);

            foreach (var newTemplate in newPoi.Templates)
            {
                var oldTemplate = oldPoi?.Templates?.FirstOrDefault(old => old.Id == newTemplate.Id);
                var mediaToDownload = Enumerable.Empty<UrlObject>();
                if (oldTemplate == null)
                {
                    // A template not stored before gets all of its media downloaded into the new
                    // layer.
                    mediaToDownload = await _downloadHelper.GetTemplateMedia(newTemplate, newLayer);
                }
                else
                {
                    // For a known template, media dropped from the old version is deleted before
                    // the new media is downloaded, and only the new media is fetched.
                    var mediaToRemove = await _downloadHelper.GetRemovedMedia(oldTemplate, newTemplate, oldLayer, newLayer);
                    _downloadHelper.RemoveMedia(oldLayer, mediaToRemove);
                    mediaToDownload = await _downloadHelper.DownloadNewMedia(oldTemplate, newTemplate, oldLayer, newLayer);
                }
                await _downloadHelper.DownloadMedia(mediaToDownload, newLayer, httpClient);
                // Each template is saved only after its media download has finished.
                await _localDataContext.InsertOrUpdateMappedObject(EntityConversions.TemplateToEntity(newTemplate));
            }
        }
        #endregion
    }
}
