/*
 * Parent of a group of POIs in a layer, with translatable title and descriptions, a website URL
 * and the PoiModel list.
 */
using System.Collections.Generic;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class PoiParentModel
{
    public string LayerId { get; set; }
    [Translate]
    public string Title { get; set; }
    [Translate]
    public string ShortDescription { get; set; }
    [Translate]
    public string Description { get; set; }
    public string WebsiteUrl { get; set; }

    public List<PoiModel> PoiList { get; set; }
}
