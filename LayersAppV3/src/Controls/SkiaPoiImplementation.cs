/*
 * Builds point-of-interest marker images as streams for ordinary and AR use. Both methods set up a
 * SkiaPoi with the application's Background resource as its border and size 60, then await its
 * rendered stream. They differ in whether a category with availability or a bare PoiType is handed
 * to the control.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LayersDTO;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public class SkiaPoiImplementation : Core.Controls.ISkiaPoi
    {
        public async Task<Stream> GetPoi(PoiAndLayerCategory poiAndLayerCategory, bool selected = false, PoiAvailability availability = null)
        {

            // Optional arguments pass straight through, so availability stays null and selected
            // stays false unless the caller supplies them.
            var poi = new SkiaPoi()
            {
                BorderColor = (Color)Xamarin.Forms.Application.Current.Resources["Background"],
                Availability = availability,
                Category = poiAndLayerCategory,
                Selected = selected,
                Size = 60
            };

            return await poi.GetStreamAsync();
        }

        public async Task<Stream> GetArPoi(PoiType poiType, bool selected = false)
        {
            // Only PoiType is set here, leaving Category and Availability at whatever SkiaPoi
            // defaults to.
            var poi = new SkiaPoi()
            {
                BorderColor = (Color)Xamarin.Forms.Application.Current.Resources["Background"],
                PoiType = poiType,
                Selected = selected,
                Size = 60
            };

            return await poi.GetStreamAsync();
        }


    }
}
