/*
 * Full layer record on top of GeneralRouteData. It adds company and Calsalia links, a category,
 * marker image URLs, route encodings and a Google travel mode, message settings, game flags,
 * translations and language codes, ordering and a date window, and loaded POIs with direction
 * points. Two members are hidden from Newtonsoft.Json in both directions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using Cyritra.Translate.Attributes;

namespace LayersDTO
{
    public class Layer : GeneralRouteData
    {
        #region Properties

        public string CalsaliaLayerId { get; set; }
        public string CompanyName { get; set; }
        public string UserName { get; set; }
        public string CalsaliaOrganisation { get; set; }
        public PoiAndLayerCategory LayerCategory { get; set; }
        public string Category { get; set; }
        public string CategoryId { get; set; }
        public string CompanyPicture { get; set; }
        public string CompanyBackgroundHex { get; set; }
        public bool CompanyFeatured { get; set; }
        public string PoiUrl { get; set; }
        public string PoiSelectedUrl { get; set; }
        public string DefaultLanguageCode { get; set; }
        public string OfflineRouteString { get; set; }
        public string GoogleApiDirectionsUrl { get; set; }
        public string MarkersCoordinatesEncoded { get; set; }
        public bool ClosedRoute { get; set; }
        /// <summary>
        /// Newtonsoft skips this on both read and write, so a deserialized layer holds Lopend, the
        /// enum's zero value, until code sets it.
        /// </summary>
        [JsonIgnore]
        public GoogleMode RouteMode { get; set; }
        public double DistanceToClosestPoi { get; set; }
        public int Size { get; set; }
        public int PoiCount { get; set; }
        public bool IsHidden { get; set; }
        public bool AllowMessages { get; set; }
        public MessageContentType MessageContentType { get; set; }
        public bool IsGame { get; set; }
        public List<string> Tags { get; set; }
        public List<string> Keywords { get; set; }
        /// <summary>
        /// Defaults to AllLayers, value 0, when no value is supplied.
        /// </summary>
        public FilteringLayerType FilteringLayerType { get; set; }
        public string DefaultLangCode { get; set; }
        public List<LayerTranslate> LayerTranslates { get; set; }
        public List<string> LangCodes { get; set; }
        public bool IsTranslated { get; set; }
        /// <summary>
        /// Defaults to Normal, value 0, when no value is supplied.
        /// </summary>
        public ImportanceOrder ImportanceOrder { get; set; }
        /// <summary>
        /// Both dates are nullable, so either end of the date window may stay open.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public IEnumerable<double> DistanceQuery { get; set; }
        public IEnumerable<Poi> Pois { get; set; }
        public bool IsPersonalRoute { get; set; }
        public string EncodedRouteData { get; set; }
        public RouteType RouteType { get; set; }
        
        /// <summary>
        /// Newtonsoft also skips this, so it is null after deserializing and never appears in JSON
        /// output.
        /// </summary>
        [JsonIgnore]
        public string GameId { get; set; }
        /// <summary>
        /// Kept as long because milliseconds overflow an int after 2,147,483,647, which is about
        /// 24.8 days.
        /// </summary>
        public long DurationMilliseconds { get; set; }
        public List<DirectionPoi> Directions { get; set; }
        public bool IsArGame { get; set; }
        
        public enum GoogleMode
        {
            Lopend,
            Fietsend,
            Auto
        }

        #endregion
    }
}
