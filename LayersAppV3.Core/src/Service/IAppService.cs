/*
 * Holds three HTTP header names as constants, and a minimal Refit interface whose one GET fills
 * {id} in the path and sends Accept: application/json.
 */
using LayersDTO;
using LayersDTO.PersonalRoute;
using LayersDTO.Templating;
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Service
{
    public static class Headers
    {
        public const string LanguageHeader = "Accept-Language";
        public const string XAutoTranslateHeader = "X-Auto-Translate";
        public const string ApiVersion = "api-version";
    }

    [Headers("Accept: application/json")]
    public interface IAppService
    {
        [Get("/sample/{id}")]
        Task GetSample(string id);
    }
}
