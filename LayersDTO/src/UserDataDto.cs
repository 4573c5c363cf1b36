namespace LayersDTO
{
    /// <summary>
    /// Public profile view. ProfileId is used for links instead of the account id.
    /// </summary>
    public class UserDataDto
    {
        /// <summary>
        /// this id is used make references to Users for links
        /// </summary>
        public string ProfileId { get; set; }

        public string CompanyPicture { get; set; }

        public string CompanyBackgroundHex { get; set; }

        public string Description { get; set; }

        public string WebsiteUrl { get; set; }

        public string Name { get; set; }

        public string Banner { get; set; }
    }
}
