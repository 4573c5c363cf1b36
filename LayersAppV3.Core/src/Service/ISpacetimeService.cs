/*
 * Declares the Refit client for the app's backend. Refit generates the implementation, turning
 * each method into an HTTP call whose verb and relative path come from its attribute. The JSON
 * reply is deserialized into the return type. Placeholders in braces are filled from same-named
 * parameters. A remaining complex parameter becomes the JSON body, and a remaining simple one
 * becomes a query parameter. A token argument is sent unchanged as the Authorization header, so
 * any scheme prefix must be part of the string.
 */
using LayersDTO;
using LayersDTO.PersonalRoute;
using Route = LayersDTO.PersonalRoute.Route;
using LayersDTO.Templating;
using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Service
{
    [Headers("Accept: application/json")]
    public interface ISpacetimeService
    {
        /// <summary>
        /// There are no placeholders, so the search model is serialized as the POST body.
        /// </summary>
        [Post("/api/mobile/layer")]
        Task<ResponseMessage<PagedLayers>> GetLayers(LayerSearchModel layerSearchModel);

        /// <summary>
        /// layerId and withTemplates fill the template. translateAll has no placeholder, so Refit
        /// appends it as an extra query parameter named translateAll.
        /// </summary>
        [Get("/api/mobile/layer/layerById?id={layerId}&withTemplates={withTemplates}")]
        Task<ResponseMessage<Layer>> GetLayerById(string layerId, bool withTemplates, bool translateAll);

        [Get("/api/mobile/layer/layerByCode?code={code}")]
        Task<ResponseMessage<Layer>> GetLayerByCode(string code);

        /// <summary>
        /// The list of sync models is the body, and the reply carries layers.
        /// </summary>
        [Post("/api/mobile/layer/Sync")]
        Task<ResponseMessage<IEnumerable<Layer>>> SyncLayers(IEnumerable<LayerSyncModel> layerSyncModel);

        [Post("/api/mobile/account/login")]
        Task<ResponseMessage<AuthMobile>> Login(UserLogin account);

        [Post("/api/mobile/account/register")]
        Task<ResponseMessage<AuthMobile>> Register(MobileAccount account);

        /// <summary>
        /// Only the header argument is passed, so the request has no query string or body.
        /// </summary>
        [Get("/api/mobile/account")]
        Task<ResponseMessage<MobileAccount>> GetAccount([Header("Authorization")] string token);

        /// <summary>
        /// The reply is read straight into ProfileDataDto with no ResponseMessage wrapper. With
        /// Refit, a non-success status surfaces as an ApiException rather than as a result.
        /// </summary>
        [Get("/api/Mobile/Account/{userId}")]
        Task<ProfileDataDto> GetAccountByUserId(string userId);

        [Post("/api/mobile/account/forgotpassword")]
        Task<ResponseMessage<string>> ForgotPassword(ForgotPasswordModel forgotPasswordModel);

        /// <summary>
        /// The token goes to the header and the ChangePassword object becomes the body.
        /// </summary>
        [Post("/api/mobile/account/changepassword")]
        Task<ResponseMessage<AuthMobile>> ChangePassword([Header("Authorization")] string token, ChangePassword changePassword);

        [Post("/api/Mobile/FileUpload/UploadProfilePicture")]
        Task<ResponseMessage<string>> UploadProfilePicture([Header("Authorization")] string token, PostedContent content);

        /// <summary>
        /// name is placed in the query string by the template, so this POST carries no body.
        /// </summary>
        [Post("/api/Mobile/Account/UpdateName?name={name}")]
        Task<ResponseMessage<string>> UpdateName([Header("Authorization")] string token, string name);

        [Get("/api/Mobile/Account/OwnedPois")]
        Task<ResponseMessage<List<Poi>>> GetOwnedPois([Header("Authorization")] string token);

        [Post("/api/Mobile/Account/OwnedPois/ChangeAvailability")]
        Task<ResponseMessage<Poi>> ChangePoiAvailability([Header("Authorization")] string token, NewPoiStateModel poiStates);

        [Post("/api/mobile/layer/Answers")]
        Task<ResponseMessage<string>> StoreSelectedAnswers([Header("Authorization")] string token, List<SelectedAnswer> answers);

        /// <summary>
        /// POST is used so the question ids travel as the body. The reply is an unwrapped list.
        /// </summary>
        [Post("/api/mobile/layer/SelectedAnswers")]
        Task<IList<SelectedAnswer>> GetSelectedAnswers([Header("Authorization")] string token, IEnumerable<string> questionIds);

        /// <summary>
        /// gameId fills the query and the content becomes the body. The reply is an unwrapped
        /// FileUrl.
        /// </summary>
        [Post("/api/mobile/FileUpload/UploadAssignmentImage?gameId={gameId}")]
        Task<FileUrl> UploadAssignmentImage([Header("Authorization")] string token, PostedContent content, string gameId);

        [Post("/api/mobile/FileUpload")]
        Task<ResponseMessage<FileUrl>> UploadFile([Header("Authorization")] string token, PostedContent content);

        [Post("/api/Mobile/CreatePersonalPoi/")]
        Task<ResponseMessage<PersonalPoi>> CreatePersonalPoi([Header("Authorization")] string token, MediaTemplate mediaTemplate);

        /// <summary>
        /// ticks is sent as a long in the query string. The composed variant below uses the same
        /// pattern.
        /// </summary>
        [Get("/api/Mobile/PersonalPoi?ticks={ticks}")]
        Task<ResponseMessage<IEnumerable<PersonalPoi>>> GetPersonalPois([Header("Authorization")] string token, long ticks);

        [Get("/api/Mobile/PersonalPoi/PersonalPoiComposed?ticks={ticks}")]
        Task<ResponseMessage<IEnumerable<PersonalPoi>>> GetPersonalPoisComposed([Header("Authorization")] string token, long ticks);

        [Get("/api/Mobile/Template/Personal?id={id}")]
        Task<ResponseMessage<IEnumerable<BaseTemplate>>> GetPersonalTemplates(string id);

        /// <summary>
        /// No Authorization header, and the templates come back unwrapped.
        /// </summary>
        [Get("/api/Mobile/Template?id={poiId}")]
        Task<IEnumerable<BaseTemplate>> DownloadTemplates(string poiId);

        /// <summary>
        /// PUT with only a query parameter, so no body is sent.
        /// </summary>
        [Put("/api/Mobile/PersonalPoi/OpenPoi?id={id}")]
        Task<ResponseMessage<PersonalPoi>> OpenPoi([Header("Authorization")] string token, string id);

        /// <summary>
        /// The enum value is formatted into the appType query parameter.
        /// </summary>
        [Get("/api/Mobile/Layer/AllowedMessages?appType={appType}")]
        Task<ResponseMessage<List<AllowedMessageLayer>>> GetAllowedMessageLayers([Header("Authorization")] string token, FilteringLayerType appType);

        /// <summary>
        /// layerType has no placeholder, so it is sent as a query parameter named layerType.
        /// </summary>
        [Get("/api/Mobile/Layer/Tags")]
        Task<ResponseMessage<List<string>>> GetAllTags(int layerType);

        [Get("/api/Mobile/PoiAvailability?layerId={layerId}")]
        Task<ResponseMessage<List<PoiAvailability>>> GetPoiAvailability(string layerId);

        [Post("/api/Mobile/PoiAvailabilitySession/StartSession?poiId={poiId}")]
        Task<ResponseMessage<Session>> StartSession([Header("Authorization")] string token, string poiId);

        [Post("/api/Mobile/PoiAvailabilitySession/JoinSession?sessionId={sessionId}")]
        Task<ResponseMessage<Session>> JoinSession([Header("Authorization")] string token, string sessionId);

        /// <summary>
        /// The geometry object is the body and routeType fills the query.
        /// </summary>
        [Post("/api/Mobile/MobilePersonalRoutes/GetRouteDirections?routeType={routeType}")]
        Task<ResponseMessage<CoordinatesPersonalRoute>> GetRouteDirections(GeometryServiceObject geometryService, RouteType routeType);

        /// <summary>
        /// Sits under /api/Route rather than /api/Mobile. All three values fill the query template.
        /// </summary>
        [Get("/api/Route/GetNodes?latitude={latitude}&longitude={longitude}&routeType={routeType}")]
        Task<ResponseMessage<List<RouteNodePoi>>> GetRouteNodePois(double latitude, double longitude, RouteType routeType);

        [Post("/api/Mobile/MobilePersonalRoutes/SaveRoute")]
        Task<ResponseMessage<Route>> SaveRoute([Header("Authorization")] string token, Route route);

        [Get("/api/Mobile/MobilePersonalRoutes/GetPersonalRoutes")]
        Task<ResponseMessage<List<Route>>> GetPersonalRoutes([Header("Authorization")] string token);

        [Delete("/api/Mobile/MobilePersonalRoutes/DeleteRoute?routeId={routeId}")]
        Task<ResponseMessage<Route>> DeleteRoute([Header("Authorization")] string token, string routeId);

        /// <summary>
        /// The position list becomes the JSON body.
        /// </summary>
        [Post("/api/Route/GetNearbyPois")]
        Task<ResponseMessage<List<Poi>>> GetNearbyPois(List<Position> positions);

        /// <summary>
        /// The Guid is formatted into the path segment.
        /// </summary>
        [Get("/api/Mobile/AR/{id}")]
        Task<ResponseMessage<ArObject>> GetArObject(Guid id);

        /// <summary>
        /// The item list is the body and layerId fills the query.
        /// </summary>
        [Post("/api/Mobile/Inventory/Post?layerId={layerId}")]
        Task<ResponseMessage<List<InventoryItem>>> CollectInventoryItems([Header("Authorization")] string token, List<InventoryItem> inventoryItems, string layerId);

        [Get("/api/Mobile/Inventory/Get")]
        Task<ResponseMessage<List<InventoryItem>>> GetInventory([Header("Authorization")] string token);

        [Get("/api/Mobile/Discount/{discountId}")]
        Task<ResponseMessage<DiscountDto>> GetDiscount([Header("Authorization")] string token, string discountId);

        /// <summary>
        /// The reply body is parsed directly as an int, with no wrapper.
        /// </summary>
        [Get("/api/Mobile/Transaction/Coins?layerId={layerId}")]
        Task<int> GetCoins([Header("Authorization")] string token, string layerId);

        /// <summary>
        /// The CollectCoin object is the body, and the reply is read as an int.
        /// </summary>
        [Post("/api/Mobile/Transaction/CollectCoinTemplates")]
        Task<int> CollectCoinTemplates([Header("Authorization")] string token, CollectCoin collectCoin);

        [Post("/api/Mobile/Discount/Exchange?discountId={discountId}")]
        Task<ResponseMessage<DiscountDto>> Exchange([Header("Authorization")] string token, string discountId);

        [Post("/api/Mobile/Report")]
        Task<ResponseMessage<ReportDto>> Report(ReportDto reportDto);

        /// <summary>
        /// Returns layers unwrapped, with profileId in the path.
        /// </summary>
        [Get("/api/Mobile/layer/Profile/{profileId}")]
        Task<IEnumerable<Layer>> GetLayersForProfile(string profileId);

        /// <summary>
        /// The coordinates are doubles formatted into the query string.
        /// </summary>
        [Get("/api/mobile/layer?userId={userId}&latitude={latitude}&longitude={longitude}")]
        Task<List<Layer>> GetLayersByUserId(string userId, double latitude, double longitude);
    }
}
