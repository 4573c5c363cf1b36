/*
 * Works out which media files a layer's templates reference, and keeps a per-layer local file
 * store in step with them. GetTemplateMedia maps each template type to the record fields that hold
 * media URLs; for AR templates it asks IArLogic for the object's URLs instead. GetRemovedMedia and
 * DownloadNewMedia compare two versions of a template through it. The download, delete and
 * clean-up methods then save or delete files through the platform ISaveAndLoad service, using a
 * filename derived from each URL and the layer id as the folder. Most per-item failures are
 * reported to App Center Crashes and skipped, so one bad file does not stop the rest.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Utilities;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Helpers
{
    public class DownloadHelper
    {
        /// <summary>
        /// Source of AR object URLs; only GetArUrls uses it.
        /// </summary>
        private readonly IArLogic _arLogic;

        public DownloadHelper(IArLogic arLogic)
        {
            _arLogic = arLogic;
        }

        /// <summary>
        /// Collects the media URLs a template references, each with a local filename derived by
        /// ConvertUrl; which record fields are read depends on TemplateId. Every branch that reads
        /// records skips those with null Content, and template types not listed, including
        /// ContactForm, yield an empty list. Each call builds a new list, so callers can compare
        /// two results freely.
        /// </summary>
        public async Task<IEnumerable<UrlObject>> GetTemplateMedia(BaseTemplate template, Layer layer)
        {
            List<UrlObject> urls = new List<UrlObject>();
            switch (template.TemplateId)
            {
                // Free text and social media templates contribute only their Video field.
                case TemplateId.FreeText:
                case TemplateId.SocialMedia:
                    urls.AddRange(template.Records.Where(r => r.Field == TemplateField.Video && r.Content != null).Select(r=>new UrlObject {Url = r.Content, Filename = r.Content.ConvertUrl() }));
                    break;
                case TemplateId.Image:
                case TemplateId.Gallery:
                case TemplateId.Audio:
                case TemplateId.Video:
                case TemplateId.Contact:
                case TemplateId.Media:
                case TemplateId.MultipleChoice:
                case TemplateId.OpenQuestion:
                case TemplateId.ImageAssignment:
                    // Single-URL fields are added as they are, while the list fields below can
                    // each add several URLs.
                    foreach (TemplateRecord r in template.Records)
                    {
                        if (r.Content == null)
                            continue;
                        switch (r.Field)
                        {
                            case TemplateField.Image:
                            case TemplateField.PoiImage:
                            case TemplateField.Audio:
                            case TemplateField.Video:
                                urls.Add(new UrlObject { Url = r.Content, Filename = r.Content.ConvertUrl() });
                                break;
                            case TemplateField.MultipleImages:
                            case TemplateField.Media1:
                            case TemplateField.Media:
                            case TemplateField.Images:
                                // Content for these lists is a JSON array of URL strings;
                                // malformed JSON throws and stops the whole method.
                                JsonConvert.DeserializeObject<List<string>>(r.Content).ForEach(url => urls.Add(new UrlObject { Url = url, Filename = url.ConvertUrl() }));
                                break;
                        }
                    }
                    break;
                case TemplateId.EmbeddedVideo:
                    urls.AddRange(template.Records.Where(r => r.Field == TemplateField.ExternalVideo && r.Content != null).Select(r=>new UrlObject {Url = r.Content, Filename = r.Content.ConvertUrl() }));
                    break;
                // Series and slider templates read Image records and the JSON arrays in
                // MultipleImages records.
                case TemplateId.ImageSeries:
                case TemplateId.ImageSlider:
                case TemplateId.GallerySlider:
                    urls.AddRange(template.Records.Where(r => r.Field == TemplateField.MultipleImages && r.Content != null).SelectMany(r => (JsonConvert.DeserializeObject<List<string>>(r.Content).Select(url => new UrlObject { Url = url, Filename = url.ConvertUrl() }))));
                    foreach (TemplateRecord r in template.Records)
                    {
                        if (r.Content == null)
                            continue;
                        switch (r.Field)
                        {
                            case TemplateField.Image:
                                urls.Add(new UrlObject { Url = r.Content, Filename = r.Content.ConvertUrl() });
                                break;
                            case TemplateField.MultipleImages:
                                JsonConvert.DeserializeObject<List<string>>(r.Content).ForEach(url => urls.Add(new UrlObject { Url = url, Filename = url.ConvertUrl() }));
                                break;
                        }
                    }
                    break;
                case TemplateId.ArLocationBasedCoordinates:
                case TemplateId.ArLocationOnMarker:
                    // AR templates take their files from the AR service rather than from records;
                    // a null result adds nothing.
                    List<UrlObject> arUrls = await GetArUrls(template, layer.Id);
                    if (arUrls != null)
                    {
                        foreach (UrlObject urlObject in arUrls)
                        {
                            // Removes every occurrence of the layer id plus slash, so with layer
                            // id "42" a FolderName of "42/models" becomes "models".
                            urlObject.FolderName = urlObject.FolderName.Replace(layer.Id + "/", "");
                            // Filename is recomputed from the URL so it follows the same naming as
                            // the other branches.
                            urlObject.Filename = urlObject.Url.ConvertUrl();
                        }
                        urls.AddRange(arUrls);
                    }

                    break;
                case TemplateId.ContactForm:
                default:
                    break;
            }
            return urls;
        }

        /// <summary>
        /// Builds the AR file list by reading the AR object id through ArTemplateViewModel and
        /// fetching its online URLs for this layer. As a side effect it stores a deep copy on
        /// template.OfflineArUrls. An ArObjectId that is not a GUID makes the Guid constructor
        /// throw FormatException.
        /// </summary>
        private async Task<List<UrlObject>> GetArUrls(BaseTemplate template, string layerId)
        {
            ArTemplateViewModel arTemplate = new ArTemplateViewModel(template);

            ArObjectUrl arObjectUrls = await _arLogic.GetArObjectOnlineUrls(new Guid(arTemplate.ArObjectId), layerId);
            template.OfflineArUrls = arObjectUrls.DeepCopy();
            // The 3D object and its image are included on every platform.
            List<UrlObject> urlObjects = new List<UrlObject>() { arObjectUrls.ArObject, arObjectUrls.ImageUrlObject };
            // Android stops here, while other platforms also get the iOS texture and any
            // animations that are present.
            if (Device.RuntimePlatform == Device.Android)
            {
                return urlObjects;
            }

            if (arObjectUrls.TextureIosUrl != null)
                urlObjects.Add(arObjectUrls.TextureIosUrl);
            if (arObjectUrls.Animations != null)
                urlObjects.AddRange(arObjectUrls.Animations);
            return urlObjects;
        }

        /// <summary>
        /// Downloads the layer's cover image into the layer's folder when its URL differs from the
        /// old layer's, then deletes the old image file.
        /// </summary>
        public async Task DownloadNewLayerImage(Layer newLayer, Layer oldLayer = null)
        {
            // Also returns when there is no old layer and the new ImageUrl is null, since both
            // sides then compare as null.
            if (newLayer == null || newLayer?.ImageUrl == oldLayer?.ImageUrl)
                return;

            if (newLayer.ImageUrl == null)
                return;

            UrlObject url = new UrlObject { Url = newLayer.ImageUrl, Filename = newLayer.ImageUrl.ConvertUrl() };
            // URLs containing "placeholder" are never downloaded.
            if (newLayer.ImageUrl.Contains("placeholder"))
                return;
            try
            {
                // Creates and disposes its own client on each call, unlike DownloadMedia, which
                // takes one from the caller.
                using (HttpClient client = new HttpClient())
                {
                    byte[] bytes = await client.GetByteArrayAsync(url.Url);
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().SaveFile(url.Filename, newLayer.Id, bytes);
                    // Runs only after the save succeeds, so a failed download keeps the old file.
                    // The old file is looked up in the new layer's folder; for a URL change from
                    // a.png to b.png, the converted b.png name is saved and the a.png name
                    // deleted.
                    if (oldLayer != null)
                        DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFile(oldLayer.ImageUrl.ConvertUrl(), newLayer.Id);
                }
            }
            catch (Exception ex)
            {
                // Download and file failures are reported with the URL attached and are not
                // rethrown.
                Dictionary<string, string> additionalData = new Dictionary<string, string> { { "ImageUrl", url?.Url } };
                Crashes.TrackError(ex, additionalData);
            }
        }

        /// <summary>
        /// Returns the old template's media whose Filename no longer appears among the new
        /// template's media, so those files can be deleted. Both templates are expanded through
        /// GetTemplateMedia, so an AR template makes a service call for each side.
        /// </summary>
        public async Task<List<UrlObject>> GetRemovedMedia(BaseTemplate oldTemplate, BaseTemplate newTemplate, Layer oldLayer, Layer newLayer)
        {
            IEnumerable<UrlObject> newUrlObjects = await GetTemplateMedia(newTemplate, newLayer);

            IEnumerable<UrlObject> oldUrlObjects = await GetTemplateMedia(oldTemplate, oldLayer);
            List<UrlObject> urls = new List<UrlObject>();
            foreach (UrlObject oldUrl in oldUrlObjects)
            {
                if (!newUrlObjects.Any(n => n.Filename == oldUrl.Filename))
                    urls.Add(oldUrl);
            }
            return urls;
        }

        /// <summary>
        /// Returns the new template's media whose Url is not among the old template's, so those
        /// files still need fetching; for example, old [x] and new [x, y] give [y]. Matching here
        /// is by Url, while GetRemovedMedia matches by Filename.
        /// </summary>
        public async Task<List<UrlObject>> DownloadNewMedia(BaseTemplate oldTemplate, BaseTemplate newTemplate, Layer oldLayer, Layer newLayer)
        {
            IEnumerable<UrlObject> newUrlObjects = await GetTemplateMedia(newTemplate, newLayer);

            IEnumerable<UrlObject> oldUrlObjects = await GetTemplateMedia(oldTemplate, oldLayer);
            List<UrlObject> urls = new List<UrlObject>();
            foreach (UrlObject newUrl in newUrlObjects)
            {
                if (!oldUrlObjects.Any(o => o.Url == newUrl.Url))
                {
                    urls.Add(newUrl);
                }
            }
            return urls;
        }

        /// <summary>
        /// For each POI of the old layer whose id is missing from the new layer, deletes its
        /// templates' media and database rows, then the POI row.
        /// </summary>
        public async Task CleanRemovedPois(Layer oldLayer, Layer newLayer, ILocalDataContext localDataContext)
        {
            // An empty new POI list returns without deleting anything; a null newLayer or Pois
            // throws.
            if (!newLayer.Pois.Any())
                return;
            foreach (Poi oldPoi in oldLayer?.Pois ?? Enumerable.Empty<Poi>())
            {
                if (newLayer.Pois.All(p => p.Id != oldPoi?.Id))
                {
                    foreach (BaseTemplate template in oldPoi?.Templates ?? Enumerable.Empty<BaseTemplate>())
                    {
                        RemoveTemplateMedia(template, oldLayer);
                        try
                        {
                            // Only NotSupportedException from the data context is caught and
                            // reported; other exceptions propagate to the caller.
                            await localDataContext.DeleteMappedObject<DataAccess.Entities.TemplateEntity>(template.TemplateToEntity());
                        }
                        catch (NotSupportedException ex)
                        {
                            Crashes.TrackError(ex);
                        }
                    }
                    try
                    {
                        // The POI row is deleted after all of its templates.
                        await localDataContext.DeleteMappedObject<DataAccess.Entities.PoiEntity>(oldPoi.PoiToEntity());
                    }
                    catch (NotSupportedException ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the old POI's templates whose id is absent from the new POI, without touching
        /// files or storage. If the new POI has no templates, every old template is returned; a
        /// null old POI gives an empty list.
        /// </summary>
        public List<BaseTemplate> CleanRemovedTemplates(Poi newPoi, Poi oldPoi)
        {
            List<BaseTemplate> removedTemplates = new List<BaseTemplate>();
            foreach (BaseTemplate oldTemplate in oldPoi?.Templates ?? Enumerable.Empty<BaseTemplate>())
            {
                if (newPoi.Templates.Any())
                {
                    if (newPoi.Templates.All(t => t.Id != oldTemplate.Id))
                    {
                        removedTemplates.Add(oldTemplate);
                    }
                }
                else
                {
                    removedTemplates.Add(oldTemplate);
                }
            }
            return removedTemplates;
        }

        /// <summary>
        /// Deletes each listed file from the layer's folder, reporting and skipping failures so
        /// later files are still tried.
        /// </summary>
        internal void DeleteMedia(IEnumerable<UrlObject> mediaToDelete, Layer layer)
        {
            foreach (UrlObject urlObject in mediaToDelete)
            {
                try
                {
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFile(urlObject.Filename, layer.Id);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Selects templates the same way as the list-returning overload, but also deletes each
        /// removed template's media and database row. The first condition is already covered by the
        /// second, since Any with a predicate is false on an empty list.
        /// </summary>
        public async Task CleanRemovedTemplates(Poi oldPoi, Poi newPoi, Layer oldLayer, ILocalDataContext localDataContext)
        {
            foreach (BaseTemplate oldTemplate in oldPoi?.Templates ?? Enumerable.Empty<BaseTemplate>())
            {
                if (!newPoi.Templates.Any() || !newPoi.Templates.Any(t => t.Id == oldTemplate.Id))
                {
                    RemoveTemplateMedia(oldTemplate, oldLayer);
                    try
                    {
                        await localDataContext.DeleteMappedObject<DataAccess.Entities.TemplateEntity>(oldTemplate.TemplateToEntity());
                    }
                    catch (NotSupportedException ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// The filename is derived the same way as in DownloadNewLayerImage, so it matches the
        /// saved file.
        /// </summary>
        internal void DeleteLayerImage(Layer layer)
        {
            UrlObject url = new UrlObject { Url = layer.ImageUrl, Filename = layer.ImageUrl.ConvertUrl() };
            try
            {
                DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFile(url.Filename, layer.Id);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Downloads each URL with the caller's HttpClient and saves it in the layer's folder.
        /// Failed items are reported and skipped, so the task completes even if every download
        /// fails.
        /// </summary>
        public async Task DownloadMedia(IEnumerable<UrlObject> mediaToDownload, Layer layer, HttpClient client)
        {
            foreach (UrlObject url in mediaToDownload)
            {
                try
                {
                    byte[] bytes = await client.GetByteArrayAsync(url.Url);
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().SaveFile(url.Filename, layer.Id, bytes);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Same as DeleteMedia, with the arguments in the other order.
        /// </summary>
        public void RemoveMedia(Layer oldLayer, IEnumerable<UrlObject> mediaToRemove)
        {
            foreach (UrlObject url in mediaToRemove)
            {
                try
                {
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFile(url.Filename, oldLayer.Id);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Expands the template into its media through GetTemplateMedia and deletes each file from
        /// the old layer's folder.
        /// </summary>
        private async Task RemoveTemplateMedia(BaseTemplate oldTemplate, Layer oldLayer)
        {
            IEnumerable<UrlObject> urls = await GetTemplateMedia(oldTemplate, oldLayer);
            foreach (UrlObject url in urls)
            {
                try
                {
                    DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFile(url.Filename, oldLayer.Id);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }
        /// <summary>
        /// Removes the whole layer folder in one call; there is no exception handling here, so
        /// failures reach the caller.
        /// </summary>
        public void DeleteLayer(string layerId)
        {
            DependencyService.Get<SelneNor.Core.Mvvm.Interfaces.ISaveAndLoad>().DeleteFiles(layerId);
        }
    }
}
