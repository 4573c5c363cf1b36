/*
 * Describes one AR scene object: its model file and textures, template ids, an optional animation
 * index, iOS animations, audio, online and offline image locations, and a pick-up flag.
 */
using System;
using System.Collections.Generic;
using LayersDTO;

namespace LayersAppV3.Core.Models
{
    public class ArObject
    {
        public Guid Id { get; set; }

        public Guid TemplateId { get; set; }

        /// <summary>
        /// Nullable, unlike TemplateId, so an object may carry no reference.
        /// </summary>
        public Guid? TemplateIdRef { get; set; }

        public string FilePathObject { get; set; }

        public List<string> FilePathTextures { get; set; }

        public string TextureName { get; set; }

        public int? AnimationIndex { get; set; }

        public List<ArObjectAnimation> AnimationsIos { get; set; }

        public string AudioUrl { get; set; }

        public string ImageUrlOnline { get; set; }

        public bool PickUpItem { get; set; }

        public string ImagePathOffline { get; set; }
    }
}
