/*
 * Layer POI built on GeneralPoiData that adds a LayerId, a ParentId, per-platform URLs and
 * PoiTranslate entries.
 */
using System.Collections.Generic;
using Cyritra.Translate.Attributes;

namespace LayersDTO
{
    public class Poi : GeneralPoiData
    {
        #region Properties

        public string LayerId { get; set; }
        
        public string ParentId { get; set; }

        /// <summary>
        /// Both platform URLs carry [LogIgnore].
        /// </summary>
        [LogIgnore]
        public string IosUrl { get; set; }

        [LogIgnore]
        public string AndroidUrl { get; set; }
        
        public List<PoiTranslate> PoiTranslates { get; set; }

        #endregion
    }
}
