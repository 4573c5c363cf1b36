/*
 * Downloads a layer's content and media for offline use and can delete it again, reporting
 * progress and a translated activity text through two bindable properties. DownloadLayer gathers
 * media URLs from every template of every POI through the download helper, fetches the route JSON
 * when a route URL is set, stores templates, POIs and the layer in the local data context, then
 * downloads the layer image and each distinct media file into a folder named by the layer id.
 * DeleteLayer walks the same POI and template hierarchy, removing files through the helper and
 * each mapped entity from local storage. Progress and activity changes are posted to the main
 * thread rather than set directly.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Mvvm;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LayersAppV3.Core.ViewModels
{
    /// <summary>
    /// One instance holds a single DownloadProgress and DownloadActivity, so every run started on
    /// it writes to the same two values.
    /// </summary>
    public class LayerDownloadModel : BindableBase, ILayerDownloadModel
    {
        /// <summary>
        /// A fraction from 0 to 1, reset to 0 at the start of each phase: saving content, saving
        /// media, or deleting.
        /// </summary>
        private float downloadProgress;
        private string downloadActivity;
        readonly LocalDataContext _localDataContext;
        readonly ITranslator _translator;
        private readonly DownloadHelper _downloadHelper;

        public float DownloadProgress 
        { 
            get => downloadProgress;
            set => SetPropertyValue(ref downloadProgress, value);
        }

        public string DownloadActivity 
        { 
            get => downloadActivity;
            set => SetPropertyValue(ref downloadActivity, value);
        }


        public LayerDownloadModel(LocalDataContext localDataContext, ITranslator translator, IArLogic arLogic)
        {
            _localDataContext = localDataContext;
            _translator = translator;
            // The helper gathers template media URLs and downloads or deletes the layer image and
            // stored files.
            _downloadHelper = new DownloadHelper(arLogic);
        }

        public async Task<Layer> DownloadLayer(Layer layer)
        {
            SetProgress(0);
            SetDownloadActivity(_translator.Get("SavingLayerContent"));

            // URLs are gathered before anything is stored, so an exception from the helper here
            // leaves local storage untouched.
            var mediaUrls = await GetMediaUrls(layer);

            if (layer.RouteJsonUrl != null && !string.IsNullOrEmpty(layer.RouteJsonUrl))
            {
                await MapHelper.GetRouteObjectFromUrl(layer.RouteJsonUrl);
            }

            // Rows are stored before any media download, so the layer record exists locally even
            // when some media then fail.
            await SaveToLocalStorage(layer);
            // Entries sharing Url, Filename and FolderName collapse to one. For example, two
            // templates pointing at the same image in the same folder give one download, while the
            // same Url saved under two filenames is kept twice.
            var urlsWithoutDuplicates = mediaUrls.ToList().GroupBy(c => new { c.Url, c.Filename, c.FolderName }).Select(s => new UrlObject { Filename = s.Key.Filename, FolderName = s.Key.FolderName, Url = s.Key.Url }).ToList();

            await _downloadHelper.DownloadNewLayerImage(layer);
            await DownloadMedia(urlsWithoutDuplicates, layer.Id); 

            return layer;
        }

        private void SetDownloadActivity(string activityText)
        {
            // Posted to the main thread because the property raises change notifications bound to
            // the UI. The call returns before the value is actually set.
            MainThread.BeginInvokeOnMainThread(() => DownloadActivity = activityText);
        }

        /// <summary>
        /// Fetches each URL with one shared HttpClient and saves the bytes through the platform
        /// ISaveAndLoad service. A failed fetch or save is sent to crash tracking and collected,
        /// and the loop moves on. All failures are thrown together at the end.
        /// </summary>
        private async Task DownloadMedia(IEnumerable<UrlObject> media, string folderName)
        {
            SetProgress(0);
            SetDownloadActivity(_translator.Get("SavingLayerMedia"));


            int completed = 0;
            // Counted once up front, and progress advances only on success. For example, with 4
            // items and 1 failure, progress ends at 0.75.
            int mediaCount = media.Count();
            using var client = new HttpClient();
            var failures = new List<Exception>();
            foreach (var url in media)
            {
                byte[] bytes;
                try
                {
                    bytes = await client.GetByteArrayAsync(url.Url);
                }
                catch (Exception error)
                {
                    Crashes.TrackError(error, new Dictionary<string, string> { { "Url", url?.Url } });
                    failures.Add(error);
                    continue;
                }

                var extraFolders = "";
                // With a FolderName of "img", the file goes to "<layer id>/img". Without a folder
                // name it goes straight into the layer id folder.
                if (url.FolderName != null) extraFolders = "/" + url.FolderName;

                try
                {
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>()
                                     .SaveFile(url.Filename, folderName + extraFolders, bytes);
                }
                catch (Exception error)
                {
                    Crashes.TrackError(error, new Dictionary<string, string> { { "Url", url?.Url } });
                    failures.Add(error);
                    continue;
                }

                completed++;
                SetProgress((float)completed / mediaCount);
            }

            // Thrown only after every item has been attempted, so the files that did succeed stay
            // saved.
            if (failures.Any())
                throw new AggregateException("Some items failed to download", failures);
        }

        /// <summary>
        /// Templates are awaited one at a time, so URLs keep POI-then-template order. Pois and each
        /// Templates must be non-null here, or SelectMany throws.
        /// </summary>
        private async Task<IEnumerable<UrlObject>> GetMediaUrls(Layer layer)
        {
            var templates = layer.Pois.SelectMany(p => p.Templates);
            List<UrlObject> media = new List<UrlObject>();

            foreach (var temp in templates)
            {
                media.AddRange(await _downloadHelper.GetTemplateMedia(temp, layer));
            }

            return media;
        }

        /// <summary>
        /// Inserts each POI's templates before the POI itself, and the layer last. A failed insert
        /// throws a LogicException and ends the run, leaving the earlier rows stored.
        /// </summary>
        private async Task SaveToLocalStorage(Layer layer)
        {
            // Counts templates plus POIs but not the layer row. For example, 2 POIs with 3
            // templates each give 8 steps.
            var total = layer.Pois.Sum(p => p.Templates.Count()) + layer.Pois.Count();
            int completed = 0;

            foreach (Poi poi in layer.Pois ?? Enumerable.Empty<Poi>())
            {
                    foreach (var template in poi.Templates ?? Enumerable.Empty<BaseTemplate>())
                    {
                    var entity = template.TemplateToEntity();
                    await Insert(entity);
                    completed++;
                    SetProgress((float)completed / total);
                }
                var poiEntity =  poi.PoiToEntity();
                await Insert(poiEntity);
                completed++;
                SetProgress((float)completed / total);
            }

            var layerEntity = layer.LayerToEntity();

            await Insert(layerEntity);
        }

        private void SetProgress(float progress)
        {
            MainThread.BeginInvokeOnMainThread(() => DownloadProgress = progress);
        }

        /// <summary>
        /// A false result from the data context becomes a LogicException with a translated title
        /// and message.
        /// </summary>
        async Task Insert<T>(T entity)
        {
            var success = await _localDataContext.InsertOrUpdateMappedObject(entity);
            if (!success)
                throw new LogicException(_translator.Get("StorageError"), _translator.Get("StoreOnDeviceFailed"));
        }
        async Task Delete<T>(T entity)
        {
            var success = await _localDataContext.DeleteMappedObject(entity);
            if (!success)
                throw new LogicException(_translator.Get("StorageError"), _translator.Get("StoreOnDeviceFailed"));
        }

        /// <summary>
        /// Removes stored files through the helper first, then the template, POI and layer rows,
        /// advancing progress once per row.
        /// </summary>
        public async Task DeleteLayer(Layer layer)
        {
            SetProgress(0);
            SetDownloadActivity(_translator.Get("DeletingLayer"));

            // The extra 1 is the layer row, so the last step reaches exactly 1.0. For example, 1
            // POI with 2 templates gives 4 steps.
            var total = layer.Pois.Sum(p => p.Templates.Count()) + layer.Pois.Count() + 1;
            int completed = 0;

           
            _downloadHelper.DeleteLayer(layer.Id);


            foreach (var p in layer.Pois ?? Enumerable.Empty<Poi>())
            {
                foreach (var t in p.Templates ?? Enumerable.Empty<BaseTemplate>())
                {
                    var templateEntity = t.TemplateToEntity();
                    // Template rows go straight to the data context. A false result throws a
                    // LogicException built without the translated texts that Delete uses.
                    if (!await _localDataContext.DeleteMappedObject(templateEntity))
                        throw new LogicException();
                    SetProgress((float)(++completed) / total);
                }

                var poiEntity = p.PoiToEntity();
                await Delete(poiEntity);

                SetProgress((float)(++completed) / total);
            }

            _downloadHelper.DeleteLayerImage(layer);
            
            var layerEntity = layer.LayerToEntity();
            await Delete(layerEntity);

            SetProgress((float)(++completed) / total);
        }
    }
}
