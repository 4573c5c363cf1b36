/*
 * Route record tied to a layer: name, description, organisation, an Exists flag, CategoryCalsalia
 * entries, free-text tags and an integer Distance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class CalsaliaRoute
{
    #region Properties

    public string Id { get; set; }
    public string LayerId { get; set; }
    public bool Exists { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Organisation { get; set; }
    public List<CategoryCalsalia> Categories { get; set; }
    public List<string> Tags { get; set; }
    public int Distance { get; set; }

    #endregion
}
