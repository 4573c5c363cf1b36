/*
 * Data shape for an API key. Email sits outside the Responses region, and the key's type, status,
 * prefix, creation time and owner id sit inside it.
 */
using System;

namespace LayersDTO.LayersApi
{


    public class ApiKey
    {
        public string Email { get; set; }
        #region Responses

        public ApiKeyType? Type { get; set; }
        public ApiKeyStatus? Status { get; set; }
        public string Prefix { get; set; }
        public DateTime? Created { get; set; }
        public string UserId { get; set; }

        #endregion Responses

    }

}
