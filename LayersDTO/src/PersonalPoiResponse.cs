/*
 * Personal POI reply: ids, the PoiModel, a SyncDateTime, and a map from string keys to EncodedUrl
 * values for offline use.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO
{
    public class PersonalPoiResponse
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public PoiModel Poi { get; set; }
        public DateTime SyncDateTime { get; set; }
        public Dictionary<string, EncodedUrl> EncodedUrlForOffline { get; set; }
    }
}
