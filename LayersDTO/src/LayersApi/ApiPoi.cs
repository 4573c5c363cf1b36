/*
 * Full data shape of a point of interest, implementing IApiPoi. It holds identity, text, position
 * with an optional radius, timestamps, start and end dates, layer and sort order, category, an
 * optional external user and the attached templates.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO.LayersApi
{
    public class ApiPoi : IApiPoi
    {
        public string Id { get; set; }
        public string CalsaliaId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Longitude and Latitude are nullable but start at 0, so a new instance reads as 0,0 until
        /// a value or null is assigned.
        /// </summary>
        public double? Longitude { get; set; } = 0;
        public double? Latitude { get; set; } = 0;
        public bool HasRadius { get; set; }
        public int Radius { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
        public string LayerId { get; set; }
        public int SortOrder { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Published is nullable and starts as false rather than null.
        /// </summary>
        public bool? Published { get; set; } = false;
        public PoiAndLayerCategory Category { get; set; }
        public Guid? ExternalUserId { get; set; }
        public List<IBaseApiTemplate> Templates { get; set; }
    }
}
