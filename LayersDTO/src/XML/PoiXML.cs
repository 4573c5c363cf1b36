/*
 * XmlSerializer mapping for one poi element: title, description, published flag, coordinates,
 * address parts, an integer straal and its pages.
 */
using System.Xml.Serialization;

namespace LayersDTO.XML
{
    public class PoiXML
    {
        [XmlElement("titel")]
        public string Titel { get; set; }

        [XmlElement("omschrijving")]
        public string Omschrijving { get; set; }

        [XmlElement("gepubliceerd")]
        public bool Gepubliceerd { get; set; }

        /// <summary>
        /// Coordinates are read by XmlSerializer with invariant formatting, so decimals must use a
        /// dot, not a comma.
        /// </summary>
        [XmlElement("breedtegraad")]
        public double Breedtegraad { get; set; }

        [XmlElement("lengtegraad")]
        public double Lengtegraad { get; set; }

        [XmlElement("straatnaam")]
        public string Straatnaam { get; set; }

        [XmlElement("huisnummer")]
        public string Huisnummer { get; set; }

        [XmlElement("plaats")]
        public string Plaats { get; set; }

        [XmlElement("postcode")]
        public string Postcode { get; set; }

        /// <summary>
        /// Straal is an int, so a decimal value such as 1.5 fails to parse.
        /// </summary>
        [XmlElement("straal")]
        public int Straal { get; set; }

        [XmlElement("paginas")]
        public PaginasXML Paginas { get; set; }
    }
}
