/*
 * One AR scene: music and audio URLs plus its objects, whose list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace LayersAppV3.Core.Models
{
    public class ArScene
    {
        public string MusicUrl { get; set; }

        public string AudioUrl { get; set; }

        public Guid Id { get; set; }

        public List<ArObject> ArObjects { get; set; } = new List<ArObject>();
    }
}
