/*
 * Container for the AR scenes of one ArPoi. The list starts as null.
 */
using System.Collections.Generic;

namespace LayersAppV3.Core.Models
{
    public class ArPoi
    {
        public List<ArScene> Scenes { get; set; }
    }
}
