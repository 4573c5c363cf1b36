/*
 * A named, described location with a Position coordinate and an Exists flag, tied to a layer by
 * LayerId.
 */
using Newtonsoft.Json;
using Cyritra.Translate.Attributes;

namespace LayersDTO;

public class CalsaliaLocation
{
    #region Properties

    public string Id { get; set; }
    public string LayerId { get; set; }
    public bool Exists { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Position Coordinate { get; set; }

    #endregion
}
