/*
 * Facet counts: a Total, counts keyed by category number, and counts per LayerType.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class LayerFacets
{
    #region Properties

    public int Total { get; set; }

    public IDictionary<int, int> Categories { get; set; }

    public Dictionary<LayerType, int> Types { get; set; }

    #endregion
}
