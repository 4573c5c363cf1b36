/*
 * Empty XML root type mapped to a Layers element; it declares no members.
 */
using System.Xml.Serialization;

namespace LayersDTO.XML
{
    [XmlRoot(ElementName = "Layers")]
    public class LayerListXML
    {
    }

}
