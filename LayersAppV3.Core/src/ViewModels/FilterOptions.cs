/*
 * Carries the filter choices FilterViewModel hands back: range, categories, tags, route length
 * bounds and a count of active filter groups.
 */
using System.Collections.Generic;
using LayersDTO;

namespace LayersAppV3.Core.ViewModels
{
    public class FilterOptions
    {
        public int Range { get; set; }
        public List<PoiAndLayerCategory> SelectedCategories { get; set; }
        public List<string> SelectedTags { get; set; }
        public int FilterCount { get; set; }
        public int MinimumRouteLength { get; set; }
        public int MaximumRouteLength { get; set; }
    }
}
