/*
 * Mobile account data bound with Newtonsoft.Json. Three image URLs keep their raw value in a
 * private field and share one getter pattern: blank values read as null, and other values gain a
 * query suffix built from the current local time.
 */
using System;
using LayersDTO;
using Newtonsoft.Json;

namespace LayersDTO
{
    public class MobileAccount
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
        public int Credits { get; set; }
        /// <summary>
        /// Read and written under the JSON key Id, not UserId.
        /// </summary>
        [JsonProperty("Id")]
        public string UserId { get; set; }
        public string AcceptedTermsVersion { get; set; }
        public string Name { get; set; }
        public DateTime DateOfBirth { get; set; }
        /// <summary>
        /// Holds the URL exactly as it was set; only the getter adds the suffix.
        /// </summary>
        private string profilePictureUrl;
        public string ProfilePictureUrl
        {
            get
            {
                // Null, empty and whitespace-only values all read back as null.
                if (!string.IsNullOrWhiteSpace(profilePictureUrl))
                {
                    // Example: a stored a.png reads as "a.png?" followed by DateTime.Now in the
                    // current culture's default format, so reads at different seconds return
                    // different strings.
                    return profilePictureUrl + "?" + DateTime.Now.ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                profilePictureUrl = value;
            }
        }
        private string poiUrl;
        public string PoiUrl
        {
            get
            {
                // Follows the same rule as ProfilePictureUrl, and PoiSelectedUrl below does too.
                if (!string.IsNullOrWhiteSpace(poiUrl))
                {
                    return poiUrl + "?" + DateTime.Now.ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                poiUrl = value;
            }
        }
        private string poiSelectedUrl;
        public string PoiSelectedUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(poiSelectedUrl))
                {
                    return poiSelectedUrl + "?" + DateTime.Now.ToString();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                poiSelectedUrl = value;
            }
        }
        public string ImageId { get; set; }
        public string ProfileDescription { get; set; }
        public string ProfileWebsiteUrl { get; set; }

        /// <summary>
        /// New instances start with LayerUser set to true.
        /// </summary>
        public bool LayerUser { get; set; } = true;
    }
}
