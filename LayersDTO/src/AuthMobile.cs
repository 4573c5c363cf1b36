/*
 * Token, status code and user id; the token is read and written under the JSON key
 * authenticationToken.
 */
using Newtonsoft.Json;

namespace LayersDTO;

public class AuthMobile
{
    #region Properties

    [JsonProperty(PropertyName = "authenticationToken")]
    public string AuthenticationToken { get; set; }

    public int StatusCode { get; set; }
    public string UserId { get; set; }

    #endregion
}
