/*
 * Flat profile record: a user id with name, banner and avatar images, description and website
 * link.
 */
namespace LayersDTO
{
    public class ProfileDataDto
    {
        public string UserId { get; set; }

        public string Name { get; set; }

        public string Banner { get; set; }

        public string Avatar { get; set; }

        public string Description { get; set; }

        public string WebsiteUrl { get; set; }
    }
}
