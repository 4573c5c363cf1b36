/*
 * Contact fields for phone, email, Whatsapp and website; each starts as an empty string instead of
 * null.
 */
namespace LayersDTO.Templating.Api
{
    public class ContactInfo
    {
        public string PhoneNumber { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Whatsapp { get; set; } = string.Empty;
        public string Website { get; set; } = string.Empty;
    }
}
