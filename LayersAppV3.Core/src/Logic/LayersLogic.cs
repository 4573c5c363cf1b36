/*
 * Loads layers, tags and templates from a remote service when the device has internet access, and
 * rebuilds layers from locally stored entities when it does not. GetLayers may fill the search
 * position from the last known location, logs the search to analytics, queries the service or
 * local store, removes the admin layer and fills in placeholder images. DownloadLayer and
 * DownloadLayerByCode fetch one layer and order its pois and their templates by SortOrder.
 * DownloadLayer can also update the stored game code and prompt the user to log in. GetLocalLayer
 * joins layer, poi and template entities by id in memory.
 */
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.DataAccess.Entities;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Mvvm.Interfaces;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using LayersDTO.Templating;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using SelneNor.Core.Auth;
using SelneNor.Core.Mvvm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Exceptions;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using LayerSearchModel = LayersDTO.LayerSearchModel;
using LogicException = LayersAppV3.Core.Exceptions.LogicException;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// Holds the services passed to the constructor and shares them across all calls, including the
    /// language header set on the shared data context.
    /// </summary>
    public class LayersLogic : BaseLogic, ILayersLogic
    {
        private ISpacetimeService _service;
        private IServiceDataContext _context;

        private IAuthManager _authManager;

        private IAppSettings _settings;

        private IGeolocator _geolocator;
        private ITranslator _translator;

        private readonly ILocalDataContext _localDataContext;

        private IPermissions _permissions;
        private readonly IConnectivity _connectivity;

        public LayersLogic(IAuthManager authManager,
                           IAppSettings settings, ITranslator translator,
                           IServiceDataContext context, ILocalDataContext localDataContext,
                           IGeolocator geolocator, IPermissions permissions, IConnectivity connectivity) : base(translator)
        {
            // The layers service is taken from the context once, but the context itself is also
            // kept so GetLayers can update its language header before each search.
            _service = context.GetLayersService();
            _settings = settings;
            _authManager = authManager;
            _context = context;
            _geolocator = geolocator;
            _translator = translator;
            _permissions = permissions;
            _connectivity = connectivity;
            _localDataContext = localDataContext;
        }

        public async Task<PagedLayers> GetLayers(LayerSearchModel layerSearchModel)
        {
            // Runs before any service call so the search request carries the current language and
            // auto-translate settings.
            _context.ChangeLanguageHeader(_settings.Language, _settings.AutoTranslate);

            var pagedLayers = new PagedLayers();

            _geolocator.DesiredAccuracy = Constants.DEFAULT_ACCURACY_IN_METERS;
            // Checks both location permission and GPS state; the position is only used when the
            // result is Granted.
            var permission = await LayersAppV3.Core.Helpers.LocationPermissions.CheckPermissionAndGps(_geolocator, _permissions);

            if (permission == LocationPermissions.LocationOption.Granted)
            {
                // With permission denied or GPS off, Where keeps whatever value the caller put in
                // the search model.
                if (layerSearchModel.UseCurrentPosition)
                {
                    var position = await _geolocator.GetLastKnownLocationAsync();
                    // A null last-known position also leaves Where unchanged rather than clearing
                    // it.
                    if (position != null)
                        layerSearchModel.Where = new LayersDTO.Position
                        {
                            Latitude = position.Latitude,
                            Longitude = position.Longitude
                        };
                }
            }

                // The online or offline choice does not depend on the location outcome above.
                if (_connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    LogSearchModel(layerSearchModel);
                    var response = await PerformServiceCall(() => _service.GetLayers(layerSearchModel));
                    // A null response or a null result becomes an empty list, so the filter below
                    // gets a list rather than null from this branch.
                    pagedLayers = response?.GetResult() ?? new PagedLayers { Layers = new List<Layer>() };

                }
                else
                {
                    // Offline, the search criteria are ignored and every locally stored layer is
                    // returned in a fresh PagedLayers.
                    var result = pagedLayers;
                    var locallayers = new List<Layer>(await GetLocalLayers());

                    result.Layers = locallayers;
                    pagedLayers = result;
                }

                //filtering function to get rid of this certain layer
                pagedLayers.Layers = pagedLayers.Layers?.Where(n => n.Id != SharedConstants.AdminLayerId)
                    .ToList();
                // ToList makes a copy of the list, but SetPlaceholders changes the Layer objects
                // themselves, so the returned layers get the placeholder values.
                pagedLayers.Layers?.ToList().ForEach(SetPlaceholders);
                return pagedLayers;
        }

        /// <summary>
        /// Each value is sent as a string. Null Categories, Tags or Where serialize to JSON null or
        /// to an array of nulls instead of failing.
        /// </summary>
        private void LogSearchModel(LayersDTO.LayerSearchModel layerSearchModel)
        {
            try
            {
                var analyticsData = new Dictionary<string, string>
                {
                    {
                        "Categories",
                        JsonConvert.SerializeObject(layerSearchModel.Categories?.Select(c => c.ToString()))
                    },
                    { "Tags", JsonConvert.SerializeObject(layerSearchModel.Tags?.Select(c => c.ToString())) },
                    { "SearchDescription", layerSearchModel.SearchDescription },
                    { "DateTime", layerSearchModel.When?.ToString() },
                    { "ProfileType", layerSearchModel.ProfileType.ToString()},
                    { "Range", layerSearchModel.Range.ToString() },
                    {
                        "Position",
                        JsonConvert.SerializeObject(new[]
                        {
                            layerSearchModel.Where?.Latitude.ToString(),
                            layerSearchModel.Where?.Longitude.ToString()
                        })
                    },
                    { "DeviceId", CoreInit.InstallId },
                };
                // Any failure while building or sending the event is only reported to Crashes, so
                // analytics problems never interrupt the search.
                Analytics.TrackEvent("Layer Search", analyticsData);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Rebuilds every stored layer with its pois and templates. GetLocalLayer reads all three
        /// tables again for each layer, so N layers cause 3N table reads.
        /// </summary>
        private async Task<IEnumerable<Layer>> GetLocalLayers()
        {
            var localLayerEntities = await _localDataContext.GetAll<LayerEntity>();
            var localLayers = new List<Layer>();

            foreach (var layer in localLayerEntities)
            {
                // GetLocalLayer is given only the id taken from the entity, and it returns the
                // fully joined layer.
                var l = await GetLocalLayer(layer.EntityToLayer());

                //if a file is not downloaded yet it's url will not be set correctly
                if (await l.IsOffline())
                    l.ImageUrl = DependencyService.Get<ISaveAndLoad>().LoadFile(l.ImageUrl.ConvertUrl(), l.Id);
                // Layers are added in the order the layer table returns them.
                localLayers.Add(l);
            }

            return localLayers;
        }

        /// <summary>
        /// Downloads a layer from the cloud by a numeric code
        /// </summary>
        /// <param name="code">the code of the layer</param>
        public async Task<Layer> DownloadLayerByCode(string code)
        {
            // The code is passed to the service as given, without checking its format.
            var result = await PerformServiceCall(() => _service.GetLayerByCode(code));
            var response = result?.GetResult();

            // A null result means the download failed, and the service's title and message become
            // the LogicException text.
            if (response == null) throw new LogicException(result.Title, result.Message);

            // OrderBy is lazy, so the poi order is applied each time Pois is enumerated.
            response.Pois = response.Pois.OrderBy(c => c.SortOrder);

            // Each poi's templates are sorted and then stored as a list, so their order is fixed
            // here.
            response.Pois.ForEach(c =>
            {
                c.Templates = c.Templates.OrderBy(d => d.SortOrder).ToList();
            });
            SetPlaceholders(response);

            return response;
        }

        /// <summary>
        /// Query the database for a layer of given id
        /// </summary>
        public async Task<Layer> GetLocalLayer(Layer layer)
        {
            // All three tables are loaded in full and joined in memory by LayerId and PoiId.
            var localLayerEntities = await _localDataContext.GetAll<LayerEntity>();
            var localPoiEntities = await _localDataContext.GetAll<PoiEntity>();
            var localTemplateEntities = await _localDataContext.GetAll<TemplateEntity>();

            List<Layer> layers = new List<Layer>();

            foreach (var layerEntity in localLayerEntities)
            {
                // Only entities whose Id equals the requested layer's Id are rebuilt; the other
                // fields of the passed layer are ignored.
                if (layerEntity.Id != layer.Id)
                    continue;
                List<Poi> pois = new List<Poi>();
                foreach (var poiEntity in localPoiEntities)
                {
                    if (poiEntity.LayerId != layerEntity.Id)
                        continue;
                    List<BaseTemplate> templates = new List<BaseTemplate>();
                    foreach (var templateEntity in localTemplateEntities)
                    {
                        // Templates are collected in table order, not by SortOrder.
                        if (templateEntity.PoiId != poiEntity.Id)
                            continue;
                        templates.Add(templateEntity.EntityToTemplate());
                    }

                    pois.Add(poiEntity.EntityToPoi(templates

                    ));
                }

                layers.Add(layerEntity.EntityToLayer(pois));
            }

            // Returns null when no stored layer has the id. When several match, the first one is
            // returned.
            return layers.FirstOrDefault();
        }

        private void SetPlaceholders(Layer layer)
        {
            layer.Category = layer.Category.ToUpperFirstLetter();
            // Only null values are replaced; an empty string stays as it is.
            if (layer.ImageUrl == null) layer.ImageUrl = "placeholder_big.png";
            if (layer.CompanyPicture == null) layer.CompanyPicture = "placeholder_small.png";
        }

        /// <summary>
        /// Downloads a layer from the cloud by its id
        /// </summary>
        /// <param name="layerId">the id of the participating layer</param>
        /// <param name="withTemplates">Should the data include templates? Default true</param>
        /// <param name="translateAll">Should all data be translated, ignoring language parameters? Default false</param>
        /// <param name="checkForGame">Should the game code be checked? Default true. Set to false, if you don't want to override the set GameId (i.e. sending answers)</param>
        /// <param name="gameId">The gameId that you want to set, only implemented for checkForGame=false</param>
        public async Task<Layer> DownloadLayer(string layerId, bool withTemplates = true, bool translateAll = false, bool checkForGame = true, string gameId = null)
        {
            // Offline, the local copy is returned, or null if the layer was never stored. The game
            // check, placeholders and sorting below are skipped in that case.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                return await GetLocalLayer(new Layer {Id = layerId});
            var result = await PerformServiceCall(() => _service.GetLayerById(layerId, withTemplates, translateAll));
            var response = result?.GetResult();
            // GameId is overwritten even when gameId is null. With the defaults, the game code
            // block below is skipped because GameId is null.
            if (response != null)
                response.GameId = gameId;

            if (checkForGame)
            {
                if (!string.IsNullOrEmpty(response?.GameId))
                {
                    // For a game layer the stored game code becomes the layer's id; otherwise it
                    // is cleared.
                    _settings.GameCode = response?.IsGame == true ? response.Id : "";
                }

                // The prompt depends only on IsGame and login state, not on GameId, so it can
                // appear even when the game code was not updated.
                bool showLoginMessage = response?.IsGame == true && !await _authManager.IsLoggedIn();

                if (showLoginMessage)
                {
                    Analytics.TrackEvent("PlayGame", new Dictionary<string, string>
                    { { "GameId", _settings.GameCode }, { "Title", response.Name }, { "DeviceId", CoreInit.InstallId } });
                    // The alert is shown on the main thread because it touches the UI; the method
                    // awaits the alert before continuing.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        var alert = await DependencyService.Get<IMessageVisualizerService>()
                            .ShowMessage(
                                _translator.Get("SendAnswers"),
                                _translator.Get("LoginRequiredForGameMessage"),
                                _translator.Get("LogIn"), _translator.Get("Next"));
                        // When ShowMessage returns true, a ProfileTab message is sent with this
                        // instance as sender for any subscriber.
                        if (alert) MessagingCenter.Send(this, "ProfileTab");
                    });
                }
            }


            if (response != null)
                SetPlaceholders(response);

            // Thrown only after the game handling above, which tolerates a null response through
            // null-conditional checks.
            if (response == null)
                throw new LogicException(result?.Title, result?.Message);
            // Unlike DownloadLayerByCode, null Pois or null Templates are allowed here.
            response.Pois = response.Pois?.OrderBy(c => c.SortOrder);
            response.Pois?.ForEach(c =>
            {
                if (c.Templates != null) c.Templates = c.Templates.OrderBy(d => d.SortOrder).ToList();
            });
            return response;
        }

        public async Task<IEnumerable<string>> GetAllTags()
        {
            // Tags have no local fallback, so being offline is reported as a LogicException.
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
                throw new LogicException("Network error", "No internet");
            // The filter type setting is sent to the service as its integer value.
            var result = await PerformServiceCall(() => _service.GetAllTags((int)_settings.FILTERTYPE));
            return result?.GetResult();
        }

        public async Task<List<BaseTemplate>> DownloadTemplates(string poiId)
        {
            var templates = await PerformServiceCall(() => _service.DownloadTemplates(poiId));
            return templates.ToList();
        }

        public async Task<IEnumerable<Layer>> GetLayersForProfile(string profileId)
        {
            // The id must parse as a Guid. The parsed value is only used for validation, and the
            // original string is what gets sent.
            if(!Guid.TryParse(profileId, out Guid guid))
                throw new ArgumentException("Malformed profile ID");

            var layers = await _service.GetLayersForProfile(profileId);
            // A null service result is turned into an exception, so callers never receive null.
            if(layers == null)
                throw new NullReferenceException("Received layers can never be null");
            return layers;
        }

        public async Task<List<Layer>> GetLayersByAccount(string userId, double latitude, double longitude)
        {
            // Goes straight to the service with no connectivity check and no placeholder handling.
            return await _service.GetLayersByUserId(userId, latitude, longitude);
        }
    }
}
