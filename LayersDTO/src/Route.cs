/*
 * Route geometry as a type string plus a list of coordinate arrays.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class Route
{
    public string Type { get; set; }
    public List<double[]> Coordinates { get; set; }
}
