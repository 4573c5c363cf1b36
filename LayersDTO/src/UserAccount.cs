using System;
using LayersDTO.LayersApi;

namespace LayersDTO
{
    /// <summary>
    /// Information about the user account
    /// </summary>
    public class UserAccount
    {
        /// <summary>
        /// Identity of the account
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of the user or company
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Email of the user or company
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// is the email address confirmed
        /// </summary>
        public bool Confirmed { get; set; }

        /// <summary>
        /// Path to podio company picture
        /// </summary>
        public string CompanyPicture { get; set; }

        /// <summary>
        /// Custom hex for background company
        /// </summary>
        public string CompanyBackgroundHex { get; set; }

        /// <summary>
        /// Is featured in app
        /// </summary>
        public bool CompanyFeatured { get; set; }

        /// <summary>
        /// amount of active layers
        /// </summary>
        public int ActiveLayers { get; set; }

        /// <summary>
        /// Locked?
        /// </summary>
        public bool LockedOut { get; set; }

        /// <summary>
        /// Contains last updated date
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// from the LayerProfile class
        /// </summary>
        public ProfileType ProfileType { get; set; }

        /// <summary>
        /// enum for api key type
        /// </summary>
        public ApiKeyType? ApiKeyType { get; set; }

        /// <summary>
        /// enum for api key Status
        /// </summary>
        public ApiKeyStatus? ApiKeyStatus { get; set; }

        /// <summary>
        /// the first part of the api key 
        /// </summary>
        public string ApiKeyPrefix { get; set; }

        /// <summary>
        /// the api key.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// When was the apikey made?
        /// </summary>
        public DateTime? ApiKeyCreated { get; set; }

        /// <summary>
        /// is the person a ARUser.
        /// </summary>
        public bool ArUser { get; set; }

        /// <summary>
        /// user or organisation description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// user or organisation website url.
        /// </summary>
        public string WebsiteUrl { get; set; }

        /// <summary>
        /// user or organisation CompanyBanner.
        /// </summary>
        public string CompanyBanner { get; set; }
    }
}
