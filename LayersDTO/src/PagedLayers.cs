/*
 * One page of layers, with page count, page size, row count and CurrentPage, which starts at 1.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class PagedLayers
{
    public int PageCount { get; set; }
    public int PageSize { get; set; }
    public int RowCount { get; set; }
    public int CurrentPage { get; set; } = 1;

    public ICollection<Layer> Layers { get; set; }
}
