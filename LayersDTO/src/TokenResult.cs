/*
 * Newtonsoft mapping for a token response. The JsonProperty names bind keys such as token_type,
 * expires_in, .issued and .expires to these properties.
 */
using Newtonsoft.Json;

using System;

namespace LayersDTO
{
    public class TokenResult
    {
        /// <summary>
        /// There is no JsonProperty here, so this binds to a key matching its own name, which
        /// Newtonsoft compares case-insensitively when reading.
        /// </summary>
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Being uint, this cannot hold a negative count.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public uint ExpiresIn { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        [JsonProperty(PropertyName = ".issued")]
        public DateTimeOffset Issued { get; set; }

        [JsonProperty(PropertyName = ".expires")]
        public DateTimeOffset Expires { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
}
