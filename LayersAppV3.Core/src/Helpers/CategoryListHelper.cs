/*
 * Builds the fixed tile sets the UI shows for picking a POI/layer category or a layer type. Each
 * call returns a fresh list of CategoryBindable items, each with a localized title, an icon glyph
 * and color, and a Row/Column grid position. Category tiles fill a two-row, four-column grid, and
 * layer-type tiles fill a single row of three. Titles come from the passed translator and stay
 * null when no translator is given.
 */
using System.Collections.Generic;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Theme;
using LayersDTO;

namespace LayersAppV3.Core.Helpers
{
    public static class CategoryListHelper
    {
        /// <summary>
        /// The translator is optional. Without it every Title stays null, while glyphs, colors,
        /// grid positions and category values are still set.
        /// </summary>
        public static List<CategoryBindable> GetCategoryList(ITranslator translator = null)
        {
            var list = new List<CategoryBindable>
            {
                new CategoryBindable
                {
                    // The null-conditional call leaves the title null instead of throwing when the
                    // translator is null, and every entry below behaves the same way.
                    Title = translator?.Get("HistoricCategory"),
                    IconGlyph = "\uF66F", IconColor = Colors.ICON_HISTORIC, Row = 0, Column = 0,
                    PoiAndLayerCategory = PoiAndLayerCategory.HistoricCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("FoodAndDrinkCategory"),
                    IconGlyph = "\uF2E7", IconColor = Colors.ICON_FOODDRINKS, Row = 0, Column = 1,
                    PoiAndLayerCategory = PoiAndLayerCategory.FoodAndDrinkCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("NatureCategory"), IconGlyph = "\uF06C",
                    IconColor = Colors.ICON_NATURE, Row = 0, Column = 2, PoiAndLayerCategory = PoiAndLayerCategory.NatureCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("RecreationCategory"), IconGlyph = "\uF890",
                    IconColor = Colors.ICON_RECREATION, Row = 0, Column = 3,
                    PoiAndLayerCategory = PoiAndLayerCategory.RecreationCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("CultureCategory"), IconGlyph = "\uF630",
                    IconColor = Colors.ICON_CULTURE, Row = 1, Column = 0, PoiAndLayerCategory = PoiAndLayerCategory.CultureCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("ServicesCategory"), IconGlyph = "\uF4D9",
                    IconColor = Colors.ICON_SERVICES, Row = 1, Column = 1, PoiAndLayerCategory = PoiAndLayerCategory.ServicesCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("SmartCityCategory"), IconGlyph = "\uF78A",
                    IconColor = Colors.ICON_SMARTCITY, Row = 1, Column = 2,
                    PoiAndLayerCategory = PoiAndLayerCategory.SmartCityCategory
                },
                new CategoryBindable
                {
                    Title = translator?.Get("OtherCategory"), IconGlyph = "\uF219",
                    IconColor = Colors.ICON_OTHERS, Row = 1, Column = 3, PoiAndLayerCategory = PoiAndLayerCategory.OtherCategory
                }
            };
            // A new list and new items are built on each call, so changing one caller's list or
            // items does not affect what a later call returns.
            return list;
        }
        
        
        /// <summary>
        /// Unlike GetCategoryList, the translator has no default value, yet each title still
        /// tolerates null. These tiles set LayerType instead of PoiAndLayerCategory and all share
        /// one icon color.
        /// </summary>
        public static List<CategoryBindable> GetLayerTypeList(ITranslator translator)
        {
            var list = new List<CategoryBindable>
            {
                new CategoryBindable
                {
                    Title = translator?.Get("RouteLayerType"),
                    IconGlyph = "\uF4D7", IconColor = Colors.ICON_LAYERTYPE, Row = 0, Column = 0,
                    LayerType = LayerType.RouteLayer
                },
                new CategoryBindable
                {
                    Title = translator?.Get("GameLayerType"),
                    IconGlyph = "\uF11B", IconColor = Colors.ICON_LAYERTYPE, Row = 0, Column = 1,
                    LayerType = LayerType.GameLayer
                },
                new CategoryBindable
                {
                    Title = translator?.Get("EventLayerType"),
                    IconGlyph = "\uF133", IconColor = Colors.ICON_LAYERTYPE, Row = 0, Column = 2,
                    LayerType = LayerType.EventLayer
                },
            };
            return list;
        }
        
    }
}
