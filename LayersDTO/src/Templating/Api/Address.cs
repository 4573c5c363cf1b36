/*
 * Postal address fields, each starting as an empty string instead of null.
 */
namespace LayersDTO.Templating.Api
{
    public class Address
    {
        public string StreetName { get; set; } = string.Empty;
        public string ZipCode { get; set; } = string.Empty;
        public string Residence { get; set; } = string.Empty;
    }
}
