/*
 * Groups UrlObject entries for the model, the iOS texture, the image and each animation, and also
 * keeps the animations as raw JSON.
 */
using System;
using System.Collections.Generic;

namespace LayersDTO
{
    [Serializable]
    public class ArObjectUrl
    {
        public UrlObject ArObject { get; set; }
        public UrlObject TextureIosUrl { get; set; }
        public List<UrlObject> Animations { get; set; }
        public UrlObject ImageUrlObject { get; set; }
        public string AnimationsJson { get; set; }
    }
}
