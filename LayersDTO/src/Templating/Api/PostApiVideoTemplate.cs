/*
 * Create request for a video template. Validate requires the video URL to be an http or https URL
 * on the layers blob storage host that ends in .mp4.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;

namespace LayersDTO.Templating.Api
{
    public class PostApiVideoTemplate : IApiTemplate, IValidatableObject
    {
        public string Id { get; set; }
        [Required]
        public string PoiId { get; set; }
        [Required] public string Name { get; set; }
        [Required] public string Text { get; set; }
        [Required] public string VideoUrl { get; set; }

        [Required]
        public TemplateId Type { get; } = TemplateId.VideoTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!IsValidBlobUrl())
            {
                yield return new ValidationResult("VideoUrl must be a blob storage url.", new[] { "VideoUrl" });
            }

            var extension = Path.GetExtension(VideoUrl);
            // The comparison is exact and case-sensitive, so ".MP4" is rejected.
            if (extension != ".mp4")
            {
                yield return new ValidationResult("The media must be an mp4 file.", new[] { "VideoUrl" });
            }
        }

        /// <summary>
        /// A scheme is required. The account part after layersstorage allows only lowercase letters
        /// and digits, and the container segment starts with layers and contains no slash.
        /// </summary>
        private bool IsValidBlobUrl()
        {
            var reg = new Regex(@"^https?:\/\/layersstorage[a-z0-9]*\.blob\.core\.windows\.net\/layers[^\/]*\/.*\..*");
            return reg.Matches(VideoUrl).Count > 0;
        }
    }
}
