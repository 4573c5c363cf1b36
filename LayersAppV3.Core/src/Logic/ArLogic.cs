/*
 * Turns AR objects of a layer into local file paths. It fetches object metadata from the service,
 * caches it as an entity, and downloads model, image, texture and animation files into one folder
 * per object under the layer when LoadFile finds nothing stored. GetArObjectOnlineUrls builds url,
 * filename and folder descriptors, picking the Android or iOS model URL by runtime platform and
 * adding texture and animation entries only on iOS. GetArObject takes those descriptors, or
 * offline ones it is given, and resolves each through the same load-then-download step.
 * ObjectsOverlap tests two rectangles for overlap, also counting ones closer than a minimum
 * distance.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Logic
{
    public class ArLogic : IArLogic
    {
        private readonly ITranslator _translator;
        private readonly ISaveAndLoad _saveAndLoad;
        private ISpacetimeService _service;
        ILocalDataContext _localDataContext;

        public ArLogic(LayersAppV3.Core.Service.IServiceDataContext context, ITranslator translator, ISaveAndLoad saveAndLoad, ILocalDataContext localDataContext)
        {
            _translator = translator;
            _saveAndLoad = saveAndLoad;
            _localDataContext = localDataContext;
            _service = context.GetLayersService();
            InitProperties();
        }

        public async Task<ArObjectUrl> GetArObjectOnlineUrls(Guid id, string layerId)
        {
            var arObject = await _service.GetArObject(id); ;

            var obj = arObject?.GetResult();

            // A missing service result raises a LogicException with the localized title and
            // ResultCode.Failed.
            if (obj == null) throw new LogicException(_translator.Get("SomethingWentWrongTitle"), "Invalid file", null, ResultCode.Failed);

            var entityObj = EntityConversions.DtoToEntity(obj);

            // The metadata is cached before any file is fetched, so GetArObjectPickUpItem can
            // later read it from the local entity instead of the service.
            await _localDataContext.InsertOrUpdateMappedObject(entityObj);

            var url = Device.RuntimePlatform == Device.Android ? obj.ArObjectAndroidUrl : obj.ArObjectIosUrl;

            // Every file of one object shares this folder, for example layer "L1" and id G give
            // "L1/ArObjects/G".
            var folderName = $"{layerId}/ArObjects/{obj.Id.ToString()}";
            // The filename is the last '/' segment of the URL, so a URL ending in
            // "/models/chair.obj" gives "chair.obj"; a null URL gives null and the exception
            // below.
            var filenameArObject = url?.Split('/').LastOrDefault();

            if (filenameArObject == null) throw new LogicException(_translator.Get("SomethingWentWrongTitle"), null, null, ResultCode.Failed);

            var filenameImage = obj.ImageUrl?.Split('/').LastOrDefault();


            ArObjectUrl arObjectUrls;

            if (Device.RuntimePlatform == Device.Android)
                arObjectUrls = new ArObjectUrl
                {
                    ArObject = new UrlObject
                    {
                        Filename = filenameArObject,
                        FolderName = folderName,
                        Url = url
                    },
                    ImageUrlObject = new UrlObject
                    {
                        Filename = filenameImage,
                        FolderName = folderName,
                        Url = obj.ImageUrl
                    }
                };
            else
            {
                var textureIosName = obj.TextureIosUrl?.Split('/')?.LastOrDefault();
                var iosAnimations = string.IsNullOrEmpty(obj.AnimationsJson) ? null : JsonConvert.DeserializeObject<List<ArObjectAnimation>>(obj.AnimationsJson);
                
               // Animation entries take their filename from the animation Name, while GetArObject
               // derives each download's filename from its URL instead.
               arObjectUrls = new ArObjectUrl
                {
                    ArObject = new UrlObject
                    {
                        Filename = filenameArObject,
                        FolderName = folderName,
                        Url = url
                    },
                    ImageUrlObject = new UrlObject
                    {
                        Filename = filenameImage,
                        FolderName = folderName,
                        Url = obj.ImageUrl
                    },
                    TextureIosUrl = obj.TextureIosUrl == null ? null : new UrlObject
                    {
                        Filename = textureIosName,
                        FolderName = folderName,
                        Url = obj.TextureIosUrl
                    },
                    Animations = iosAnimations == null ? null : iosAnimations?.Select(c => new UrlObject { Filename = c.Name, FolderName = folderName, Url = c.Url })?.ToList(),
                    AnimationsJson = obj.AnimationsJson
                };
            }
            
            return arObjectUrls;
        }


        public async Task<Models.ArObject> GetArObject(Guid id, Guid templateId, string layerId, string templateRefId, bool pickUpItem, int? animationIndex, ArObjectUrl offlineUrls, string audioUrl = null)
        {
            // Passed-in offlineUrls skip the service call and the entity caching entirely.
            var arObjectUrls = offlineUrls ?? await GetArObjectOnlineUrls(id, layerId);

            // Animations are parsed again from AnimationsJson; the Animations list only serves as
            // the non-null test on iOS.
            var iosAnimations = string.IsNullOrEmpty(arObjectUrls.AnimationsJson) ? null : JsonConvert.DeserializeObject<List<ArObjectAnimation>>(arObjectUrls.AnimationsJson);
            // On iOS each animation's Url is replaced by its local path; on other platforms the
            // parsed list is dropped when the model is built.
            if (Device.RuntimePlatform == Device.iOS && arObjectUrls.Animations != null)
                iosAnimations = await DownloadIosAnimations(iosAnimations, arObjectUrls.ArObject.FolderName);

            string texturePath = null;

            if (arObjectUrls.TextureIosUrl?.Filename != null && Device.RuntimePlatform == Device.iOS)
            {
                // An empty or null result from LoadFile means the file is not on disk, which
                // triggers a download; a failed download leaves texturePath null.
                texturePath = _saveAndLoad.LoadFile(arObjectUrls.TextureIosUrl.Filename, arObjectUrls.TextureIosUrl.FolderName);

                if (string.IsNullOrEmpty(texturePath))
                {
                    texturePath = await DownloadOffline(arObjectUrls.TextureIosUrl.Url, arObjectUrls.TextureIosUrl.Filename, arObjectUrls.TextureIosUrl.FolderName);
                }
            }

            string arObjectUrl = _saveAndLoad.LoadFile(arObjectUrls.ArObject.Filename, arObjectUrls.ArObject.FolderName);
            if (string.IsNullOrEmpty(arObjectUrl))
            {
                arObjectUrl = await DownloadOffline(arObjectUrls.ArObject.Url, arObjectUrls.ArObject.Filename, arObjectUrls.ArObject.FolderName);
            }

            string imagePath = _saveAndLoad.LoadFile(arObjectUrls.ImageUrlObject.Filename, arObjectUrls.ImageUrlObject.FolderName);
            if (string.IsNullOrEmpty(imagePath))
            {
                imagePath = await DownloadOffline(arObjectUrls.ImageUrlObject.Url, arObjectUrls.ImageUrlObject.Filename, arObjectUrls.ImageUrlObject.FolderName);
            }

            // Only the model path is required; a null here, such as from a failed download, raises
            // ServiceObjectNotFound, while a null image or texture path passes through.
            if (arObjectUrl == null)
                throw new LogicException(_translator.Get("FileDoesNotExist"), _translator.Get("FileDoesNotExist"), null, ResultCode.ServiceObjectNotFound);

            Guid? tempRef = null;
            // templateRefId must be a GUID string, since the Guid constructor throws on any other
            // text.
            if (templateRefId != null)
                tempRef = new Guid(templateRefId);


            return new Models.ArObject
            {
                FilePathObject = arObjectUrl,
                Id = id,
                TemplateId = templateId,
                TemplateIdRef = tempRef,
                ImagePathOffline = imagePath,
                ImageUrlOnline = arObjectUrls.ImageUrlObject.Url,
                PickUpItem = pickUpItem,
                AnimationsIos = Device.RuntimePlatform == Device.iOS ? iosAnimations : null,
                FilePathTextures = Device.RuntimePlatform == Device.iOS ? new List<string> { texturePath } : null,
                AnimationIndex = animationIndex
            };
        }
        public async Task<RequiredObject> GetArObjectPickUpItem(Guid id, string layerId)
        {
            // Tries the cached entity first and falls back to the service, without caching the
            // service result here.
            var objectEntity = await _localDataContext.FindByPrimaryKey<ArObjectEntity>(id.ToString());

            LayersDTO.ArObject arObject = null;

            if (objectEntity == null)
            {
                var response = await _service.GetArObject(id);
                arObject = response?.GetResult();
            }
            else
            {
                arObject = EntityConversions.EntityToDto(objectEntity);
            }

            if (arObject == null) throw new LogicException(_translator.Get("SomethingWentWrongTitle"), null, null, ResultCode.Failed);

            var folderName = $"{layerId}/ArObjects/{arObject.Id.ToString()}";
            var filenameImage = arObject.ImageUrl?.Split('/').LastOrDefault();

            string imageUrl;

            // Same load-then-download step as in GetArObject; a failed download yields a null
            // ImageUrl, not an exception.
            var image = _saveAndLoad.LoadFile(filenameImage, folderName);

            if (string.IsNullOrEmpty(image))
            {
                imageUrl = await DownloadOffline(arObject.ImageUrl, filenameImage, folderName);
            }
            else
            {
                imageUrl = image;
            }

            return new RequiredObject()
            {
                Id = id,
                ImageUrl = imageUrl,
                Name = arObject.Name
            };
        }
        /// <summary>
        /// Animations are downloaded in parallel, and the result follows input order.
        /// </summary>
        private async Task<List<ArObjectAnimation>> DownloadIosAnimations(List<ArObjectAnimation> iosAnimations, string folderName)
        {
            var animations = new List<ArObjectAnimation>();

            // Every task adds to the same List, so the Add calls, which happen in continuations
            // that may run on different threads, are serialised with a lock.
            var tasks = iosAnimations.Select(animation => DownloadFile(animations, animation, folderName)).ToList();
            await Task.WhenAll(tasks);

            // Contains matches the same instances DownloadFile added, so this restores input
            // order; an animation whose download failed is still kept, with a null Url.
            return iosAnimations.Where(animations.Contains).ToList();
        }
        private async Task DownloadFile(List<ArObjectAnimation> animations, ArObjectAnimation animation, string folderName)
        {
            var filename = animation.Url?.Split('/').LastOrDefault();
            string path;
            var animObject =_saveAndLoad.LoadFile(filename, folderName);

            if (string.IsNullOrEmpty(animObject))
            {
                path = await DownloadOffline(animation.Url, filename, folderName);
            }
            else
            {
                path = animObject;
            }

            // The input object is changed in place, so the caller's list also ends up holding
            // local paths.
            animation.Url = path;

            lock (animations)
            {
                animations.Add(animation);
            }
        }
   
        /// <summary>
        /// A first exact test, then a second one with rectangle 1 widened by
        /// MinimumDistanceBetweenObjects on every side. Y grows upward here, so l is the top-left
        /// and r the bottom-right corner. With a margin of 3, rectangle 1 from (0,10) to (10,0) and
        /// rectangle 2 starting at x = 12 at the same height fail the first test (12 &gt; 10) but
        /// pass the second, since the widened right edge is 13.
        /// </summary>
        public bool ObjectsOverlap(Point l1, Point r1, Point l2, Point r2)
        {
            bool overlaps = DoOverlap(l1, r1, l2, r2);

            if (overlaps) return true;

            Point l1Enriched = new Point(l1.X - ArConstants.MinimumDistanceBetweenObjects, l1.Y + ArConstants.MinimumDistanceBetweenObjects);
            Point r1Enriched = new Point(r1.X + ArConstants.MinimumDistanceBetweenObjects, r1.Y - ArConstants.MinimumDistanceBetweenObjects);

            overlaps = DoOverlap(l1Enriched, r1Enriched, l2, r2);

            return overlaps;

        }

        /// <summary>
        /// Comparisons are strict, so rectangles that only touch along an edge count as
        /// overlapping.
        /// </summary>
        private bool DoOverlap(Point l1, Point r1, Point l2, Point r2)
        {
            // If one rectangle is on left side of other 
            if (l1.X > r2.X || l2.X > r1.X)
            {
                return false;
            }

            // If one rectangle is above other 
            else if (l1.Y < r2.Y || l2.Y < r1.Y)
            {
                return false;
            }

            return true;
        }

        private void InitProperties()
        {

        }

        /// <summary>
        /// Saves and reloads through the ISaveAndLoad resolved from DependencyService, not the
        /// injected one, and returns the path LoadFile reports. Any exception is reported to App
        /// Center Crashes and turned into null, which callers treat as a missing file.
        /// </summary>
        private async Task<string> DownloadOffline(string url, string filename, string folder)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // On Android the request is started on a thread-pool thread via Task.Run;
                    // other platforms await it directly.
                    var file = Device.RuntimePlatform == Device.Android
                        ? await Task.Run(() => httpClient.GetByteArrayAsync(url))
                        : await httpClient.GetByteArrayAsync(url);

                    DependencyService.Get<ISaveAndLoad>().SaveFile(filename, folder, file);
                    return DependencyService.Get<ISaveAndLoad>().LoadFile(filename, folder);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }
    }
}
