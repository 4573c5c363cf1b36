/*
 * Chooses how a point of interest is drawn in the map carousel, using the layer and POI list held
 * by the shared CoreInit.LayersViewModelInstance.MapControlModel rather than the container. A
 * missing layer or a non-PoiBindable item is logged to App Center Analytics and gets
 * EmptyTemplate. Otherwise the kind of layer decides between NormalTemplate and a template picked
 * by the item's position in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LayersAppV3.Core.Bindables;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Init;
using LayersDTO;
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;

namespace LayersAppV3.TemplateSelectors
{
    public class PoiCarouselTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These are set from outside; whichever one a branch returns must be non-null, or
        /// selection throws ArgumentException naming that property.
        /// </summary>
        public DataTemplate FirstTemplate { get; set; }
        public DataTemplate MiddleTemplate { get; set; }
        public DataTemplate LastTemplate { get; set; }
        public DataTemplate NormalTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var layer = CoreInit.LayersViewModelInstance.MapControlModel.Layer;

            if (layer is null)
            {
                Analytics.TrackEvent("PoiCarousel Layer null", GetLogProperties(layer));
                return EmptyTemplate;
            }

            if (!(item is PoiBindable))
            {
                Analytics.TrackEvent("PoiCarousel item cast error", GetLogProperties(layer));
                return EmptyTemplate;
            }
            
            // This reduces to returning the normal template if the layer is a game, AR game or
            // personal route, or if it has no RouteJsonUrl. So only a layer with all three flags
            // false and RouteJsonUrl set falls through to the positional templates.
            if (!(!layer.IsArGame && !layer.IsGame && !layer.IsPersonalRoute) || !layer.IsGame && string.IsNullOrEmpty(layer.RouteJsonUrl))
                return NormalTemplate ?? throw new ArgumentException("Template cannot be null", nameof(NormalTemplate));
            
            var poiBindable = item as PoiBindable;
            var poiList = CoreInit.LayersViewModelInstance.MapControlModel.PoiBindables;
            var firstPoiId = poiList.FirstOrDefault()?.Id;
            // First is checked before last, so a list holding one POI gives FirstTemplate.
            if (poiBindable.Id == firstPoiId)
                return FirstTemplate ?? throw new ArgumentException("Template cannot be null", nameof(FirstTemplate));

            var lastPoiId = poiList.LastOrDefault()?.Id;
            if (poiBindable.Id == lastPoiId)
                return LastTemplate ?? throw new ArgumentException("Template cannot be null", nameof(LastTemplate));

            return MiddleTemplate ?? throw new ArgumentException("Template cannot be null", nameof(MiddleTemplate));
        }

        /// <summary>
        /// The null-conditional reads mean a null layer still yields both keys, with null values.
        /// </summary>
        private IDictionary<string, string> GetLogProperties(Layer currentLayer)
        {
            return new Dictionary<string, string>
            {
                {"TemplateId", currentLayer?.Id},
                {"Template", currentLayer?.Name},
            };
        }
    }
}
