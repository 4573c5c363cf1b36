/*
 * Carries a layer id together with a list of Poi objects for reordering.
 */
using System.Collections.Generic;

namespace LayersDTO
{
    public class ReorderPoi
    {
        public List<Poi> orderPois { get; set; }

        public string layerId { get; set; }
    }
}
