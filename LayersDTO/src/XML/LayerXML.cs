/*
 * XmlSerializer mapping for a layer document. A layer holds metadata and a pois array, and each
 * PoiXML holds a paginas element. PaginasXML splits pages by element name into four lists. Each
 * page's tekst child carries a title and description through PaginaXML, plus image, audio or video
 * urls.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LayersDTO.XML
{
    /// <summary>
    /// XmlType sets the XML name of this type to layer instead of the class name LayerXml.
    /// </summary>
    [XmlType("layer")]
    public class LayerXml
    {
        [XmlElement("titel")]
        public string Titel { get; set; }

        [XmlElement("omschrijving")]
        public string Omschrijving { get; set; }

        [XmlElement("categorie")]
        public string Categorie { get; set; }

        [XmlElement("afbeeldingbestand")]
        public string Afbeeldingbestand { get; set; }

        /// <summary>
        /// Boolean elements must hold true, false, 1 or 0; any other text fails deserialization.
        /// </summary>
        [XmlElement("gepubliceerd")]
        public bool Gepubliceerd { get; set; }

        [XmlElement("verborgen_layer")]
        public bool VerborgenLayer { get; set; }

        [XmlElement("spel")]
        public bool Spel { get; set; }

        /// <summary>
        /// XmlArray with XmlArrayItem expects a wrapper, as in
        /// &lt;pois&gt;&lt;poi&gt;…&lt;/poi&gt;&lt;/pois&gt;; poi elements placed directly under
        /// layer do not bind.
        /// </summary>
        [XmlArray("pois")]
        [XmlArrayItem(ElementName = "poi")]
        public List<PoiXML> Pois { get; set; }
    }

    public class PaginasXML
    {
        /// <summary>
        /// A plain XmlElement on a list means no wrapper: every tekstpagina child of paginas is
        /// collected in document order. The four page kinds fill separate lists, so their order
        /// relative to each other is lost.
        /// </summary>
        [XmlElement("tekstpagina")]
        public List<TekstPaginaXML> TekstPaginas { get; set; }

        [XmlElement("afbeeldingpagina")]
        public List<AfbeeldingPaginaXML> AfbeeldingPaginas { get; set; }

        [XmlElement("audiopagina")]
        public List<AudioPaginaXML> AudioPaginas { get; set; }

        [XmlElement("videopagina")]
        public List<VideoPaginaXML> VideoPaginas { get; set; }
    }

    public class TekstPaginaXML
    {
        [XmlElement("tekst")]
        public TekstXML Tekst { get; set; }
    }

    public class TekstXML : PaginaXML
    { }

    public class AfbeeldingPaginaXML
    {
        [XmlElement("tekst")]
        public AfbeeldingTekstXML Tekst { get; set; }
    }

    public class AfbeeldingTekstXML : PaginaXML
    {
        /// <summary>
        /// Image urls sit inside an afbeeldingen wrapper, each as an afbeeldingurl element.
        /// </summary>
        [XmlArray("afbeeldingen")]
        [XmlArrayItem("afbeeldingurl")]
        public List<string> Afbeeldingen { get; set; }
    }

    public class AudioPaginaXML
    {
        [XmlElement("tekst")]
        public AudioTekstXML Tekst { get; set; }
    }

    public class AudioTekstXML : PaginaXML
    {
        [XmlArray("afbeeldingen")]
        [XmlArrayItem("afbeeldingurl")]
        public List<string> Afbeeldingen { get; set; }

        [XmlElement("audiourl")]
        public string AudioUrl { get; set; }
    }

    public class VideoPaginaXML
    {
        [XmlElement("tekst")]
        public VideoTekstXML Tekst { get; set; }
    }

    public class VideoTekstXML : PaginaXML
    {
        [XmlElement("videourl")]
        public string VideoUrl { get; set; }
    }

    /// <summary>
    /// Abstract base that gives every page text element its titel and omschrijving children.
    /// </summary>
    public abstract class PaginaXML
    {
        [XmlElement("titel")]
        public string Titel { get; set; }

        [XmlElement("omschrijving")]
        public string Omschrijving { get; set; }
    }
}
