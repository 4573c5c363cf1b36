using System;
using System.Net.Http;
using System.Net.Http.Headers;
using LayersAppV3.Core.Config;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Utilities;
using Refit;
using Unity;

namespace LayersAppV3.Core.Service
{
    /// <summary>
    /// The Refit client of the Layers web service at IConfiguration.ServiceBaseUrl. Every request
    /// asks for JSON and names the API version; the language headers are added once set.
    /// The contexts of one app (one CoreInit container) share their HttpClient: the language headers
    /// that the layer search sets are sent by every later call (the POI pages loaded one by one ...).
    /// </summary>
    public class ServiceDataContext : IServiceDataContext
    {
        private static readonly object SharedLock = new object();
        private static HttpClient _sharedClient;
        private static IUnityContainer _sharedFor;

        private readonly HttpClient _httpClient;
        private readonly ISpacetimeService _service;

        public ServiceDataContext()
        {
            // The registered configuration when CoreInit has run, else the embedded one.
            var configuration = CoreInit.Container != null && CoreInit.Container.IsRegistered<IConfiguration>()
                ? CoreInit.Container.Resolve<IConfiguration>()
                : AppSettingsManager.Init();

            lock (SharedLock)
            {
                if (_sharedClient == null || _sharedFor != CoreInit.Container)
                {
                    _sharedClient = new HttpClient { BaseAddress = new Uri(configuration.ServiceBaseUrl) };
                    _sharedClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _sharedClient.DefaultRequestHeaders.Add(Headers.ApiVersion, Constants.APIVERSION);
                    _sharedFor = CoreInit.Container;
                }
                _httpClient = _sharedClient;
            }

            // The DTOs name their JSON fields with Json.NET attributes.
            _service = RestService.For<ISpacetimeService>(_httpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        /// <summary>
        /// Later requests ask for texts in this language (none when it is empty) and say whether
        /// the service may translate them automatically.
        /// </summary>
        public void ChangeLanguageHeader(string lang, bool autoTranslate)
        {
            RemoveLanguageHeader();
            if (!string.IsNullOrEmpty(lang))
                _httpClient.DefaultRequestHeaders.Add(Headers.LanguageHeader, lang);
            _httpClient.DefaultRequestHeaders.Add(Headers.XAutoTranslateHeader, autoTranslate.ToString().ToLowerInvariant());
        }

        public void RemoveLanguageHeader()
        {
            _httpClient.DefaultRequestHeaders.Remove(Headers.LanguageHeader);
            _httpClient.DefaultRequestHeaders.Remove(Headers.XAutoTranslateHeader);
        }

        public void Dispose() => _httpClient.Dispose();

        public ISpacetimeService GetLayersService() => _service;
    }
}
