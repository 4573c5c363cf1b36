/*
 * Sends and reads personal messages through the layers service, which the constructor takes once
 * from the service data context. Each method that calls the service as the user first gets a token
 * from the auth manager, and every call goes through PerformServiceCall. Sending has two phases:
 * the photos are uploaded one after another and their returned URLs collected, then a single
 * create call carries the message together with those URLs. The readers unwrap the response with
 * GetResult; the two message lists fall back to an empty sequence when the response is null, while
 * the other readers pass null on.
 */
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Models;
using LayersAppV3.Core.Service;
using LayersAppV3.Core.Settings;
using LayersAppV3.Core.Utilities;
using LayersDTO;
using LayersDTO.Templating;
using Newtonsoft.Json;
using SelneNor.Core.Auth;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// Personal messages: a message is a PersonalPoi carried by a MediaTemplate, whose records hold
    /// the text and the uploaded photo URLs.
    /// </summary>
    public class PersonalPoiLogic : BaseLogic, IPersonalPoiLogic
    {
        private readonly ISpacetimeService _service;
        private readonly IAuthManager _authManager;
        private readonly IAppSettings _settings;

        public PersonalPoiLogic(IAuthManager authManager, IAppSettings settings, ITranslator translator, IServiceDataContext context) : base(translator)
        {
            _service = context.GetLayersService();
            _authManager = authManager;
            _settings = settings;
        }

        /// <summary>
        /// The photos are uploaded one by one first; the message is created only when all of them
        /// are stored, with their URLs as a JSON list in the Media record.
        /// </summary>
        public async Task SendPersonalPoi(PersonalPoiBindable personalPoiBindable, List<Photo> photos)
        {
            // One token serves every upload and the final create call.
            var token = await _authManager.GetTokenAsync();

            var photoUrls = new List<string>();
            // Uploads run in list order, each awaited before the next starts, so photoUrls keeps
            // the photos' order; with no photos nothing is uploaded and the Media record holds
            // "[]".
            foreach (var photo in photos)
            {
                var content = new PostedContent
                {
                    Field = TemplateField.Media,
                    Content = await ImageConverter.ImageSourceToByteArray(photo.Name),
                    Name = photo.Name
                };
                var uploaded = await PerformServiceCall(() => _service.UploadFile(token, content));
                photoUrls.Add(uploaded.GetResult().UrlString);
            }

            var mediaTemplate = new MediaTemplate
            {
                PersonalPoi = new PersonalPoi
                {
                    Title = personalPoiBindable.Title,
                    Description = personalPoiBindable.Description,
                    Latitude = personalPoiBindable.Position.Latitude,
                    Longitude = personalPoiBindable.Position.Longitude,
                    Position = new Position { Latitude = personalPoiBindable.Position.Latitude, Longitude = personalPoiBindable.Position.Longitude },
                    HasRadius = personalPoiBindable.Radius > 0,
                    Radius = personalPoiBindable.Radius,
                    DateFrom = personalPoiBindable.DateFrom,
                    LayerIdTo = personalPoiBindable.LayerIdTo
                },
                Records = new List<TemplateRecord>
                {
                    new TemplateRecord { Field = TemplateField.Title, Content = personalPoiBindable.Title },
                    new TemplateRecord { Field = TemplateField.Text, Content = personalPoiBindable.Text },
                    new TemplateRecord { Field = TemplateField.Media, Content = JsonConvert.SerializeObject(photoUrls) }
                }
            };

            // Reached only after every upload call has returned.
            await PerformServiceCall(() => _service.CreatePersonalPoi(token, mediaTemplate));
        }

        /// <summary>
        /// The messages sent to the user; ticks 0 asks for all of them.
        /// </summary>
        public async Task<IEnumerable<PersonalPoi>> GetPersonalPois()
        {
            var token = await _authManager.GetTokenAsync();
            var response = await PerformServiceCall(() => _service.GetPersonalPois(token, 0));
            // A null response gives an empty sequence, so callers can enumerate without a null
            // check.
            return response?.GetResult() ?? Enumerable.Empty<PersonalPoi>();
        }

        /// <summary>
        /// The messages the user sent.
        /// </summary>
        public async Task<IEnumerable<PersonalPoi>> GetPersonalPoisComposed()
        {
            var token = await _authManager.GetTokenAsync();
            var response = await PerformServiceCall(() => _service.GetPersonalPoisComposed(token, 0));
            return response?.GetResult() ?? Enumerable.Empty<PersonalPoi>();
        }

        /// <summary>
        /// The only method here that sends no token; the templates are asked for by id alone.
        /// </summary>
        public async Task<IEnumerable<BaseTemplate>> GetTemplates(string id)
        {
            var response = await PerformServiceCall(() => _service.GetPersonalTemplates(id));
            // Unlike the message lists, a null response comes back as null.
            return response?.GetResult();
        }

        public async Task<List<AllowedMessageLayer>> GetAllowedMessageLayers()
        {
            var token = await _authManager.GetTokenAsync();
            // The settings' FILTERTYPE goes to the service along with the token.
            var response = await PerformServiceCall(() => _service.GetAllowedMessageLayers(token, _settings.FILTERTYPE));
            return response?.GetResult();
        }

        public async Task OpenPoi(string id)
        {
            var token = await _authManager.GetTokenAsync();
            // Any result is discarded.
            await PerformServiceCall(() => _service.OpenPoi(token, id));
        }
    }
}
