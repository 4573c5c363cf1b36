/*
 * Holds unparsed text in a single Raw property.
 */
namespace LayersDTO
{
    public class XMLData
    {
        public string Raw { get; set; }
    }
}
