/*
 * Update request for a video template in which only Id is required. Validate handles VideoUrl in
 * three ways: a non-empty value is checked for host and .mp4 extension, an empty string is
 * rejected, and null means unchanged. It then requires at least one field to be sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text.RegularExpressions;

namespace LayersDTO.Templating.Api
{
    public class PutApiVideoTemplate : IApiTemplate, IValidatableObject
    {
        [Required] public string Id { get; set; }
        public string PoiId { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string VideoUrl { get; set; }

        public TemplateId Type { get; } = TemplateId.VideoTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!string.IsNullOrEmpty(VideoUrl))
            {
                if (!IsValidBlobUrl())
                {
                    yield return new ValidationResult("VideoUrl must be a blob storage url.",
                        new[] { "VideoUrl" });
                }

                var extension = Path.GetExtension(VideoUrl);
                // The comparison is exact and case-sensitive, so ".MP4" is rejected.
                if (extension != ".mp4")
                {
                    yield return new ValidationResult("The media must be an mp4 file.", new[] { "VideoUrl" });
                }
            }
            else if (VideoUrl==string.Empty)
            {
                // An empty string is refused as a URL, while a null VideoUrl never reaches this
                // branch.
                yield return new ValidationResult("VideoUrl must be a blob storage url.",
                    new[] { "VideoUrl" });
            }

            // An empty VideoUrl counts as not sent here, so an empty VideoUrl with no Name or Text
            // yields two errors.
            if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Text) && string.IsNullOrEmpty(VideoUrl))
            {
                yield return new ValidationResult("Any of these fields must be sent to change anything.",
                    new[] { "Name", "Text", "VideoUrl" });
            }
        }

        private bool IsValidBlobUrl()
        {
            // A scheme is required. The account part may not contain a slash, @, ? or #, and the
            // container part layers.* may span several slashes.
            var reg = new Regex(@"^https?:\/\/layersstorage[^\/@?#]*\.blob\.core\.windows\.net\/layers.*\/.*\..*");
            return reg.Matches(VideoUrl).Count > 0;
        }
    }
}
